// Stand-in for Steamworks.NET (Steamworks) and its SteamManager script: callbacks that a caller dispatches, the local user's persona name; Steam counts as not initialised unless the start or a test sets it.
using System.Collections.Generic;
using UnityEngine;

/// <summary>The Steamworks.NET scene script; only its Initialized flag is read.</summary>
public class SteamManager : MonoBehaviour
{
    /// <summary>Whether SteamAPI started; false unless the start or a test sets it.</summary>
    public static bool Initialized { get; set; }
}

namespace Steamworks
{
    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    /// <summary>A registered handler for Steam callbacks of type T.</summary>
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        static readonly List<Callback<T>> registered = new List<Callback<T>>();
        readonly DispatchDelegate func;

        Callback(DispatchDelegate func) { this.func = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            registered.Add(callback);
            return callback;
        }

        public void Dispose() { registered.Remove(this); }

        /// <summary>Stand-in only: Steam posts a callback; every registered handler receives it, in registration order.</summary>
        public static void Dispatch(T param)
        {
            foreach (var callback in registered.ToArray()) callback.func(param);
        }
    }

    public static class SteamFriends
    {
        /// <summary>Stand-in only: the signed-in local user's display name.</summary>
        public static string PersonaName = "Player";

        public static string GetPersonaName() { return PersonaName; }

        /// <summary>Stand-in only: the rich presence keys and values set, as Steam would show them to friends.</summary>
        public static readonly System.Collections.Generic.Dictionary<string, string> RichPresence = new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// This stores the pair even when Steam is not initialised and then returns false;
        /// Steamworks.NET throws if SteamAPI has not started.
        /// </summary>
        public static bool SetRichPresence(string key, string value) { RichPresence[key] = value; return SteamManager.Initialized; }
    }
}
