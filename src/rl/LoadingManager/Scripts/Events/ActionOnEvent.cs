/*
 * Generic base that links an event source to a list of actions. Its default handler invokes each
 * non-null action with the source's GameObject. Subclasses override OnEvent to pass different
 * actor or target data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public abstract class ActionOnEvent<T1, T2, T3> : OnEventHandler<T1, T2, T3>
	where T1 : MonoBehaviour, IHaveEventHub<T1, T2, T3>
	where T2 : IEventHubArgument<T3>
{
	public List<EventAction> Actions;

	protected override void OnEvent( T1 actor, T2 eargs )
	{
		for(int i = 0; i < Actions.Count; i++)
		{
			EventAction a = Actions[i];

			if(a == null)
			{
				Debug.LogErrorFormat( "Action is null in ActionOnEvent: {0}.", gameObject.name );
				continue;
			}

			// Unlike most overrides, this default reads actor.gameObject without a null check on
			// actor.
			a.Invoke( new EventActionArgs { Object = actor.gameObject } );
		}
	}
}
