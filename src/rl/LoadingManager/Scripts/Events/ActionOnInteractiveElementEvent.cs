/*
 * Runs every action on an interactive element event. Each action receives the event's other actor
 * and the element's GameObject.
 */
using UnityEngine;

public class ActionOnInteractiveElementEvent : ActionOnEvent<InteractiveElement, EventHubArgument<InteractiveElementEvents>, InteractiveElementEvents>
{
	protected override void OnEvent( InteractiveElement actor, EventHubArgument<InteractiveElementEvents> eargs )
	{
		for(int i = 0; i < Actions.Count; i++)
		{
			EventAction a = Actions[i];

			if(a == null)
			{
				Debug.LogErrorFormat( "Action is null in ActionOnInteractiveElementEvent: {0}.", this.gameObject.name );
				continue;
			}

			IActorBrain ab = eargs.OtherActor;
			GameObject gameObject = actor != null ? actor.gameObject : null;

			a.Invoke( new EventActionArgs { Actor = ab, Object = gameObject } );
		}
	}
}
