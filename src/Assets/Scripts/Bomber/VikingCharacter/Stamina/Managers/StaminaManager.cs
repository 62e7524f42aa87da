/*
 * Tracks stamina as a fractional count of whole segments. Init sets the maximum and fills it.
 * Update recomputes the maximum every frame and then regenerates or drains depending on State.
 * SegmentFilled and SegmentUsed carry the index of the segment that just filled or emptied.
 */
using UnityEngine;

public class StaminaManager : IStaminaManagerActorBrainAware, IStaminaManager
{
    private int _baseMaxStamina;

    /// <summary>
    /// Base segments per second; a regenTime of 4 gives 0.25.
    /// </summary>
    private float _regenRatio = 1f;

    public float WastePerSecond = 0.33f;

    public GenericEvent<int> SegmentUsed { get; set; }

    public GenericEvent<int> SegmentFilled { get; set; }

    public GenericEvent Reinited { get; set; }

    public int MaxStamina { get; set; }

    public float CurrentStamina { get; set; }

    public StaminaManagerState State { get; set; }

    public StaminaManager()
    {
        State = StaminaManagerState.Regenerating;
        SegmentUsed = new GenericEvent<int>();
        SegmentFilled = new GenericEvent<int>();
        Reinited = new GenericEvent();
    }

    public void Init(int stamina, float regenTime, ActorBrain actor)
    {
        _baseMaxStamina = stamina;
        // Base 3 with a bonus of 1.6 rounds to 5, clamped to GameGod's cap.
        int max = _baseMaxStamina + Mathf.RoundToInt(actor.GetAdditiveBonus(Stat.MaximumStamina));
        MaxStamina = Mathf.Clamp(max, 0, GameGod.I.MaxStamina);
        _regenRatio = 1f / regenTime;
        CurrentStamina = MaxStamina;
        Reinited.Invoke();
    }

    private void ChangeMaxStamina(int newMax)
    {
        MaxStamina = newMax;
        Reinited.Invoke();
    }

    /// <summary>
    /// Adds a whole segment at once. At 2.4 of 4 it becomes 3.4, the floor rises from 2 to 3, and
    /// SegmentFilled reports index 2.
    /// </summary>
    public void RegenStamina()
    {
        int full = Mathf.FloorToInt(CurrentStamina);
        if (MaxStamina == full)
        {
            return;
        }
        CurrentStamina += 1f;
        CurrentStamina = Mathf.Clamp(CurrentStamina, 0f, MaxStamina);
        int newFull = Mathf.FloorToInt(CurrentStamina);
        if (newFull > full)
        {
            SegmentFilled.Invoke(Mathf.FloorToInt(CurrentStamina - 1f));
        }
    }

    public bool CanUseStamina()
    {
        return CurrentStamina >= 1f;
    }

    /// <summary>
    /// The clamp keeps the value at zero or above. From 2.7 it drops to 1.7 and reports index 1,
    /// the segment that is no longer full.
    /// </summary>
    public void UseStamina()
    {
        CurrentStamina -= 1f;
        CurrentStamina = Mathf.Clamp(CurrentStamina, 0f, MaxStamina);
        SegmentUsed.Invoke(Mathf.FloorToInt(CurrentStamina));
    }

    public void Update(float deltaTime, ActorBrain actor)
    {
        int full = Mathf.FloorToInt(CurrentStamina);
        // Recomputed each frame so bonus changes take effect; Reinited fires only when the result
        // differs.
        int max = _baseMaxStamina + Mathf.RoundToInt(actor.GetAdditiveBonus(Stat.MaximumStamina));
        int newMax = Mathf.Clamp(max, 0, GameGod.I.MaxStamina);
        if (MaxStamina != newMax)
        {
            ChangeMaxStamina(newMax);
        }
        if (State == StaminaManagerState.Regenerating)
        {
            if (MaxStamina == full)
            {
                return;
            }
            float additive = actor.GetAdditiveBonus(Stat.StaminaRegenerationRate);
            float multiplier = actor.GetMultiplicativeBonus(Stat.StaminaRegenerationRate);
            // A ratio of 0.25, an additive bonus of 0.25 and a multiplier of 2 give one segment
            // per second.
            float regenBonus = (_regenRatio + additive) * multiplier;
            CurrentStamina += deltaTime * regenBonus;
            CurrentStamina = Mathf.Clamp(CurrentStamina, 0f, MaxStamina);
            int newFull = Mathf.FloorToInt(CurrentStamina);
            if (newFull > full)
            {
                SegmentFilled.Invoke(Mathf.FloorToInt(CurrentStamina - 1f));
            }
        }
        else if (State == StaminaManagerState.Wasting && !Mathf.Approximately(CurrentStamina, 0f))
        {
            CurrentStamina -= deltaTime * WastePerSecond;
            CurrentStamina = Mathf.Clamp(CurrentStamina, 0f, MaxStamina);
            int full2 = Mathf.FloorToInt(CurrentStamina);
            if (full2 < full)
            {
                SegmentUsed.Invoke(Mathf.FloorToInt(CurrentStamina));
            }
            else if (Mathf.Approximately(CurrentStamina, 0f))
            {
                SegmentUsed.Invoke(Mathf.FloorToInt(CurrentStamina));
            }
        }
    }

    /// <summary>
    /// Drops every listener on all three events.
    /// </summary>
    public void Clear()
    {
        SegmentFilled.Clear();
        SegmentUsed.Clear();
        Reinited.Clear();
    }
}
