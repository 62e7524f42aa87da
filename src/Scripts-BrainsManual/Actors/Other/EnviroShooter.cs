/*
 * An environment actor that fires projectiles or plays effects when given action buttons. Awake
 * turns the Projectiles and Effects lists into button-keyed dictionaries. Update counts every
 * cooldown down. Act looks the button up, refuses while its cooldown is above zero, and otherwise
 * restarts the cooldown and shoots or triggers the effect. Shots come from the object pool or a
 * new instance, placed and aimed using the facing direction.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Inspector entry binding one action button to a projectile prefab with its cooldown in seconds.
/// </summary>
[Serializable]
public class ButtonProjectileDefinition
{
    public ActionButton Button;

    public GameObject ProjectilePrefab;

    public float Cooldown;

    /// <summary>
    /// Seconds left before this button may fire again. A value of zero or below means it is ready.
    /// </summary>
    public float CurrentCooldown { get; set; }

    /// <summary>
    /// Filled in Awake from the prefab, so the prefab must carry a pociskBrain component.
    /// </summary>
    public pociskBrain PociskBrain { get; set; }
}

/// <summary>
/// Inspector entry binding one action button to an effect with its cooldown in seconds.
/// </summary>
[Serializable]
public class ButtonEffectDefinition
{
    public ActionButton Button;

    public EffectDefinitionObject Effect;

    public float Cooldown;

    public float CurrentCooldown { get; set; }
}

public class EnviroShooter : ActorBrain
{

    /// <summary>
    /// Lookup tables built in Awake. Dictionary.Add throws if two entries share a Button, so each
    /// button maps to at most one projectile and one effect.
    /// </summary>
    Dictionary<ActionButton, ButtonProjectileDefinition> _projectilesDictionary =
        new Dictionary<ActionButton, ButtonProjectileDefinition>();

    Dictionary<ActionButton, ButtonEffectDefinition> _effectsDictionary =
        new Dictionary<ActionButton, ButtonEffectDefinition>();

    public List<ButtonProjectileDefinition> Projectiles = new List<ButtonProjectileDefinition>();
    public List<ButtonEffectDefinition> Effects = new List<ButtonEffectDefinition>();

    public override Vector3 FacingVector
    {
        get
        {
            return Transform.right;
        }
    }

    protected override void Awake()
    {
        this.ActorType = ActorType.EnviroActor;
        this.Transform = transform;
        this.AffectedStats = new AffectedStats();
        this.AffectedStats.Init(this.Stats);
        this.ConditionManager = new ConditionManager();
        this.ConditionManager.Init(this.AffectedStats);

        for (int i = 0; i < Projectiles.Count; i++)
        {
            var projectile = Projectiles[i];
            projectile.PociskBrain = projectile.ProjectilePrefab.GetComponent<pociskBrain>();
            // Projectiles start on full cooldown and cannot fire until Cooldown has passed.
            // Effects get no such start value, so they begin at 0 and are ready at once.
            projectile.CurrentCooldown = projectile.Cooldown;
            _projectilesDictionary.Add(projectile.Button, projectile);
        }

        for (int i = 0; i < Effects.Count; i++)
        {
            var effect = Effects[i];
            _effectsDictionary.Add(effect.Button, effect);
        }

        GameGod.I.BalanceStats(this);
    }

    protected override void Start()
    {
    }

    protected override void Update()
    {
        // A cooldown can dip below zero. For example, 0.1 s left minus a 0.25 s frame gives -0.15,
        // which already counts as ready.
        var delta = Time.deltaTime;
        foreach (var projectile in Projectiles)
        {
            if (projectile.CurrentCooldown > 0)
            {
                projectile.CurrentCooldown -= delta;
            }
        }

        foreach(var effect in Effects)
        {
            if(effect.CurrentCooldown > 0)
            {
                effect.CurrentCooldown -= delta;
            }
        }
    }

    /// <summary>
    /// Projectiles are checked before effects, so a button listed in both fires only the
    /// projectile. Every path returns null, so no combo step comes back to the caller.
    /// </summary>
    public override ComboStep Act(ActionButton a, bool canCombo, bool canActionGhost = false, bool isAI = false)
    {
        if (ReportsTryActionEvents)
        {
            OnTryAction(a);
        }

        ButtonProjectileDefinition projectile = null;
        if (_projectilesDictionary.TryGetValue(a, out projectile))
        {
            if (projectile.CurrentCooldown > 0)
            {
                return null;
            }

            // The cooldown restarts before the shot, so a second Act in the same frame is refused.
            projectile.CurrentCooldown = projectile.Cooldown;
            Shoot(projectile.PociskBrain);
            OnTryAction(a);
            return null;
        }

        ButtonEffectDefinition effect = null;

        if (_effectsDictionary.TryGetValue(a, out effect))
        {
            if (effect.CurrentCooldown > 0)
            {
                return null;
            }

            effect.CurrentCooldown = effect.Cooldown;

            PlayEffect(effect.Effect);

            OnTryAction(a);
            return null;
        }

        return null;
    }

    private void PlayEffect(EffectDefinitionObject effect)
    {
        GameGod.I.EffectTriggered(this, null, effect.Effect);
    }

    /// <summary>
    /// The prefab's own pociskBrain decides between pooling and a new instance. The projectile's
    /// settings are then read from the spawned object's component.
    /// </summary>
    private void Shoot(pociskBrain projectile)
    {
        pociskBrain tmpCat = projectile;
        GameObject ammoObject = null;

        if (tmpCat.UsePooling)
        {
            ammoObject = GameObjectPool.I.GetObjectForType(tmpCat.ObjectPoolName);
        }
        else
        {
            ammoObject = Instantiate(projectile.gameObject);
        }

        pociskBrain pociskBrain = ammoObject.GetComponent<pociskBrain>();
        bool isCrit = false;
        pociskBrain.isCrit = isCrit;
        pociskBrain.sender = this.gameObject;
        pociskBrain.senderActor = this;
        // The offset's x is multiplied by the facing x, mirroring it when the shooter is flipped.
        // With facing x -1 and StartingOffset (0.5, 1, 0), the ammo appears at position + (-0.5,
        // 1, 0).
        ammoObject.transform.position = this.gameObject.transform.position
                                        + Vector3.Scale(new Vector3(this.FacingVector.x, 1f, 1f),
                                            pociskBrain.StartingOffset);
        // The velocity is ammoSpeed on both x (signed by facing) and y, plus ZDirectionValue on z.
        // For example, speed 10 facing right gives (10, 10, z).
        pociskBrain.Shoot(
            new Vector3(
                pociskBrain.ammoSpeed * this.FacingVector.x,
                pociskBrain.ammoSpeed,
                pociskBrain.ZDirectionValue),
            1.0f);
    }

    protected override void OnDestroy()
    {
        this.ActorEventsHub.Clear();
    }
}
