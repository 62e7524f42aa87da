/*
 * Runs every action on a matching effect behaviour event, passing only the effect's GameObject, or
 * null if the effect is missing.
 */
using UnityEngine;

public class ActionOnEffectEvent : ActionOnEvent<EffectBehaviour, EventHubArgument<EffectBehaviourEvents>, EffectBehaviourEvents>
{
	protected override void OnEvent( EffectBehaviour actor, EventHubArgument<EffectBehaviourEvents> eargs )
	{
		for(int i = 0; i < Actions.Count; i++)
		{
			EventAction a = Actions[i];

			if(a == null)
			{
				Debug.LogErrorFormat( "Action is null in ActionOnEffectEvent: {0}.", this.gameObject.name );
				continue;
			}

			GameObject gameObject = actor != null ? actor.gameObject : null;

			a.Invoke( new EventActionArgs { Object = gameObject  } );
		}
	}

	protected override bool EventsEqual( EffectBehaviourEvents a, EffectBehaviourEvents b )
	{
		return a == b;
	}
}
