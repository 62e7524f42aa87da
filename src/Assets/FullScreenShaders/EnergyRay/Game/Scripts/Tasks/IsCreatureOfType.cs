/*
 * Succeeds when the actor's AffectedStats.CreatureType equals the configured type. If Actor holds
 * no value, it falls back to this agent's ActorBrain; the actor is resolved once in OnStart.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla
{
	[TaskCategory("DieForValhalla")]
	public class IsCreatureOfType : Conditional
	{
		public CreatureType CreatureType;
		public SharedActorBrain Actor;

		private ActorBrain _actor;
		public override void OnStart()
		{

			if (Actor == null || Actor.Value == null)
			{
				// The fallback replaces the shared variable itself, so the next line reads this
				// agent's brain.
				Actor = transform.GetComponent<ActorBrain>();
			}
			_actor = Actor.Value;
		}

		public override TaskStatus OnUpdate()
		{
			if (transform == null)
			{
				return TaskStatus.Failure;
			}
			if (_actor == null)
			{
				return TaskStatus.Failure;
			}
			if (_actor.AffectedStats.CreatureType == this.CreatureType)
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Failure;
		}
	}
}
