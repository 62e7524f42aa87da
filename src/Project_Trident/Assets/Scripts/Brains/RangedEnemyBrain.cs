/*
 * Ranged enemy whose range is shifted once in Awake by a random amount within ±RangeVariation,
 * e.g. 8 ± 1 gives 7 to 9.
 */
using UnityEngine;

public class RangedEnemyBrain : EnemyBrain
{
    
    public float RangeVariation;
    
    protected override void Awake()
    {
        base.Awake();
        this.CombatType = CombatType.Ranged;
        if (RangeVariation > 0)
        {
            float val = Random.Range(-RangeVariation, RangeVariation);
            this.rng += val;
        }
    }
}
