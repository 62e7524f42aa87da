/*
 * Covers part of ActorBrain: the IActorBrain members, a priority list of material overrides on the
 * Spine skeleton, resetting an actor taken from the pool, and basic facing and friendliness
 * checks. OnTakenFromPool calls ResetActor. ResetActor clears combat state, then
 * ResetStatsAndBalance restores base stats, lets GameGod balance them, rebuilds health and
 * stamina, and restores the starting state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public partial class ActorBrain
{
    #region IActorBrain
    public GameObject GameObject { get { return gameObject; } }
    public string Name { get { return name; } }
    public SkeletonAnimation Spine { get { return SpineSkeletonAnimation; } }

    /// <summary>
    /// Entries are kept in push order. The applied material is the one with the highest priority,
    /// and a tie goes to the later push.
    /// </summary>
    private readonly List<KeyValuePair<Material, float>> _materialOverwrites = new List<KeyValuePair<Material, float>>();

    public void PushMaterialOverwrite(Material material, float priority)
    {
        _materialOverwrites.Add(new KeyValuePair<Material, float>(material, priority));
        ApplyTopMaterial();
    }

    public void PopOrRemoveMaterialOverwrite(Material material = null)
    {
        if (_materialOverwrites.Count == 0)
        {
            return;
        }
        int index = _materialOverwrites.Count - 1;
        if (material != null)
        {
            // With a material given, its latest entry is removed; if it is absent, nothing is
            // removed but the top is still reapplied. Without a material, the most recent push is
            // removed whatever its priority.
            index = _materialOverwrites.FindLastIndex(m => m.Key == material);
        }
        if (index >= 0)
        {
            _materialOverwrites.RemoveAt(index);
        }
        ApplyTopMaterial();
    }

    private void ApplyTopMaterial()
    {
        // Without a skeleton the list still changes but nothing is applied.
        if (SpineSkeletonAnimation == null)
        {
            return;
        }
        Material top = null;
        // Example: after pushing (A,1), (B,5) and (C,5), C is applied, and popping C applies B.
        // With an empty list, null is passed.
        float best = float.MinValue;
        for (int i = 0; i < _materialOverwrites.Count; i++)
        {
            if (_materialOverwrites[i].Value >= best)
            {
                best = _materialOverwrites[i].Value;
                top = _materialOverwrites[i].Key;
            }
        }
        SpineSkeletonAnimation.SetMaterialOvveride(top);
    }

    public virtual float GetDropChanceModificator()
    {
        return GetMultiplicativeBonus(Stat.PotionDropChange);
    }
    #endregion

    #region Virtual hooks
    protected virtual void WireUpBasics()
    {
        ComboManager.Init(SpineSkeletonAnimation);
    }

    protected virtual void SetupStaminaMager()
    {
        StaminaManager = new StaminaManager();
    }

    protected virtual void RegisterInCamera()
    {
    }

    protected virtual void UnregisterFromCamera()
    {
    }

    protected virtual void AddTurnOffSkeletonWhenInvisible()
    {
    }

    protected virtual void ResetParent()
    {
    }

    public override void Init()
    {
    }

    public virtual void ResetActor()
    {
        _isDead = false;
        Threat = null;
        CurrentTarget = null;
        _threats.Clear();
        _stunCounter = 0;
        _tripCounter = 0;
        _animationFreezeCounter = 0;
        // The state-change freeze restarts at its full duration.
        _stateChangeFreezeTimer = StateChangeFreezeDuration;
        IsKillOrderTarget = false;
        IsAtDeathsDoor = false;
        DefenceMode = false;
        DamageTableActors.Clear();
        DamageTablePlayers.Clear();
        // Stats are restored after the combat state is cleared. OnReset fires last, so listeners
        // see the fully reset actor.
        ResetStatsAndBalance();
        OnReset.Invoke(this);
    }

    public override void OnTakenFromPool()
    {
        base.OnTakenFromPool();
        ResetActor();
    }

    protected virtual void ResetStatsAndBalance()
    {
        atk = baseAtk;
        def = baseDef;
        hp = baseHp;
        spirit = baseSpirit;
        stamina = baseStamina;
        points = basePoints;
        // Balancing runs after base values are restored and before health is rebuilt, so it
        // affects max hp.
        if (GameGod.I != null)
        {
            GameGod.I.BalanceStats(this);
        }
        ResetHealthStats();
        if (StaminaManager != null)
        {
            StaminaManager.Init(stamina, staminaRegenTime, this);
        }
        ActorState = _startingActorState;
    }

    protected virtual void SetBaseStats(MCStorage.PlayerProfile profile)
    {
    }

    public virtual void ResetHealthStats()
    {
        if (LifeBrain == null)
        {
            return;
        }
        // A SharedLifeBrain keeps its own max hp. Others compute it as base hp plus the additive
        // Life bonus, times the Life multiplier. For example, 100 plus 20, times 1.5, gives 180,
        // and the result is never below 1.
        if (!(LifeBrain is SharedLifeBrain))
        {
            int max = Mathf.CeilToInt((hp + GetAdditiveBonus(Stat.Life)) * GetMultiplicativeBonus(Stat.Life));
            LifeBrain.maxHp = Mathf.Max(1, max);
        }
        // Example: a maxHp of 180 with startingHpPercentage 0.5 gives 90. Starting hp is never
        // below 1.
        LifeBrain.hp = Mathf.Max(1, Mathf.CeilToInt(LifeBrain.maxHp * startingHpPercentage));
        LifeBrain.def = def;
        LifeBrain.points = points;
        // _healthCheckStep restarts at zero together with the health.
        _healthCheckStep = 0;
        OnHpReset.Invoke();
    }

    public virtual int GetLevel()
    {
        return 1;
    }

    public virtual void AddExp(int exp)
    {
        var player = GetActualPlayer();
        if (player != null)
        {
            player.AddPoints(exp);
        }
    }

    public virtual bool IsFriendlyTowards(ActorBrain otherActor)
    {
        if (otherActor == null)
        {
            return false;
        }
        // An actor counts as friendly to itself, and a null actor is never friendly.
        if (otherActor == this)
        {
            return true;
        }
        return ConditionManager.IsFriendlyTowards(this, otherActor);
    }

    public virtual bool IsFacing(Vector3 position)
    {
        // A dot product of zero counts as facing, so a point straight above or below is faced. An
        // actor facing +x does not face a point at -1 on x.
        return Vector3.Dot(FacingVector, position - Transform.position) >= 0;
    }

    public bool IsFacing(ActorBrain actor)
    {
        return actor != null && IsFacing(actor.Transform.position);
    }

    public virtual Vector3 FacingVector
    {
        // The facing direction is the skeleton's rotated right axis. A skeleton turned 180 degrees
        // about y faces -x.
        get { return SpineSkeletonAnimation != null ? SpineSkeletonAnimation.transform.rotation * Vector3.right : Transform.right; }
    }

    public virtual bool IsMovingFast
    {
        // A squared length above 16 means a velocity magnitude above 4.
        get { return Velocity.sqrMagnitude > 16f; }
    }

    public virtual bool IsGrounded()
    {
        // Grounded means a height of 0.05 or lower.
        return Transform.position.y <= 0.05f;
    }
    #endregion
}
