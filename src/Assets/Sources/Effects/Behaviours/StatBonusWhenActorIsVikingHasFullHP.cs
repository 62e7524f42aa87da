/// <summary>
/// Spirit-based stat bonus that applies only to a living Player-type actor whose hp exactly equals
/// maxHp, so any damage turns it off until the actor is fully healed.
/// </summary>
public class StatBonusWhenActorIsVikingHasFullHP : StatBonusSpiritBased
{
    public override bool AreConditionsMet(ActorBrain actor, StatEffectArgs args = null)
    {
        lifeBrain lifeBrain = actor.LifeBrain;

        return actor.IsAlive() &&
            actor.ActorType == ActorType.Player &&
            lifeBrain.hp == lifeBrain.maxHp;
    }
}
