/// <summary>
/// Damage table keyed by ActorBrain whose entries come from the DamageTableIemActor pool.
/// </summary>
public class DamageTableActor : DamageTable<ActorBrain>
{
    protected override DamageTableIem<ActorBrain> GetItem(ActorBrain player, int dmg, int numberOfHits)
    {
        return DamageTableIemActor.Get(player, dmg, numberOfHits);
    }

}
