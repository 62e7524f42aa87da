/*
 * Runs every action for a matching actor event. Each action receives the actor, the actor's
 * GameObject and the event's other actor as target. Null entries are logged and skipped.
 */
using UnityEngine;

public class ActionOnActorEvent : ActionOnEvent<ActorBrain, ActorEventsArgs, ActorEvents>
{
	protected override void OnEvent( ActorBrain actor, ActorEventsArgs eargs )
	{
		for(int i = 0; i < Actions.Count; i++)
		{
			EventAction a = Actions[i];

			if(a == null)
			{
				Debug.LogErrorFormat( "Action is null in ActionOnActorEvent: {0}.", this.gameObject.name );
				continue;
			}

			GameObject gameObject = actor != null ? actor.gameObject : null;

			a.Invoke( new EventActionArgs { Actor = actor, Object = gameObject , Target = eargs.OtherActor } );
		}
	}

	protected override bool EventsEqual( ActorEvents a, ActorEvents b )
	{
		return a == b;
	}
}
