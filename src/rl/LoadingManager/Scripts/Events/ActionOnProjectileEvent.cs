/*
 * Runs every action on a projectile event. The actor passed on is the projectile's sender, and the
 * object is the projectile's GameObject.
 */
using UnityEngine;

public class ActionOnProjectileEvent : ActionOnEvent<pociskBrain, ProjectileEventsArgs, ProjectileEvents>
{
	protected override void OnEvent(pociskBrain actor, ProjectileEventsArgs eargs)
	{
		for(int i = 0; i < Actions.Count; i++)
		{
			EventAction a = Actions[i];

			if(a == null)
			{
				Debug.LogErrorFormat("Action is null in ActionOnProjectileEvent: {0}.", this.gameObject.name);
				continue;
			}

			GameObject gameObject = actor != null ? actor.gameObject : null;

			// actor.senderActor is read even though the line above allows actor to be null.
			a.Invoke(new EventActionArgs { Actor = actor.senderActor, Object = gameObject });
		}
	}

	protected override bool EventsEqual(ProjectileEvents a, ProjectileEvents b)
	{
		return a == b;
	}
}
