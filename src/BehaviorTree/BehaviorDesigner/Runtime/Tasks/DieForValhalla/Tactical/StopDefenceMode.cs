/*
 * Behavior tree action that tells the agent's ActorBrain to stop defence mode and reports success
 * on every tick. OnAwake resolves and caches the brain so OnUpdate can use it.
 */
using System;
using BehaviorDesigner.Runtime.Tactical;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla.Tactical
{
	[TaskCategory("DieForValhalla/Tactical")]
	[TaskIcon("Assets/Behavior Designer Tactical/Editor/Icons/{SkinColor}AttackIcon.png")]
	[TaskDescription("DieForValhalla executes action button")]
	public class StopDefenceMode : Action
	{
		public SharedActorBrain Actor;
		private ActorBrain _actor;

		public override void OnAwake()
		{
			// When the shared variable is empty, the GameObject's own ActorBrain fills both it and
			// the cache.
			if (Actor.Value == null)
				Actor.Value = _actor = gameObject.GetComponent<ActorBrain>();
			else _actor = Actor.Value;
		}

		public override TaskStatus OnUpdate()
		{
			_actor.StopDefenceMode();
			return TaskStatus.Success;
		}
	}
}
