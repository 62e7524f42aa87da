/*
 * Writes the number of enemies reported by cameraScript.I into the shared Count on every tick and
 * always succeeds, unless the transform is gone.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
	[TaskCategory("DieForValhalla")]
	[TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}WithinDistanceIcon.png")]
	public class GetEnemyCount : Conditional
	{
		[Tooltip("The object variable that will be set when a object is found what the object is")]
		public SharedInt Count;
		/// <summary>
		/// Reused between ticks so that collecting enemies does not allocate a new list each time.
		/// </summary>
		private List<ActorBrain> _actors = new List<ActorBrain>();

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
			// Cleared before the fill so entries from the previous tick are not counted again.
			_actors.Clear();
			cameraScript.I.GetAllEnemiesNoAlloc(false, _actors);

			Count.Value = _actors.Count;

			return TaskStatus.Success;

		}
	}
}
