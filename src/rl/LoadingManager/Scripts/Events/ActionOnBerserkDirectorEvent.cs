/*
 * Runs every action on a matching berserk director event, passing only the director's GameObject
 * and explicitly no actor.
 */
using UnityEngine;

public class ActionOnBerserkDirectorEvent : ActionOnEvent<BerserkDirector, EventHubArgument<BerserkDirectorEvents>, BerserkDirectorEvents>
{
	protected override void OnEvent( BerserkDirector actor, EventHubArgument<BerserkDirectorEvents> eargs )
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

			a.Invoke( new EventActionArgs { Actor = null, Object = gameObject } );
		}
	}

	protected override bool EventsEqual( BerserkDirectorEvents a, BerserkDirectorEvents b )
	{
		return a == b;
	}
}
