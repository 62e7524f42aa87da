/// <summary>
/// Sound handler for BoardManager rune board events.
/// </summary>
public class SoundOnRuneBoardEvent : SoundOnEvent<BoardManager, RuneBoardEventsArgs, RuneBoardEvents>
{
}
