/// <summary>
/// One attacker's entry in a damage table: the attacker, the summed damage, its share of the table
/// total after normalisation, and the hit count. Init sets every field except the share. Return
/// clears all of them for reuse.
/// </summary>
public class DamageTableIem<T1> where T1 : class
{
    public T1 Player;
    
    public int TotalDamage;
    public float NormalizedTotalDamage;
    /// <summary>
    /// How often given person hit. 5 hits = even distribution. 1 subhit = kill steal.
    /// </summary>
    public int NumberOfHits;

    public DamageTableIem(T1 player, int dmg, int numberOfHits)
    {
        Init(player, dmg, numberOfHits);
    }

    public virtual void Return()
    {
        Player = null;
        TotalDamage = 0;
        NumberOfHits = 0;
        NormalizedTotalDamage = 0;
    }

    public void Init(T1 player, int dmg, int numberOfHits)
    {
        this.Player = player;
        TotalDamage = dmg;
        NumberOfHits = numberOfHits;
    }
}
