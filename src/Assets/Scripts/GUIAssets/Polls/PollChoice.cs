/// <summary>One option of a poll: the votes it needs to be decided and what happens then.</summary>
public class PollChoice
{
    public int VotesNeeded;
    public PollResult Result;
    public int Votes;
    public bool IsDecided;
    public Poll Poll;
    public int LastVoteOrder;

    public PollChoice(int votesNeeded, PollResult result)
    {
        VotesNeeded = votesNeeded;
        Result = result;
    }

    public string Label
    {
        get { return Result != null ? Result.Label : string.Empty; }
    }

    public bool Vote()
    {
        return Poll != null && Poll.Vote(this);
    }
}
