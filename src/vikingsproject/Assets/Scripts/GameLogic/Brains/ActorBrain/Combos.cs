/*
 * Holds an actor's serialized combo data and chooses its next attack. ComboManager.Init numbers
 * the steps by their list position, and GetNextStep uses that Index to resume after the current
 * step. GetNextStep looks for a step with the pressed button whose conditions an IConditionManager
 * accepts. It continues the chain only when the same button comes again within the current step's
 * attack time plus combo window. The caller reports the step it plays through StepUsed, and
 * BreakCombo clears the chain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

/// <summary>When a combo step may be used: flags of walk state, actor state and walk mode, and the grounded mode.</summary>
[Serializable]
public class ComboCondition
{
    /// <summary>
    /// ~0 sets every bit, so by default each flag field covers every defined walk state, actor
    /// state and walk mode.
    /// </summary>
    [EnumFlag] public WalkState WalkState = (WalkState)~0;
    [EnumFlag] public ActorState VikingState = (ActorState)~0;
    [EnumFlag] public WalkMode WalkMode = (WalkMode)~0;
    public GroundedMode GroundedMode = GroundedMode.Any;
}

/// <summary>A push given to the hit actor (or to the attacker): direction, force and how long it lasts.</summary>
[Serializable]
public class ComboMovement
{
    public bool Use = true;
    public Vector3 Direction = Vector3.right;
    public float Force;
    public float Duration;
    public bool Stuns;

    public ComboMovement()
    {
    }

    public ComboMovement(float duration)
    {
        Duration = duration;
    }
}

/// <summary>A trip: the actor falls for the duration.</summary>
[Serializable]
public class TripComboMovement : ComboMovement
{
    public TripComboMovement(float duration)
        : base(duration)
    {
        // Stuns is set after the base constructor has stored the duration, so every trip stuns.
        Stuns = true;
    }
}

/// <summary>A projectile shot by a spine event of a combo step.</summary>
[Serializable]
public class ComboProjectile
{
    public string EventName;
    public GameObject ProjectilePrefab;
}

/// <summary>One attack of a combo: its button, animation, timing, damage and effects.</summary>
[Serializable]
public class ComboStep
{
    public ActionButton Button = ActionButton.Light;
    [HideInInspector]
    public int Index;
    [SpineAnimation]
    public string Animation;
    public int AnimationTrack;
    public float AttackTime = 0.5f;
    public float ComboWindow = 0.4f;
    public float AtkMultiplier = 1f;
    public bool IsStrong;
    public bool UsesStamina;
    public bool IsDefence;
    public StunDuration StunDuration = StunDuration.Regular;
    public bool Trips;
    public DamageType DamageType = DamageType.Normal;
    public AdditionalEffects AdditionalEffects;
    public ComboMovement Movement;
    public ComboMovement PushTarget;
    public ComboCondition Conditions = new ComboCondition();
    public List<ComboProjectile> Projectiles = new List<ComboProjectile>();

    public string AnimationName { get { return Animation; } }

    /// <summary>
    /// Returns the first projectile whose EventName matches, or null when none matches.
    /// </summary>
    public ComboProjectile GetProjectile(string eventName)
    {
        for (int i = 0; i < Projectiles.Count; i++)
        {
            if (Projectiles[i].EventName == eventName)
            {
                return Projectiles[i];
            }
        }
        return null;
    }
}

/// <summary>The weight of an AI's button choice.</summary>
[Serializable]
public class ActionButtonChance : IChance<ActionButton>
{
    public ActionButton Button;
    public float ChanceWeight = 1f;

    /// <summary>
    /// IChance is satisfied by exposing the serialized fields, so weighted picks read Button and
    /// ChanceWeight directly.
    /// </summary>
    public ActionButton Item { get { return Button; } }
    public float Chance { get { return ChanceWeight; } }
}

/// <summary>An item picked by weight (GetRandomByChance).</summary>
public interface IChance<T>
{
    T Item { get; }

    float Chance { get; }
}

/// <summary>An actor's combos: the steps chained per button, and the AI's attack choice.</summary>
[Serializable]
public class ComboManager
{
    public List<ComboStep> Steps = new List<ComboStep>();
    public List<ActionButtonChance> AIUseAttackChance = new List<ActionButtonChance>();
    public ActionButton DefaultAIAttack = ActionButton.Light;
    public bool CanAICombo = true;

    private ComboStep _current;
    /// <summary>
    /// float.MinValue makes time minus the last step time enormous, so no chain can continue before
    /// a step has been used.
    /// </summary>
    private float _lastStepTime = float.MinValue;

    public ComboStep Current { get { return _current; } }

    /// <summary>
    /// Index must be set here before any GetNextStep call, because continuing a chain starts at
    /// _current.Index + 1.
    /// </summary>
    public void Init(SkeletonAnimation skeleton)
    {
        for (int i = 0; i < Steps.Count; i++)
        {
            Steps[i].Index = i;
        }
        BreakCombo();
    }

    public void BreakCombo()
    {
        _current = null;
        _lastStepTime = float.MinValue;
    }

    public ComboStep GetNextStep(ActionButton button, bool canCombo, IConditionManager conditions, float time)
    {
        int start = 0;
        // Example: AttackTime 0.5 and ComboWindow 0.4, with the step used at time 10. Pressing the
        // same button at 10.9 continues, since 0.9 ≤ 0.9. Pressing it at 11.0 starts again from
        // step 0.
        if (canCombo && _current != null && _current.Button == button && time - _lastStepTime <= _current.AttackTime + _current.ComboWindow)
        {
            start = _current.Index + 1;
        }
        // The first pass searches after the current step. If nothing matches there, the second
        // pass wraps to the start. Example: Steps are [Light A, Light B, Defend C] and the current
        // step is B. A Light press searches from index 2, skips C, then wraps and returns A.
        for (int pass = 0; pass < 2; pass++)
        {
            for (int i = start; i < Steps.Count; i++)
            {
                var step = Steps[i];
                if (step.Button != button)
                {
                    continue;
                }
                // A null condition manager or null step conditions skip the check, and the step
                // qualifies on its button alone.
                if (conditions != null && step.Conditions != null && !conditions.CheckComboConditions(step.Conditions))
                {
                    continue;
                }
                return step;
            }
            // When the search already began at 0, a second pass would repeat it, so the loop stops
            // and null is returned.
            if (start == 0)
            {
                break;
            }
            start = 0;
        }
        return null;
    }

    /// <summary>
    /// The time passed here must share a clock with GetNextStep's time, because the combo window
    /// compares the two.
    /// </summary>
    public void StepUsed(ComboStep step, float time)
    {
        _current = step;
        _lastStepTime = time;
    }

    public void FillProjectileNames(HashSet<string> names)
    {
        for (int i = 0; i < Steps.Count; i++)
        {
            for (int j = 0; j < Steps[i].Projectiles.Count; j++)
            {
                // The HashSet drops duplicate event names shared by several steps.
                names.Add(Steps[i].Projectiles[j].EventName);
            }
        }
    }
}
