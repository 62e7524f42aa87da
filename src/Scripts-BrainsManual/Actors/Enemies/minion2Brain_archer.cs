/*
 * A ranged enemy that adds nothing to RangedEnemyBrain. Its Start only runs the base start-up.
 */
using UnityEngine;

public class minion2Brain_archer : RangedEnemyBrain
{
    protected override void Start()
    {
        base.Start();
    }
}
