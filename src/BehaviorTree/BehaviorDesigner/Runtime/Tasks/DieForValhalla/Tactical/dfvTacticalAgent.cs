/*
 * Wraps one Unity transform as a tactical agent that drives Apex unit movement, rotation and
 * attacks for its ActorBrain. The constructor subscribes to navigation messages and life events.
 * Handle keeps only this actor's messages and sets the arrival and stuck flags. SetDestination
 * reads those flags to decide whether and how to reissue a move order, and HasArrived combines the
 * arrival flag with the unit facade's own state. Attacks go through the IAttackAgent found on the
 * same object, aimed at the TargetTransform that callers set.
 */
using System.Collections.Generic;
using UnityEngine;
using Apex.Services;
using Apex.Units;
using Apex.Analytics;
using Apex;

using Apex.Messages;
using Apex.Steering;
using Apex.AI;
using BehaviorDesigner.Runtime.Tactical;



namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla.Tactical
{
    public class dfvTacticalAgent : IHandleMessage<UnitNavigationEventMessage>
    {
		private bool _stuckOrOtherShit = false;
		
		private IUnitFacade unitFacade;
		private Vector3 lastDestination;
		
		private Transform transform;
		private IAttackAgent attackAgent;
		private Transform targetTransform;
		private IDamageable targetDamagable;
		private bool attackPosition;
		private bool _arrived = true;
		private float lastPathTime = 0f;

        public dfvTacticalAgent(Transform agent)
        {
            transform = agent;
			attackAgent = agent.GetComponent(typeof(IAttackAgent)) as IAttackAgent;
			// Subscription happens before actor is assigned, so Handle returns early for any
			// message that arrives while actor is still null.
			GameServices.messageBus.Subscribe<UnitNavigationEventMessage>(this);
			unitFacade = agent.GetUnitFacade(true);
			actor = agent.GetComponent<ActorBrain>();
			actor.LifeBrain.Damaged.Add(_damaged);
			// The Died handler runs once and detaches the Damaged handler added on the line above.
			actor.LifeBrain.Died.AddOneTime(OnDeath_Actor);

		}
		
		public virtual void Handle(UnitNavigationEventMessage message) {
			GameObject obj = message.entity;
			if(obj == null) {
				return;
			}
			if(actor == null) {
				return;
			}
			// The bus delivers navigation events for every unit, so only those for this actor's
			// GameObject are kept.
			if(!obj.Equals(actor.gameObject)) {
				return;
			}
			switch(message.eventCode) {
					case UnitNavigationEventMessage.Event.Arrived:
						// An arrival whose destination lies more than 20 from the last requested
						// one counts as stuck. For example, with lastDestination (30,0,0) and a
						// reported destination of (5,0,0), the distance is 25, so the stuck flag
						// is set.
						if(Vector3.Distance(lastDestination, message.destination) > 20f) {
							_arrived = true;
							_stuckOrOtherShit = true;
						} else {
							_arrived = true;
							_stuckOrOtherShit = false;
						}
						break;
					// Each failure or early stop marks the agent as arrived and stuck, which lets
					// the next SetDestination call after 0.7 s send a jittered order.
					case UnitNavigationEventMessage.Event.DestinationUnreachable:
					case UnitNavigationEventMessage.Event.PathLost:
					case UnitNavigationEventMessage.Event.CloseEnoughToDestination:
					case UnitNavigationEventMessage.Event.Failed:
					case UnitNavigationEventMessage.Event.Interrupted:
						_arrived = true;
						_stuckOrOtherShit = true;
						break;
			}
		}
		
		public ActorBrain actor { get; protected set; }

        public Transform Transform
        {
            get { return transform; }
        }

        public IAttackAgent AttackAgent
        {
            get { return attackAgent; }
        }

        public Transform TargetTransform
        {
            get { return targetTransform; }
            set { this.targetTransform = value; }
        }

        public IDamageable TargetDamagable
        {
            get { return targetDamagable; }
            set { this.targetDamagable = value; }
        }

        public bool AttackPosition
        {
            get { return this.attackPosition; }
            set { this.attackPosition = value; }
        }

        public Vector3 Facing
        {
            get { 
				return this.actor.SpineSkeletonAnimation.transform.right; 
			}
        }
		

		public void _damaged(DamageHandler handler) {
			
		}

		private void OnDeath_Actor(DeathHandler handler) {
			actor.LifeBrain.Damaged.Remove(_damaged);
		}

        public bool SetDestination(Vector3 destination)
        {
			// A new order is sent only when the target moved more than 0.2 and at least 0.1 s has
			// passed since the last order. For example, with the last order at time 4.95, a call
			// at 5.0 falls through even if the target moved far.
			if(Vector3.Distance(lastDestination, destination) > 0.2f && lastPathTime + 0.1f <= Time.time) {
				unitFacade.MoveTo(destination, false);
				lastDestination = destination;
				lastPathTime = Time.time;
				_arrived = false;
				return true;
			}
			// Otherwise the order is repeated at most every 0.7 s. Stuck or arrived agents get x
			// shifted by up to ±0.5 so a fresh path is requested, and the stuck flag is cleared.
			if(Time.time > lastPathTime + 0.7f) {
				
				if(_stuckOrOtherShit) {
					_stuckOrOtherShit = false;
					destination.x += Random.Range(-0.5f, 0.5f);
					unitFacade.MoveTo(destination, false);
					lastDestination = destination;
					lastPathTime = Time.time;
					_arrived = false;
				} else if(_arrived) {
					destination.x += Random.Range(-0.5f, 0.5f);
					unitFacade.MoveTo(destination, false);
					lastDestination = destination;
					lastPathTime = Time.time;
					_arrived = false;
				} else {
					unitFacade.MoveTo(destination, false);
					lastDestination = destination;
					lastPathTime = Time.time;
					_arrived = false;
				}
				return true;
			}
			// False means no move order was sent on this call.
			return false;
        }


        public bool HasArrived()
        {
            // Every new order resets the message-driven flag to false, so it must be set again and
            // be paired with either the facade's arrival or a near-zero speed.
            return this._arrived && (unitFacade.hasArrivedAtDestination || Mathf.Approximately(unitFacade.actualVelocity.magnitude, 0.0f));
        }

        public bool RotateTowards(Quaternion targetRotation, Vector3 targetPosition)
        {
			// With an ActorBrain present, turning goes through actor.LookAt and any lock flag
			// blocks it; the quaternion path below runs only when actor is null.
			if(actor != null) {
				if(actor.AnimationFrozen) {
					return false;
				}
				if(actor.DirectionLocked) {
					return false;
				}
				if(actor.IsAttackFacingLocked) {
					return false;
				}
				if(actor.IsFacingLocked) {
					return false;
				}
				actor.LookAt(targetPosition, 0.42f);
				if(actor.IsFacing(targetPosition)) {
					return true;
				}
				return false;
			}
			
			// Rotates by at most maximumAngularSpeed per call and succeeds once within the attack
			// agent's angle.
			Transform.rotation = Quaternion.RotateTowards(Transform.rotation, targetRotation, unitFacade.maximumAngularSpeed);
            float angle = Quaternion.Angle(Transform.rotation, targetRotation);

            if(angle < AttackAgent.AttackAngle())
            {
                return true;
            }
			
            return false;
        }

        public float Radius()
        {
            return unitFacade.radius;
        }

        public void UpdateRotation(bool update)
        {
        }

        public void Stop()
        {
			if(!unitFacade.hasArrivedAtDestination) {
				unitFacade.Stop();
				// Zeroing lastDestination makes the next SetDestination to the old point exceed
				// the 0.2 threshold, so that order is sent again.
				lastDestination = Vector3.zero;
			}
        }

        public void End()
        {
            this.Stop();
        }

        public bool RotateTowardsPosition(Vector3 position)
        {
            Quaternion targetRotation = Quaternion.LookRotation(position - transform.position);

            return RotateTowards(targetRotation, position);
        }

        public bool CanSeeTarget()
        {
			// Only distance is checked: the result is true when strictly closer than
			// AttackDistance.
			float distanceToTargetAttackPos = (this.transform.position - this.targetTransform.position).magnitude;
				
			if(distanceToTargetAttackPos >= attackAgent.AttackDistance()) {
				return false;
			}
			return true;
        }

        public bool TryAttack() {
			if(attackAgent.CanAttack()) {
				// The actor is turned toward the target through directional input, and a threat on
				// CurrentTarget is added only when none exists, before the attack is issued.
				Vector3 direction = Vector3.Normalize(this.targetTransform.position - this.actor.Transform.position);
				actor.SetDirectionalInput(direction);
				if(actor.Threat == null) {
					actor.AddThreat(actor.CurrentTarget, 1, true);
				}
				attackAgent.Attack(targetTransform);
				return true;
			}
			return false;
        }

        /// <summary>
        /// Walks up the parent chain recursively; the result is true when parent is target itself
        /// or one of its ancestors, and false after passing the root.
        /// </summary>
        private static bool ContainsTransform(Transform target, Transform parent)
        {
            if (null == target)
            {
                return false;
            }

            if (target.Equals(parent))
            {
                return true;
            }

            return ContainsTransform(target.parent, parent);
        }
    }
}
