/*
 * Checks whether this agent is positioned to attack target. All of these must hold: it is facing
 * the target, its distance is no greater than its attack distance and no less than its minimal
 * distance (both widened by the target's radius), and its z offset from the target stays within
 * its attack radius plus a 0.15 margin. Any miss fails. OnStart resolves the agent's brain,
 * writing it back to the shared Actor when that was empty.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
    // assigns the task an icon in the inspector
    // found under Assets/Behavior Designer Movement/Editor/Icons/
    [TaskCategory("DieForValhalla")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
    public class IsInFlankingPosition : Conditional
    {
        public SharedActorBrain Actor;
        public SharedActorBrain target;

        ActorBrain _actor;

		public override void OnStart()
		{
            // Writes the fallback brain into the shared Actor, so other tasks reading Actor see it
            // too.
            if (Actor.Value == null)
            {
                Actor.Value = _actor = this.gameObject.GetComponent(typeof(ActorBrain)) as ActorBrain;
            }
            else
            {
                _actor = Actor.Value;
            }
		}

		public override TaskStatus OnUpdate()
        {
            ActorBrain targetActor = target.Value;
            var targetRadius = targetActor.Radius;
            // The target's radius is added so the distances are measured to the target's edge, not
            // its centre.
            float attackDistance = this._actor.AttackDistance() + targetRadius;
            float startAttackDistance = this._actor.GetStartAttackDistance() + targetRadius;
            float minimalDistance = this._actor.MinimalDistance() + targetRadius;


            Vector3 targetPosition = targetActor.Transform.position;
            Vector3 myPosition = this._actor.Transform.position;
            float currentDist = Vector3.Distance(targetPosition, myPosition);

            var distFarFromAttackRadius = currentDist > attackDistance;
            // Example for the last test: a z gap of 1.2 with AttackRadius 1.0 gives 0.2 > 0.15, so
            // the agent is out of position.
            var outOfPositionFlag = !_actor.IsFacing(target.Value) || // Is not facing
                    distFarFromAttackRadius || // Is not within distance threshold
                    currentDist < minimalDistance || // Too close
                    Mathf.Abs(targetPosition.z - myPosition.z) - _actor.AttackRadius > 0.15f; // Not staying within radius

            if (outOfPositionFlag)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
