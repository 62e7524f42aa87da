/*
 * Sets the combat type to ranged after the base Awake; Start only defers to the base.
 */
using UnityEngine;

public class RangedVikingBrain : VikingBrain
{
    protected override void Awake()
    {
        base.Awake();
        CombatType = CombatType.Ranged;
    }

    protected override void Start()
    {
        base.Start();
    }
}
