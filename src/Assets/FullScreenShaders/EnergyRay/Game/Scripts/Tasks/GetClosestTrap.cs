/*
 * Finds the nearest trap within radius of this agent through cameraScript.I. On a hit, it
 * publishes the trap as a GameObject, as an ActorBrain and as a one-item list, and marks it as the
 * agent's target. OnStart caches the agent's own ActorBrain, so OnUpdate depends on OnStart having
 * run first. When no trap is found, the task returns Failure and the three outputs keep whatever
 * they held before.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
	// assigns the task an icon in the inspector
	// found under Assets/Behavior Designer Movement/Editor/Icons/
	[TaskCategory("DieForValhalla")]
	[TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
	public class GetClosestTrap : Conditional
	{
		[Tooltip("The distance that the object needs to be within")]
		public SharedFloat radius;

		[Tooltip("The object variable that will be set when a object is found what the object is")]
		public SharedGameObject returnedObject;
		[Tooltip("The object variable that will be set when a object is found what the object is")]
		public SharedActorBrain returnedActor;
		[Tooltip("The object variable that will be set when a object is found what the object is")]
		public SharedGameObjectList returnedObjectList;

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

			PossessableActorBrain closestTrap = cameraScript.I.GetClosestTrap(transform, radius.Value);

			if (closestTrap != null)
			{
				returnedObject.Value = closestTrap.gameObject;
				returnedActor.Value = closestTrap;
				// The list is cleared before the add, so after a hit it holds exactly the one trap
				// and no earlier results.
				returnedObjectList.Value.Clear();
				returnedObjectList.Value.Add(closestTrap.gameObject);

				// The trap is marked on the cached _me, not on the output variables, so _me must
				// have been found in OnStart.
				_me.MarkMyTarget(closestTrap);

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
