/*
 * Fires several sub-projectiles from one shot, one per SubProjectileDefiniton, and destroys itself
 * once they are gone. Shoot starts one coroutine per definition; each waits its Delay, takes the
 * prefab from the pool or instantiates it, works out position, speed, z direction and strength,
 * fires it and subscribes to its EventHub. _stillCreatingCount and _subProjectiles together decide
 * the parent's own destroy: only after every coroutine has finished spawning and every spawned
 * child has raised DestroyRequested. The parent does not move, since FixedUpdate is overridden as
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SubProjectileDefiniton
{
    public GameObject Prefab;

    public bool OverrideScales;
    public Vector3 DirectionalScale = new Vector3(2f, .5f, 0);
    public Vector3 MaxDirectionalScale = new Vector3(2f, .5f, 0);

    public bool OverrideOffset;
    public Vector3 StartingOffset;

    public bool OverrideAmmoSpeed;
    public float ammoSpeed;

    public bool OverrideZDirectionValue;
    public FloatOptionalRange ZDirectionValue;

    public bool OverrideStrength;
    public FloatOptionalRange Strength;

    /// <summary>
    /// Seconds to wait before spawning; 0 or less spawns at once.
    /// </summary>
    public FloatOptionalRange Delay;
}

public class pociskBrainMultiple : pociskBrain, ISerializationCallbackReceiver
{
    /// <summary>
    /// OnAfterDeserialize moves each entry into NewProjectilesPrefabs with default settings and
    /// then nulls this.
    /// </summary>
    [SerializeField, HideInInspector]
    protected GameObject[] ProjectilesPrefabs;

    public List<SubProjectileDefiniton> NewProjectilesPrefabs;

    private int _stillCreatingCount;
    private List<pociskBrain> _subProjectiles = new List<pociskBrain>(); 

    public override void Shoot(Vector3 v, float strength)
    {
        _destroyRequested = false;
        // Set before any coroutine starts, so a child destroyed while others still wait on their
        // Delay cannot end the parent early.
        _stillCreatingCount = NewProjectilesPrefabs.Count;
        for (int i = 0; i < NewProjectilesPrefabs.Count; i++)
        {
            StartCoroutine(ShootPrefab(NewProjectilesPrefabs[i], v, strength));
        }

        EventHub.Invoke(this, new ProjectileEventsArgs(ProjectileEvents.ShootStarted));
    }

    private void _onSubProjectileDestroy(pociskBrain sender, ProjectileEventsArgs args)
    {
        if (args.Event != ProjectileEvents.DestroyRequested)
        {
            return;
        }
        // Unsubscribes, so a pooled child that is reused later does not call back into this
        // parent.
        sender.EventHub.Remove(_onSubProjectileDestroy);
        _subProjectiles.Remove(sender);
        if (!_destroyRequested && _subProjectiles.Count == 0 && _stillCreatingCount == 0)
        {
            DelayedDestroy(DelayDestroy);
        }
    }

    public virtual void OnBeforeSerialize()
    {
    }

    public virtual void OnAfterDeserialize()
    {
        if (ProjectilesPrefabs != null && ProjectilesPrefabs.Length > 0)
        {
            for (int i = 0; i < ProjectilesPrefabs.Length; i++)
            {
                NewProjectilesPrefabs.Add(new SubProjectileDefiniton() { Prefab = ProjectilesPrefabs[i] });
            }
        }
        ProjectilesPrefabs = null;
    }

    private System.Collections.IEnumerator ShootPrefab(SubProjectileDefiniton definition, Vector3 v, float strength)
    {
        var delay = definition.Delay;
        if ((float)delay > 0)
        {
            yield return new WaitForSeconds((float)delay);
        }

        // The prefab's component decides pooling; the spawned instance's own values supply the
        // defaults below.
        var pociskPrefab = definition.Prefab.GetComponent<pociskBrain>();

        GameObject pociskGO = null;
        if (pociskPrefab.UsePooling)
        {
            pociskGO = GameObjectPool.I.GetObjectForType(pociskPrefab.ObjectPoolName, false);
            if (pociskGO == null)
            {
                Debug.LogErrorFormat("pociskBrainMultiple.ShootPrefab UsePooling=true but the object was not pooled in: {0}. Falling back to instantiate", pociskPrefab.ObjectPoolName);
                pociskGO = Instantiate(definition.Prefab) as GameObject;
            }
        }
        else
        {
            pociskGO = Instantiate(definition.Prefab) as GameObject;
        }


        pociskBrain pociskBrain = pociskGO.GetComponent<pociskBrain>();
        pociskBrain.sender = sender;
        pociskBrain.senderActor = senderActor;




        var ammoSpeed = definition.OverrideAmmoSpeed ? definition.ammoSpeed : pociskBrain.ammoSpeed;
        var offset = definition.OverrideOffset ? definition.StartingOffset : pociskBrain.StartingOffset;

        // Offset x is mirrored by FacingVector.x, so offsets point forward on both sides.
        pociskGO.transform.position = gameObject.transform.position + Vector3.Scale(new Vector3(senderActor.FacingVector.x, 1, 1), offset);
        var zDirection = 0f;
        if (definition.OverrideZDirectionValue)
        {
            zDirection = (float)definition.ZDirectionValue;
        }
        else
        {
            zDirection = (float)pociskBrain.ZDirectionValue;
        }

        // Strength is replaced only when senderActor.Player is null.
        if (senderActor.Player == null)
        {
            if (definition.OverrideStrength)
            {
                strength = (float)definition.Strength;
            }
            else
            {
                strength = (float)pociskBrain.AIStrength;
            }
            
        }

        // The v argument is not used; with ammoSpeed 9 and facing -1 this gives (-9, 9, z) before
        // Shoot applies the directional scale.
        var vel = new Vector3(ammoSpeed * senderActor.FacingVector.x,
            ammoSpeed,
            zDirection);

        if (definition.OverrideScales)
        {
            pociskBrain.Shoot(vel, strength, definition.DirectionalScale, definition.MaxDirectionalScale);
        }
        else
        {
            pociskBrain.Shoot(vel, strength);
        }
        
        // Registered after Shoot, and the counter drops last, so the parent's destroy check sees
        // this child first.
        _subProjectiles.Add(pociskBrain);
        pociskBrain.EventHub.Add(_onSubProjectileDestroy);
        _stillCreatingCount--;
    }

    /// <summary>
    /// Empty, so the spawner never moves itself.
    /// </summary>
    protected override void FixedUpdate()
    {

    }


}
