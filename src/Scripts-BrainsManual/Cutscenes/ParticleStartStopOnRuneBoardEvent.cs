/// <summary>
/// Start/stop particle handler for BoardManager rune board events.
/// </summary>
public class ParticleStartStopOnRuneBoardEvent : ParticleStartStopOnEvent<BoardManager, RuneBoardEventsArgs, RuneBoardEvents>
{
}
