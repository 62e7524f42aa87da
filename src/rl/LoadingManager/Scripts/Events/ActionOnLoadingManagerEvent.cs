/*
 * Runs every action on a loading manager event, passing only the event hub's GameObject.
 */
using UnityEngine;

public class ActionOnLoadingManagerEvent : ActionOnEvent<LoadingManagerEventHub, EventHubArgument<LoadingManagerEvents>, LoadingManagerEvents>
{
	protected override void OnEvent(LoadingManagerEventHub actor, EventHubArgument<LoadingManagerEvents> eargs)
	{
		for( int i = 0; i < Actions.Count; i++ )
		{
			EventAction a = Actions[i];

			if( a == null )
			{
				Debug.LogErrorFormat( "Action is null in ActionOnLoadingManagerEvent: {0}.", this.gameObject.name );
				continue;
			}

			GameObject gameObject = actor != null ? actor.gameObject : null;

			a.Invoke( new EventActionArgs { Object = gameObject } );
		}
	}
}
