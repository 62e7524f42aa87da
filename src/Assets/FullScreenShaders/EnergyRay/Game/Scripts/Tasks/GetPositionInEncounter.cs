/*
 * Builds a random ground-level point near the current encounter and writes it to Position. It
 * fails when EncounterManager.I has no encounter.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
	[TaskCategory("DieForValhalla")]
	[TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
	public class GetPositionInEncounter : Conditional
	{
		public SharedVector3 Position;

		public Range ZRange = new Range();
		public Range XRange = new Range();

		public override TaskStatus OnUpdate()
		{
			Encounter encounter = EncounterManager.I.Encounter;

			if (encounter != null)
			{
				Vector3 vec3 = encounter.transform.position;

				// X is the encounter's x plus a random offset from XRange, while z is taken
				// directly from ZRange rather than being offset, and y is forced to 0.
				vec3.x += XRange.RandomValue;
				vec3.z = ZRange.RandomValue;
				vec3.y = 0;

				Position.Value = vec3;
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
