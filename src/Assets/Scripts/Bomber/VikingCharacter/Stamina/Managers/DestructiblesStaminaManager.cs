/*
 * A stamina manager that does nothing: CanUseStamina always returns true, the other methods are
 * empty, and the events return null, so holders of it never run short of stamina.
 */
using UnityEngine;

public class DestructiblesStaminaManager : IStaminaManagerActorBrainAware, IStaminaManager
{
    public StaminaManagerState State { get; set; }

    public float CurrentStamina { get; set; }

    public int MaxStamina { get; set; }

    /// <summary>
    /// The getter returns null and the setter discards its value, so callers can't subscribe to
    /// these events.
    /// </summary>
    public GenericEvent Reinited
    {
        get { return null; }
        set { }
    }

    public GenericEvent<int> SegmentFilled
    {
        get { return null; }
        set { }
    }

    public GenericEvent<int> SegmentUsed
    {
        get { return null; }
        set { }
    }

    public bool CanUseStamina()
    {
        return true;
    }

    public void Clear()
    {
    }

    public void Init(int stamina, float regenTime, ActorBrain actor)
    {
    }

    public void RegenStamina()
    {
    }

    public void Update(float deltaTime, ActorBrain actor)
    {
    }

    public void UseStamina()
    {
    }
}
