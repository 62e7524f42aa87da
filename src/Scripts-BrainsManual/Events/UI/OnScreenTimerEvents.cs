/// <summary>
/// On-screen timer steps from start through countdown to Go.
/// </summary>
public enum OnScreenTimerEvents
{
    Started,
    Secs10,
    Secs5,
    Secs1,
    Go
}
