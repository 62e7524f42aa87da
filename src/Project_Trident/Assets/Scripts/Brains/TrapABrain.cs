/*
 * Destructible trap that fires its attack when a collider on layer 23 enters while it is alive and
 * patrolling or in transit, unless that collider's hitbox belongs to an actor of its origin
 * player. Unpossessed, it runs its own per-frame loop with throttled updates and height
 * correction, plus combo movement, lost control, movement freeze and button ghosting; possessed,
 * it runs the base update. It registers with the camera as a trap, unregisters on death, keeps
 * free rotation and starts skeleton cleanup 1.5 s after enabling.
 */
using UnityEngine;

public class TrapABrain : DestructibleBrain {
    public TrapABrain()
    {
    }
    public override void Push(ComboMovement movement, ActorBrain origin)
    {
        // Pushes are ignored while a player controls the trap.
        if (Player != null)
            return;
        base.Push(movement, origin);
    }

    protected override void Awake()
    {
        base.Awake();
        // Turns off the per-frame reset to identity rotation.
        this._fixRotation = false;
    }

    protected override void OnStartAndEnable()
    {
        base.OnStartAndEnable();
        StartCoroutine (DelayedRemoveSkeletonRef(1.5f));
    }

    protected override void BetterUpdate(bool isAlive, float deltaTime)
    {
        if (Player != null)
        {
            base.BetterUpdate(isAlive, deltaTime);
            return;
        }

        EffectManager.Update(deltaTime);

        if (isAlive) {
            if (IsGrounded ())
                AffectedStats.GroundedMode = GroundedMode.Grounded;
			else
				AffectedStats.GroundedMode = GroundedMode.InTheAir;



			// Periodic updates are held until the countdown reaches zero and ResetParent runs
			// once; Update10 then fires every 10 frames after the first 11.
			if (_resetParentFramesCounter < 0) {
				_update10Counter++;
				if (_update10Counter > 10) {
					_update10Counter -= 10;
					Update10 ();
				}

				_update500msCounter += deltaTime;
				if (_update500msCounter > 0.5f) {
					_update500msCounter -= 0.5f;
					Update500ms ();
				}
			} else if (_resetParentFramesCounter == 0) {
				ResetParent ();
				_resetParentFramesCounter--;
			} else if (_resetParentFramesCounter > 0) {
				_resetParentFramesCounter--;
			}

			var position = Transform.position;
			if (_stateChangeFreezeTimer < StateChangeFreezeDuration) {
				_stateChangeFreezeTimer += deltaTime;
			}

			if (_fixRotation) {
				if (Transform.rotation != Quaternion.identity)
					Transform.rotation = Quaternion.identity; // Fix rotation
			}
			
			// Heights outside -0.01 to 0.4 snap to 0.01.
			if (position.y < -0.01f) {                        // We're going through the floor
				position.y = 0.01f;                           // Set to floor level
				Transform.position = position;
			} else if (position.y > 0.4f) {                   // We're going in the air
				position.y = 0.01f;                           // Set to floor level
				Transform.position = position;
			}

			if (_currentState != null) {
				_currentState (deltaTime);    // Execute current state
			}

            // These movement and input timers only advance while alive.
            UpdateComboMovement(deltaTime);
            UpdateLostControlCounter(deltaTime);
            UpdateMovementFreezeCountdown(deltaTime);
            UpdateButtonGhosting(deltaTime);
        }

        UpdateAnimatonFreezeCountdown(deltaTime);
    }
    
    public override void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.layer == 23 && LifeBrain.hp > 0)
        {
            if (ActorState == ActorState.Patrolling || ActorState == ActorState.Ult_InTransit)
            {
                // Without an origin player any qualifying collider triggers the trap.
                if (OriginPlayer != null)
                {
                    HitBox original = cameraScript.I.GetHitboxFromCollider(coll);
                    
                    if (OriginPlayer == original.Actor.Player)
                        return;
                }
                // Attacks with its own transform as the target.
                base.Attack(this.transform);
            }
        }
    }
      
    public override bool IsGrounded()
    {
        return true; //since TrapA is'nt a GroundedCrate
    }
    protected override void RegisterInCamera()
    {
        cameraScript.I.RegisterTrap(this);
    }
    protected override void UnregisterFromCamera()
    {

        cameraScript.I.UnRegisterTrap(this);
    }
    protected override void OnActorDeath(DeathHandler handler)
    {
        base.OnActorDeath(handler);
        if (cameraScript.I != null)
            cameraScript.I.UnRegisterTrap(this);
    }
}
