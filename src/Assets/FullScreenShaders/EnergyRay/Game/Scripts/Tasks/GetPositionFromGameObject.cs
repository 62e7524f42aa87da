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
			if (Target == null || Target.Value == null)
				return TaskStatus.Failure;
			var vec3 = (Vector3)Target.Value.transform.position;
			Position.Value = vec3;
			return TaskStatus.Success;
		}
	}
}
