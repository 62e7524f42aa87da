/*
 * Runs every action on a stamina segment event, passing the segment's GameObject and explicitly no
 * actor. Null action entries are logged and skipped.
 */
using UnityEngine;

public class ActionOnStaminaSegmentEvent : ActionOnEvent<StaminaSegment, EventHubArgument<StaminaSegmentEvents>, StaminaSegmentEvents>
{
	protected override void OnEvent( StaminaSegment actor, EventHubArgument<StaminaSegmentEvents> eargs )
	{
		for(int i = 0; i < Actions.Count; i++)
		{
			EventAction a = Actions[i];

			if(a == null)
			{
				Debug.LogErrorFormat( "Action is null in ActionOnStaminaSegmentEvent: {0}.", this.gameObject.name );
				continue;
			}

			GameObject gameObject = actor != null ? actor.gameObject : null;

			a.Invoke( new EventActionArgs { Actor = null, Object = gameObject } );
		}
	}

	protected override bool EventsEqual( StaminaSegmentEvents a, StaminaSegmentEvents b )
	{
		return a == b;
	}
}
