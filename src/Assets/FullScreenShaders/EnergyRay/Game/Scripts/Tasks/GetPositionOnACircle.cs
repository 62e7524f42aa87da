/*
 * Writes a random point at distance Radius from the world origin on the ground plane to Position,
 * and always succeeds.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
	[TaskCategory("DieForValhalla")]
	[TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
	public class GetPositionOnACircle : Conditional
	{
		public SharedVector3 Position;
		public SharedFloat Radius;

		public static Vector2 RandomPointOnUnitCircle(float radius)
		{
			// The angle is uniform over a full turn. Sin feeds x and cos feeds y, so an angle of 0
			// gives (0, radius).
			float angle = UnityEngine.Random.Range(0.0f, Mathf.PI * 2.0f);
			float x = Mathf.Sin(angle) * radius;
			float y = Mathf.Cos(angle) * radius;
			return new Vector2(x, y);
		}

		public override TaskStatus OnUpdate()
		{
			Vector2 random = RandomPointOnUnitCircle(Radius.Value);

			// The 2D y becomes world z, with height 0. The point is not offset by the agent's
			// position.
			Position.Value = new Vector3(random.x, 0, random.y);
			return TaskStatus.Success;
		}
	}
}
