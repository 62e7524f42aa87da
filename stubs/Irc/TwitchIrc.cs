// Stand-in for the Twitch IRC chat asset (TwitchIrc, namespace Irc): no network; Connect succeeds with a username, token and channel, sent messages are kept, and a caller injects chat lines that fire OnChannelMessage.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The chat client singleton: set in Awake, or created on first use on a persistent object.</summary>
public class TwitchIrc : MonoBehaviour
{
    static TwitchIrc instance;

    public static TwitchIrc Instance
    {
        get
        {
            if (instance == null) instance = FindObjectOfType<TwitchIrc>();
            if (instance == null)
            {
                var go = new GameObject("TwitchIrc");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TwitchIrc>();
            }
            return instance;
        }
    }

    public string Username, OauthToken, Channel;
    public bool isConnected { get; private set; }

    /// <summary>Fired for each chat line received in the channel.</summary>
    public event Action<Irc.ChannelMessageEventArgs> OnChannelMessage;

    /// <summary>Stand-in only: every message sent to the channel, in order.</summary>
    public readonly List<string> Sent = new List<string>();

    void Awake() { instance = this; }

    void OnDestroy() { if (ReferenceEquals(instance, this)) instance = null; }

    /// <summary>Logs in to the channel; the stand-in server refuses a missing username, token or channel.</summary>
    public void Connect()
    {
        if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(OauthToken) || string.IsNullOrEmpty(Channel))
        {
            Debug.LogWarning("[TwitchIrc] Connect refused: username, oauth token and channel are required.");
            isConnected = false;
            return;
        }
        isConnected = true;
        Debug.Log("[TwitchIrc] " + Username + " joined #" + Channel);
    }

    public void Disconnect() { isConnected = false; }

    /// <summary>Sends a chat line to the channel; ignored while not connected.</summary>
    public void Message(string message)
    {
        if (!isConnected) { Debug.LogWarning("[TwitchIrc] Not connected, message dropped: " + message); return; }
        Sent.Add(message);
        Debug.Log("[TwitchIrc] #" + Channel + " <" + Username + "> " + message);
    }

    /// <summary>Stand-in only: a viewer's chat line arrives; fires OnChannelMessage while connected.</summary>
    public void ReceiveChannelMessage(string from, string message)
    {
        if (!isConnected) return;
        var handler = OnChannelMessage;
        if (handler != null) handler(new Irc.ChannelMessageEventArgs(Channel, from, message));
    }
}

namespace Irc
{
    public class ChannelMessageEventArgs : EventArgs
    {
        public readonly string Channel, From, Message;
        public ChannelMessageEventArgs(string channel, string from, string message) { Channel = channel; From = from; Message = message; }
    }
}
