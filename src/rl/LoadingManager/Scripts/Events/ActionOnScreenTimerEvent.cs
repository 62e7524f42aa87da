/*
 * Runs every action on an on-screen timer event, passing only the timer's GameObject, or null if
 * the timer is missing.
 */
using UnityEngine;

public class ActionOnScreenTimerEvent : ActionOnEvent<OnScreenTimer, EventHubArgument<OnScreenTimerEvents>, OnScreenTimerEvents>
{
	protected override void OnEvent( OnScreenTimer actor, EventHubArgument<OnScreenTimerEvents> eargs )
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

			a.Invoke( new EventActionArgs { Object = gameObject } );
		}
	}

	protected override bool EventsEqual( OnScreenTimerEvents a, OnScreenTimerEvents b )
	{
		return a == b;
	}
}
