/// <summary>
/// Pooled damage entry for VikingPlayer. Get pops a recycled instance from a static stack and
/// re-initialises it, or constructs a new one when the stack is empty. Return clears the fields
/// through the base and pushes the instance back.
/// </summary>
public class DamageTableIemPlayer : DamageTableIem<VikingPlayer>
{
    private static AlmostStack<DamageTableIemPlayer> pool = new AlmostStack<DamageTableIemPlayer>();

    public DamageTableIemPlayer(VikingPlayer player, int dmg, int numberOfHits) : base(player, dmg, numberOfHits) { }
    
    protected AlmostStack<DamageTableIemPlayer> getPool()
    {
        return pool;
    }

    public override void Return()
    {
        base.Return();
        
        var p = getPool();
        
        p.Push(this);
    }

    public static DamageTableIemPlayer Get(VikingPlayer player, int dmg, int numberOfHits)
    {
        if (pool.Count > 0)
        {
            var item = pool.Pop();
            
            item.Init(player, dmg, numberOfHits);
            
            return item;
        }
        
        return new DamageTableIemPlayer(player, dmg, numberOfHits);
    }
}
