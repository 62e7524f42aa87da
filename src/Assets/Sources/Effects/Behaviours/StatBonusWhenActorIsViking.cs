/// <summary>
/// Spirit-based stat bonus that applies only while the actor is alive and its ActorType is Player.
/// </summary>
public class StatBonusWhenActorIsViking : StatBonusSpiritBased
{
    public override bool AreConditionsMet(ActorBrain actor, StatEffectArgs args = null)
    {
        return actor.IsAlive() && actor.ActorType == ActorType.Player;
    }
}
