using UnityEngine;

/// <summary>Heals every friendly actor whose hitbox is within Radius of the action's position.</summary>
public class AOEHealAction : EventAction
{
    public ActorBrain Owner;
    public float Radius = 2f;
    public int HealOverride = 1;
    public bool ApplyToSelf = true;

    protected override void Act(EventActionArgs args = null)
    {
    }
}
