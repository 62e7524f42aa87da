/// <summary>
/// Damage table keyed by VikingPlayer whose entries come from the DamageTableIemPlayer pool.
/// </summary>
public class DamageTablePlayer : DamageTable<VikingPlayer>
{
    protected override DamageTableIem<VikingPlayer> GetItem(VikingPlayer player, int dmg, int numberOfHits)
    {
        return DamageTableIemPlayer.Get(player, dmg, numberOfHits);
    }
}
