/*
 * Runs a Unity ParticleSystem and pairs each live particle with a spawned ParticleProjectile
 * object that follows it. Each Update reads the particles and their Custom1 data. A particle whose
 * stored id is zero gets a new id written back and a projectile spawned through ShootPrefab. A
 * nonzero id looks up its projectile in _idToProjectile and passes it the current particle.
 * Spawned projectiles report destruction through their event hub, and the next Update removes them
 * from _subProjectiles; Shoot starts the system and ReturnToPool stops and empties it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Arrow hands Shoot and FixedUpdate to the base class, FollowShooter re-anchors to senderActor on
/// every FixedUpdate, and None leaves the position alone in FixedUpdate.
/// </summary>
public enum PositionBehaviour
{
    None, FollowShooter, Arrow
}

/// <summary>
/// Shoot reads this only when PositionBehaviour is not Arrow.
/// </summary>
public enum RotationBehaviour
{
    None, InheritRotation, UseDirectionVector
}

public class pociskBrainParticleShooter : pociskBrain {

    public ParticleSystem ParticleSystem;

    public ParticleProjectile ProjectilesPrefab;

    /// <summary>
    /// OnSubProjectileDestroy fills this list, and removal from _subProjectiles waits until the
    /// start of the next Update.
    /// </summary>
    List<ParticleProjectile> _subProjectilesToRemove = new List<ParticleProjectile>();
    List<ParticleProjectile> _subProjectiles = new List<ParticleProjectile>();

    public PositionBehaviour PositionBehaviour;
    public RotationBehaviour RotationBehaviour;

    /// <summary>
    /// Last id given to a particle; ids start at 1 because a Custom1 x of 0 marks a particle not
    /// yet paired. Shoot, ReturnToPool and any Update that finds no particles reset it to 0.
    /// </summary>
    int uniqueID;

    /// <summary>
    /// Indexed by particle id and doubled by ShootPrefab when an id outgrows it; when ids restart
    /// from 1, slots are overwritten rather than cleared.
    /// </summary>
    ParticleProjectile[] _idToProjectile = new ParticleProjectile[32];

    // no allocations for performance
    List<Vector4> customData = new List<Vector4>();

    /// <summary>
    /// Buffer for GetParticles; Update enlarges it when the live count exceeds its length.
    /// </summary>
    ParticleSystem.Particle[] particles = new ParticleSystem.Particle[32];

    public override void Shoot(Vector3 v, float strength) {
        _destroyRequested = false;

        // Resetting here makes the first particle of this shot get id 1.
        _subProjectiles.Clear();
        uniqueID = 0;

        if (PositionBehaviour == PositionBehaviour.Arrow) {
            base.Shoot(v, strength);
        } else {
            switch (RotationBehaviour) {
                case RotationBehaviour.None:
                    break;
                case RotationBehaviour.InheritRotation:
                    Transform.rotation = sender.transform.rotation;
                    break;
                case RotationBehaviour.UseDirectionVector:
                    // Mathf.Sign returns 1 for 0, so a zero x faces right; the 180 degree turn
                    // about y mirrors the shooter to face left.
                    this._facing = Mathf.Sign(v.x);
                    if (this._facing > 0f) {
                        Transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                    } else {
                        Transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                    }
                    break;
                default:
                    break;
            }

            // On this path base.Shoot is not called, so the Shooted event and the lifetime
            // countdown are set here.
            EventHub.Invoke(this, new ProjectileEventsArgs(ProjectileEvents.Shooted));
            _lifeTimeCoundDown = Lifetime;
        }

        // Passing true also plays the child particle systems.
        ParticleSystem.Play(true);
    }

    protected override void Update() {
        base.Update();

        // List.Remove drops the first matching entry and ignores a projectile that is not in the
        // list.
        for (int i = 0; i < _subProjectilesToRemove.Count; i++) {
            _subProjectiles.Remove(_subProjectilesToRemove[i]);
        }
        _subProjectilesToRemove.Clear();

        int count = ParticleSystem.particleCount;
        // Growth doubles until the buffer exceeds the count: length 32 with 70 particles gives 64,
        // then 128, and a count of exactly 64 also gives 128. Old contents are not copied because
        // GetParticles refills the buffer.
        if (count > particles.Length) {
            int size = particles.Length * 2;
            while (count >= size) { size *= 2; }
            particles = new ParticleSystem.Particle[size];
        }

        // Returns how many particles were written, at most the buffer length.
        int amount = ParticleSystem.GetParticles(particles);
        if (amount > 0) {
            // Custom1 x holds each particle's pairing id; if the two counts differ, the error is
            // logged and the loop still runs over the custom-data count.
            int amountCD = ParticleSystem.GetCustomParticleData(customData, ParticleSystemCustomData.Custom1);
            if (amount != amountCD) {
                Debug.LogError("Something went terribly wrong with this Particle System");
            }

            for (int i = 0; i < amountCD; i++) {
                // Rounding recovers the integer id from its float storage.
                int id = Mathf.RoundToInt(customData[i].x);
                if (id == 0) {
                    // create new projectile
                    var cdv = new Vector4(++uniqueID, 0.0f, 0.0f, 0.0f);
                    customData[i] = cdv;
                    ShootPrefab(ProjectilesPrefab, particles[i], uniqueID);
                } else {
                    // update existing projectile
                    var projectile = _idToProjectile[id];
                    if (projectile != null && projectile.UpdateParticle(particles[i])) {
                    }
                }
            }

            // Both writes are needed: without SetCustomParticleData the new ids would read as 0
            // next frame and spawn another projectile each Update.
            ParticleSystem.SetParticles(particles, amount);
            ParticleSystem.SetCustomParticleData(customData, ParticleSystemCustomData.Custom1); 
        } else {
            // No live particles, so ids restart from 1.
            uniqueID = 0;
        }
    }

    protected override void HitboxColiision(Collider coll) {
        base.HitboxColiision(coll);
    }

    protected override void BlocksCollision(Collider coll) {
        base.BlocksCollision(coll);
    }

    /// <summary>
    /// Takes an instance from the pool by ObjectPoolName or instantiates the prefab. It copies the
    /// sender fields and places the instance at the particle. It shoots with the particle velocity
    /// as direction and its remaining lifetime as strength, then subscribes to its events and
    /// registers it under id.
    /// </summary>
    void ShootPrefab(ParticleProjectile definition, ParticleSystem.Particle p, int id) {
        var pp = definition;

        GameObject go = null;
        if (pp.UsePooling) {
            go = GameObjectPool.I.GetObjectForType(pp.ObjectPoolName, false);
        } else {
            go = GameObject.Instantiate(definition.gameObject);
        }

        var projectile = go.GetComponent<ParticleProjectile>();
        projectile.sender = this.sender;
        projectile.senderActor = this.senderActor;
        go.transform.position = p.position;
        projectile.Shoot(p.velocity, p.remainingLifetime);
        projectile.SetParticle(p);
        projectile.EventHub.AddOneTime(OnSubProjectileDestroy);
        _subProjectiles.Add(projectile);

        // Same doubling as the particle buffer, but existing entries are copied: length 32 with id
        // 32 becomes 64.
        if (id >= _idToProjectile.Length) {
            int size = _idToProjectile.Length * 2;
            while (id >= size) { size *= 2; }
            var temp = new ParticleProjectile[size];
            _idToProjectile.CopyTo(temp, 0);
            _idToProjectile = temp;
        }
        _idToProjectile[id] = projectile;
    }

    /// <summary>
    /// Only Destroyed queues a removal; the `as` cast yields null if the sender is not a
    /// ParticleProjectile.
    /// </summary>
    void OnSubProjectileDestroy(pociskBrain sender, ProjectileEventsArgs args) {
        if (args.Event != ProjectileEvents.Destroyed) {
            return;
        }
        _subProjectilesToRemove.Add(sender as ParticleProjectile);
    }

    public override void ReturnToPool() {
        ParticleSystem.Stop(true);
        ParticleSystem.Clear();
        _subProjectiles.Clear();
        uniqueID = 0;

        base.ReturnToPool();
    }

    protected override void FixedUpdate() {
        if (PositionBehaviour == PositionBehaviour.Arrow) {
            base.FixedUpdate();
        } else if (PositionBehaviour == PositionBehaviour.FollowShooter) {
            // Scale multiplies only StartingOffset.x by the facing x, mirroring the offset: offset
            // (1,2,0) with facing x of -1 gives (-1,2,0).
            Transform.position = senderActor.Transform.position + Vector3.Scale(new Vector3(senderActor.FacingVector.x, 1f, 1f), StartingOffset);
        }
    }
}
