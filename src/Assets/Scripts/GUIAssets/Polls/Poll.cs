using System.Collections.Generic;

/// <summary>A vote among choices: a choice is decided when its votes reach what it needs (Exclusive: the first ends
/// the poll; Queue: goes on until all are). At timeout the most voted wins, ties to the first there.</summary>
public class Poll
{
    public PollMode Mode { get; private set; }
    public float Duration = 30f;
    public float TimeLeft { get; private set; }
    public bool IsFinished { get; private set; }

    public List<PollChoice> Choices = new List<PollChoice>();
    public GenericEvent<Poll, PollChoice> Decided = new GenericEvent<Poll, PollChoice>();
    public GenericEvent<Poll, PollChoice> Finished = new GenericEvent<Poll, PollChoice>();

    private int _voteCounter;

    public Poll(PollMode mode)
    {
        Mode = mode;
        TimeLeft = Duration;
    }

    public void AddChoice(PollChoice choice)
    {
        choice.Poll = this;
        Choices.Add(choice);
    }

    public void Start()
    {
        TimeLeft = Duration;
        IsFinished = false;
    }

    /// <summary>One vote for a choice (by its index, from 0); false when the poll is over or the choice is decided.</summary>
    public bool Vote(int index)
    {
        if (index < 0 || index >= Choices.Count)
        {
            return false;
        }
        return Vote(Choices[index]);
    }

    public bool Vote(PollChoice choice)
    {
        if (IsFinished || choice.IsDecided || !Choices.Contains(choice))
        {
            return false;
        }
        choice.Votes++;
        choice.LastVoteOrder = ++_voteCounter;
        if (choice.Votes >= choice.VotesNeeded)
        {
            Decide(choice);
        }
        return true;
    }

    public void Update(float deltaTime)
    {
        if (IsFinished)
        {
            return;
        }
        TimeLeft -= deltaTime;
        if (TimeLeft <= 0f)
        {
            var leader = GetLeader();
            if (leader != null)
            {
                Decide(leader);
            }
            if (!IsFinished)
            {
                Finish(leader);
            }
        }
    }

    /// <summary>The undecided choice with most votes; between equal counts, the one that got there first.</summary>
    public PollChoice GetLeader()
    {
        PollChoice leader = null;
        for (int i = 0; i < Choices.Count; i++)
        {
            var c = Choices[i];
            if (c.IsDecided || c.Votes == 0)
            {
                continue;
            }
            if (leader == null || c.Votes > leader.Votes || (c.Votes == leader.Votes && c.LastVoteOrder < leader.LastVoteOrder))
            {
                leader = c;
            }
        }
        return leader;
    }

    private void Decide(PollChoice choice)
    {
        choice.IsDecided = true;
        Decided.Invoke(this, choice);
        if (Mode == PollMode.Exclusive || Choices.TrueForAll(c => c.IsDecided))
        {
            Finish(choice);
        }
    }

    private void Finish(PollChoice choice)
    {
        IsFinished = true;
        Finished.Invoke(this, choice);
    }
}
