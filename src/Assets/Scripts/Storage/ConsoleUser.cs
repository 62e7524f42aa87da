/// <summary>The platform user signed in on this machine (one local user; -1 when nobody is signed in).</summary>
public class ConsoleUser
{
    public int Id;

    public ConsoleUser(int id)
    {
        Id = id;
    }
}
