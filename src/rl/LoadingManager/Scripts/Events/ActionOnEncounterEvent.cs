/*
 * Runs every action on a matching encounter event. The actor passed on is the event's other actor,
 * not the encounter, along with that actor's GameObject when present.
 */
using UnityEngine;
using UnityEngine.Events;

public class ActionOnEncounterEvent : ActionOnEvent<Encounter, IEventHubArgument<EncounterEvents>, EncounterEvents>
{
	protected override void OnEvent( Encounter actor, IEventHubArgument<EncounterEvents> eargs )
	{
		for(int i = 0; i < Actions.Count; i++)
		{
			EventAction a = Actions[i];

			if(a == null)
			{
				Debug.LogErrorFormat( "Action is null in ActionOnEncounterEvent: {0}.", this.gameObject.name );
				continue;
			}

			GameObject gameObject = eargs.OtherActor != null ? eargs.OtherActor.GameObject : null;

			a.Invoke( new EventActionArgs { Actor = eargs.OtherActor, Object = gameObject } );
		}
	}

	protected override bool EventsEqual( EncounterEvents a, EncounterEvents b )
	{
		return a == b;
	}
}
