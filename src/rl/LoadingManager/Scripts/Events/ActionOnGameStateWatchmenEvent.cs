/*
 * Runs every action on a game state watchman event, passing only the watchman's GameObject.
 */
using UnityEngine;

public class ActionOnGameStateWatchmenEvent : ActionOnEvent<GameStateWatchman, EventHubArgument<GameStateWatchmenEvents>, GameStateWatchmenEvents>
{
	protected override void OnEvent( GameStateWatchman actor, EventHubArgument<GameStateWatchmenEvents> eargs )
	{
		for(int i = 0; i < Actions.Count; i++)
		{
			EventAction a = Actions[i];

			if(a == null)
			{
				Debug.LogErrorFormat( "Action is null in ActionOnGameStateWatchmenEvent: {0}.", this.gameObject.name );
				continue;
			}

			GameObject gameObject = actor != null ? actor.gameObject : null;

			a.Invoke( new EventActionArgs { Object = gameObject } );
		}
	}
}
