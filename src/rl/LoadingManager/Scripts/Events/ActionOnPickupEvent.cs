/*
 * Runs every action on a pickup event. Each action receives the event's other actor and that
 * actor's GameObject instead of the pickup's own object.
 */
using UnityEngine;

public class ActionOnPickupEvent : ActionOnEvent<PickupBehaviour, IEventHubArgument<PickupEvents>, PickupEvents>
{
	protected override void OnEvent( PickupBehaviour actor, IEventHubArgument<PickupEvents> eargs )
	{
		for(int i = 0; i < Actions.Count; i++)
		{
			EventAction a = Actions[i];

			if(a == null)
			{
				Debug.LogErrorFormat( "Action is null in ActionOnPickupEvent: {0}.", this.gameObject.name );
				continue;
			}

			GameObject gameObject = eargs.OtherActor != null ? eargs.OtherActor.GameObject : null;

			a.Invoke( new EventActionArgs { Actor = eargs.OtherActor, Object = gameObject } );
		}
	}

	protected override bool EventsEqual( PickupEvents a, PickupEvents b )
	{
		return a == b;
	}
}
