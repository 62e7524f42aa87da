/// <summary>
/// Pooled damage entry for ActorBrain attackers. Get pops a recycled instance from a static stack
/// shared by all tables and re-initialises it, or constructs one if the stack is empty. Return
/// clears the fields through the base and pushes the instance back onto that stack.
/// </summary>
public class DamageTableIemActor : DamageTableIem<ActorBrain>
{
    private static AlmostStack<DamageTableIemActor> pool = new AlmostStack<DamageTableIemActor>();

    public DamageTableIemActor(ActorBrain player, int dmg, int numberOfHits) : base(player, dmg, numberOfHits)
    {
    }

    protected AlmostStack<DamageTableIemActor> getPool()
    {
        return pool;
    }

    public override void Return()
    {
        base.Return();

        var p = getPool();

        p.Push(this);
    }

    public static DamageTableIemActor Get(ActorBrain player, int dmg, int numberOfHits)
    {
        if (pool.Count > 0)
        {
            var item = pool.Pop();

            item.Init(player, dmg, numberOfHits);

            return item;
        }

        return new DamageTableIemActor(player, dmg, numberOfHits);
    }

    
}
