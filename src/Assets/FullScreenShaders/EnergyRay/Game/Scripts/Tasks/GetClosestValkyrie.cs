/*
 * Finds the nearest Valkyrie actor within radius of this agent through cameraScript.I. On a hit,
 * it writes that actor to three shared outputs (GameObject, ActorBrain and a one-item list) and
 * marks it as the agent's target. OnStart caches the agent's ActorBrain for that marking step, so
 * it must run before OnUpdate. A miss returns Failure and leaves every output untouched.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
	// assigns the task an icon in the inspector
	// found under Assets/Behavior Designer Movement/Editor/Icons/
	[TaskCategory("DieForValhalla")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
    public class GetClosestValkyrie : Conditional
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

			// The search is centred on this task's transform and limited by the shared radius,
			// which is read fresh on each tick.
			ActorBrain closestEnemy = cameraScript.I.GetClosestValkyrieActor(transform, radius.Value);

			if (closestEnemy != null)
			{
				returnedObject.Value = closestEnemy.gameObject;
				returnedActor.Value = closestEnemy;
				// Clearing first keeps the list at exactly one entry after a hit.
				returnedObjectList.Value.Clear();
				returnedObjectList.Value.Add(closestEnemy.gameObject);

                _me.MarkMyTarget(closestEnemy);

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
