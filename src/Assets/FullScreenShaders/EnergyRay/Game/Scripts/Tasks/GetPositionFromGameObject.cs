/*
 * Copies the world position of the Target GameObject into Position and fails when no target is
 * set.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
	[TaskCategory("DieForValhalla")]
	[TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
	public class GetPositionFromGameObject : Conditional
	{
		public SharedVector3 Position;
		public SharedGameObject Target;

		public override TaskStatus OnUpdate()
		{
			// Both the shared variable and its value are checked, so an unassigned field and an
			// empty variable both fail.
			if (Target == null || Target.Value == null)
				return TaskStatus.Failure;
			Position.Value = Target.Value.transform.position;
			return TaskStatus.Success;
		}
	}
}
