/*
 * Moves the configured actor, or the event's actor when none is set, to Target's position or to
 * TargetPosition if Target is empty.
 */
using UnityEngine;

public class TeleportAction : EventAction
{
	public ActorBrain Actor;
	public Transform Target;
	public Vector3 TargetPosition;

	protected override void Act( EventActionArgs args = null )
	{
		ActorBrain actor = Actor;
		if(actor == null)
		{
			// With no configured actor and no arguments, there is nobody to move.
			if(args == null)
				return;

			actor = args.Actor as ActorBrain;
		}
		
		Vector3 target = Target != null ? Target.position : TargetPosition;
		actor.Transform.position = target;
	}
}
