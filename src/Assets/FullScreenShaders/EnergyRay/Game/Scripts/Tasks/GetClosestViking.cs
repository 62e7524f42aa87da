/*
 * Picks a Viking target for this agent in up to two passes. A primary search uses Conditions; only
 * when it finds nobody does a secondary search run with SecondaryConditions. In that fallback
 * case, a previous target that still qualifies can be kept over a nearer one, using a random roll
 * and a distance comparison with slack. A result that is hiding fails without touching the
 * outputs. A success writes the three shared outputs and marks the target through the ActorBrain
 * cached in OnStart.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
	// assigns the task an icon in the inspector
	// found under Assets/Behavior Designer Movement/Editor/Icons/
	[TaskCategory("DieForValhalla")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
    public class GetClosestViking : Conditional
    {
		/// <summary>
		/// Slack in world units used when comparing the current target against a new candidate: the
		/// current target is kept unless its (possibly scaled) distance is at least this much
		/// larger than the candidate's.
		/// </summary>
		private static float _threshold = 0.7f;

		[Tooltip("The distance that the object needs to be within")]
		public SharedFloat radius;

		[Tooltip("The object variable that will be set when a object is found what the object is")]
		public SharedGameObject returnedObject;
		[Tooltip("The object variable that will be set when a object is found what the object is")]
		public SharedActorBrain returnedActor;
		[Tooltip("The object variable that will be set when a object is found what the object is")]
		public SharedGameObjectList returnedObjectList;

		[EnumFlag]
		public ActorSearchConditions Conditions = ActorSearchConditions.None;
		[EnumFlag]
		public ActorSearchConditions SecondaryConditions = ActorSearchConditions.None;

		private ActorBrain _me;

		public override void OnAwake()
		{
		}

		public override void OnStart()
		{
			_me = transform.GetComponent<ActorBrain>();
		}

		public override TaskStatus OnUpdate()
		{
			if (transform == null)
			{
				return TaskStatus.Failure;
			}

			// Previous result from returnedActor. A non-Viking is dropped from the comparison but
			// left in the shared variable. A hiding Viking is dropped and also cleared from it.
			ActorBrain currentTarget = (returnedActor.Value != null) ? returnedActor.Value : null;
			if(currentTarget != null)
            {
				if(currentTarget.ActorType != ActorType.Viking)
                {
					currentTarget = null;
                }
				else if(currentTarget.IsHiding)
                {
					currentTarget = null;
					returnedActor.Value = null;
                }
            }

			ActorBrain closestEnemy = cameraScript.I.GetClosestViking(transform, radius.Value, null, Conditions, true);
			// The secondary search and the keep-current logic below run only when the primary
			// search returned nobody and secondary conditions are configured.
			if (closestEnemy == null && SecondaryConditions != ActorSearchConditions.None)
			{
				closestEnemy = cameraScript.I.GetClosestViking(transform, radius.Value, null, SecondaryConditions, true);
				if (currentTarget != null && closestEnemy != null && closestEnemy != currentTarget)
				{
					// Compare the old target
					var randomChance = UnityEngine.Random.value;
					// Checks whether the current target still satisfies the primary conditions,
					// evaluated at its present position.
					var isCurrentPrimary = ActorSearch.Resolve(Conditions, _me, currentTarget, currentTarget.transform.position);
					// turnToCloserEnemy acts as a threshold on a uniform roll in [0,1]. For
					// example, 0.3 means a primary-matching current target is kept outright about
					// 70% of the time.
					var passedTurnChance = randomChance > _me.turnToCloserEnemy;
					if(isCurrentPrimary && passedTurnChance)
                    {
						closestEnemy = currentTarget;
                    }
					var myPos = _me.transform.position;
					// A primary-matching current target counts as 30% nearer. Example: current
					// target 5 away scales to 3.5, candidate 3.2 away; 3.5 < 3.2 + 0.7, so the
					// current target is kept.
					float currentDistToCurrent = Vector3.Distance(myPos, currentTarget.transform.position) 
						* (isCurrentPrimary ? 0.7f : 1);
					float currentDistToClosest = Vector3.Distance(myPos, closestEnemy.transform.position);
					if(currentDistToCurrent < currentDistToClosest + _threshold)
                    {
						closestEnemy = currentTarget;
                    }
				}
			}

			if (closestEnemy != null)
			{
				// A hiding result fails here before any output is written, so the shared variables
				// keep their previous values.
				if (closestEnemy.IsHiding)
				{
					return TaskStatus.Failure;
				}
				if(returnedObject != null)
				{
					returnedObject.Value = closestEnemy.gameObject;
				}
				if(returnedActor != null)
				{
					returnedActor.Value = closestEnemy;
				}
				if(returnedObjectList != null)
				{
					returnedObjectList.Value.Clear();
					returnedObjectList.Value.Add(closestEnemy.gameObject);
				}
				// The second argument to MarkMyTarget is passed as false unless the VisibleOnly
				// flag is set in the primary Conditions.
				if ((Conditions & ActorSearchConditions.VisibleOnly) != ActorSearchConditions.None)
                {
					_me.MarkMyTarget(closestEnemy);
				}
				else
				{
					_me.MarkMyTarget(closestEnemy, false);
				}

				return TaskStatus.Success;
			}
			else
			{
				return TaskStatus.Failure;
			}
		}

		public override void OnDrawGizmos()
		{
		}
	}
}
