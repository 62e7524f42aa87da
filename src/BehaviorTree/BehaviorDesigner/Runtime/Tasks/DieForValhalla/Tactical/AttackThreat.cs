/*
 * Behaviour-tree action that keeps an actor closing on and attacking its current threat. It fails
 * only once the actor is dead; otherwise it stays running, and it idles while there is no living
 * threat.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.DieForValhalla.Tactical
{
	[TaskCategory("DieForValhalla/Tactical")]
	[TaskDescription("DieForValhalla walks to the actor's threat, faces it and attacks it when in reach")]
	public class AttackThreat : Action
	{
		private ActorBrain _actor;
		private dfvTacticalAgent _agent;

		public override void OnAwake()
		{
			_actor = gameObject.GetComponent<ActorBrain>();
		}

		public override TaskStatus OnUpdate()
		{
			if (!_actor.IsAlive())
				return TaskStatus.Failure;
			if (_agent == null)
				_agent = new dfvTacticalAgent(transform);
			var threat = _actor.Threat;
			if (threat == null || !threat.IsAlive())
				return TaskStatus.Running;
			_agent.TargetTransform = threat.Transform;
			if (!_agent.CanSeeTarget())
			{
				// When the target can't be seen, the agent heads for a point on its own side of
				// the threat at 80% of attack distance, ignoring height, e.g. 4 units for an
				// attack distance of 5.
				var position = threat.Transform.position;
				var away = transform.position - position;
				away.y = 0;
				_agent.SetDestination(position + away.normalized * _actor.AttackDistance() * 0.8f);
				return TaskStatus.Running;
			}
			_agent.Stop();
			if (_agent.RotateTowardsPosition(threat.Transform.position))
				_agent.TryAttack();
			return TaskStatus.Running;
		}
	}
}
