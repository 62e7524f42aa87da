/// <summary>
/// Spirit-based stat bonus limited to living PossessableActorBrain actors whose current level is
/// below LevelThreshold. Any other actor kind fails the check, and with the default threshold of 1
/// only a level below 1 qualifies.
/// </summary>
public class StatBonusWhenLowLevel : StatBonusSpiritBased
{
    public int LevelThreshold = 1;

    public override bool AreConditionsMet(ActorBrain actor, StatEffectArgs args = null)
    {
        PossessableActorBrain possessable = actor as PossessableActorBrain;

        if(possessable == null)
        {
            return false;
        }
        return possessable.IsAlive() && possessable.LevelManager.CurrentLevel < LevelThreshold;

    }
}
