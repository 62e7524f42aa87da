/*
 * Keeps the running polls, ticks each one every Update, and turns Twitch channel messages into
 * votes for the first poll in the list. The chat handler is subscribed when a poll starts and is
 * unsubscribed once the last poll finishes, with _listening preventing a double subscription. Each
 * poll leaves the list through its one-time Finished handler.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Runs the polls of a level: ticks their time, and counts the Twitch chat's votes ("1", "2", ... or "!vote 2").</summary>
public class PollManager
{
    public Vector2 ZRange { get; private set; }
    public List<Poll> Polls = new List<Poll>();

    private bool _listening;

    public void Init(Vector2 zRange)
    {
        ZRange = zRange;
    }

    public void StartPoll(Poll poll)
    {
        poll.Start();
        Polls.Add(poll);
        poll.Finished.AddOneTime(OnPollFinished);
        if (!_listening && TwitchIrc.Instance != null)
        {
            TwitchIrc.Instance.OnChannelMessage += OnChatMessage;
            _listening = true;
        }
    }

    public void Update(float deltaTime)
    {
        // Iterates over a copy, because a poll that finishes during its Update removes itself from
        // Polls through OnPollFinished.
        var polls = Polls.ToArray();
        for (int i = 0; i < polls.Length; i++)
        {
            polls[i].Update(deltaTime);
        }
    }

    public Poll Current
    {
        get { return Polls.Count > 0 ? Polls[0] : null; }
    }

    private void OnPollFinished(Poll poll, PollChoice choice)
    {
        Polls.Remove(poll);
        if (Polls.Count == 0 && _listening && TwitchIrc.Instance != null)
        {
            TwitchIrc.Instance.OnChannelMessage -= OnChatMessage;
            _listening = false;
        }
    }

    private void OnChatMessage(Irc.ChannelMessageEventArgs args)
    {
        var poll = Current;
        int index;
        if (poll != null && TryParseVote(args.Message, out index))
        {
            poll.Vote(index);
        }
    }

    /// <summary>Reads "2" or "!vote 2" as a vote for the second choice (index 1).</summary>
    public static bool TryParseVote(string message, out int index)
    {
        index = -1;
        if (string.IsNullOrEmpty(message))
        {
            return false;
        }
        string text = message.Trim().ToLowerInvariant();
        if (text.StartsWith("!vote"))
        {
            // For example, "!vote 2" becomes "2", which parses to 2 and gives index 1; zero,
            // negative or non-numeric text is rejected.
            text = text.Substring(5).Trim();
        }
        int number;
        if (int.TryParse(text, out number) && number > 0)
        {
            index = number - 1;
            return true;
        }
        return false;
    }
}
