using UnityEngine;

/// <summary>Damages every hostile actor whose hitbox is within Radius of the action's position.</summary>
public class AOEdmgAction : EventAction
{
    public ActorBrain Owner;
    public float Radius = 2f;
    public int Damage = 1;
    public bool DamageDecreasedByDef = true;

    protected override void Act(EventActionArgs args = null)
    {
    }
}
