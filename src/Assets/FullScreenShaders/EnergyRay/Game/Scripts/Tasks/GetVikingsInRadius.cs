/*
 * Fills the shared list with the Vikings that cameraScript.I reports within radius of this agent.
 * It succeeds when that call reports at least one. The list is emptied first on each tick, so
 * after a failure it is left empty (or holding only what the search call put there), never stale.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
	// assigns the task an icon in the inspector
	// found under Assets/Behavior Designer Movement/Editor/Icons/
	[TaskCategory("DieForValhalla")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
    public class GetVikingsInRadius : Conditional
    {
		[Tooltip("The distance that the object needs to be within")]
		public SharedFloat radius;

		[Tooltip("The object variable that will be set when a object is found what the object is")]
		public SharedActorBrainList returnedObjectList;

		[EnumFlag]
		public ActorSearchConditions Conditions = ActorSearchConditions.None;

		public override void OnAwake()
		{
		}

		public override void OnStart()
		{

		}

		public override TaskStatus OnUpdate()
		{
			if (transform == null)
			{
				return TaskStatus.Failure;
			}
			// Cleared before the search so results from earlier ticks do not remain in the shared
			// list.
			returnedObjectList.Value.Clear();
			// The returned count, not the list length, decides success.
			int nVikings = cameraScript.I.GetClosestVikings(transform, radius.Value, returnedObjectList.Value);

			if (nVikings > 0)
			{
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
