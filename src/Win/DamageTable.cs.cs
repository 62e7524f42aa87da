/*
 * Tracks damage per attacker, using a dictionary for lookup and a list of the same entries. The
 * list is re-sorted by total damage, highest first, after every change. Each attacker's share of
 * the total is computed lazily by Normalize, which a dirty flag guards and AddDmg or ResetDmg
 * resets. Queries read the sorted list to find the top and second attackers, kill steals and
 * teamwork. Clear hands every entry back to its pool through Return.
 */
using System.Collections.Generic;

public abstract class DamageTable<T> where T : class
{
    private Dictionary<T, DamageTableIem<T>> _damageTable =
        new Dictionary<T, DamageTableIem<T>>(4);

    private List<DamageTableIem<T>> _list = new List<DamageTableIem<T>>();
    protected abstract DamageTableIem<T> GetItem(T player, int dmg, int numberOfHits);

    

    public void AddDmg(T player, int dmg)
    {
        if (player == null)
        {
            return;
        }

        _normalized = false;
        
        DamageTableIem<T> item = null;

        // A repeat attacker adds to its existing entry. A new attacker gets a pooled entry that
        // starts with one hit.
        if (_damageTable.TryGetValue(player, out item))
        {
            item.TotalDamage += dmg;
            item.NumberOfHits += 1;
        }
        else
        {
            item = GetItem(player, dmg, 1);
            _damageTable.Add(player, item);

            _list.Add(item);
        }

        _list.Sort(_comparison);
    }

    public void ResetDmg(T player)
    {
        DamageTableIem<T> item = null;

        if (_damageTable.TryGetValue(player, out item))
        {
            item.TotalDamage = 0;
            _normalized = false;
            _list.Sort(_comparison);
        }
    }

    private static int DamageTableIemComparisonDescending(DamageTableIem<T> a, DamageTableIem<T> b)
    {
        // Negating the comparison sorts descending, so index 0 holds the largest total.
        return -1 * a.TotalDamage.CompareTo(b.TotalDamage);
    }

    private bool _normalized = false;

    public void Normalize()
    {
        if (_normalized)
            return;

        _normalized = true;

        var total = 0;

        for (int i = 0; i < _list.Count; i++)
        {
            total += _list[i].TotalDamage;
        }

        // Converting to float makes each share a fractional division. For example, totals of 30
        // and 10 give shares of 0.75 and 0.25.
        float dmgT = total;

        for (int i = 0; i < _list.Count; i++)
        {
            _list[i].NormalizedTotalDamage = _list[i].TotalDamage / dmgT;
        }
    }

   

    public void Clear()
    {
        foreach (var item in _list)
        {
            item.Return();
        }

        _list.Clear();
        _damageTable.Clear();
    }

    public bool IsKillSteal(T player)
    {
        Normalize();

        if (_list.Count < 1)
            return false;

        var top = _list[0];

        // The indexer requires that the player already has an entry; EverHitMe tests this.
        var me = _damageTable[player];

        // For example, the player landed one hit while the top attacker, someone else, dealt 60%
        // of the damage.
        return me.NumberOfHits == 1 && top.Player != player && top.NormalizedTotalDamage > 0.5f;
    }

    public bool EverHitMe(T player)
    {
        return _damageTable.ContainsKey(player);
    }

    public T GetTop()
    {
        Normalize();

        if (_list.Count == 0)
        {
            return null;
        }

        return _list[0].Player;
    }

    public T GetTopSecond()
    {
        Normalize();

        if (_list.Count < 2)
        {
            return null;
        }

        return _list[1].Player;
    }

    public List<DamageTableIem<T>> IsTeamWork(T player)
    {
        Normalize();

        if (_list.Count < 2)
            return null;

        var top = _list[0];
        var top2 = _list[1];

        // Returns the live internal list itself, not a copy, when each of the top two attackers
        // hit more than once.
        if (top.NumberOfHits > 1 && top2.NumberOfHits > 1)
        {
            return _list;
        }

        return null;
    }


    private static System.Comparison<DamageTableIem<T>> _comparison = DamageTableIemComparisonDescending;
}
