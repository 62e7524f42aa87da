/*
 * Same as the actor-event forwarding, but further events are ignored while a cooldown counter is
 * positive.
 */
using UnityEngine;

public class ActionOnActorEventWithCooldown : ActionOnEvent<ActorBrain, ActorEventsArgs, ActorEvents>
{
	public FloatOptionalRange Cooldown;

	/// <summary>
	/// Starting at -1 lets the first event fire at once.
	/// </summary>
	private float _cooldownCounter = -1;

	protected override void OnEvent( ActorBrain actor, ActorEventsArgs eargs )
	{
		if(_cooldownCounter > 0)
			return;

		// The counter is reset only when the actions actually fire, so events ignored during the
		// cooldown do not extend it.
		_cooldownCounter = Cooldown;

		for(int i = 0; i < Actions.Count; i++)
		{
			EventAction a = Actions[i];

			if(a == null)
			{
				Debug.LogErrorFormat( "Action is null in ActionOnActorEvent: {0}.", this.gameObject.name );
				continue;
			}

			GameObject gameObject = actor != null ? actor.gameObject : null;

			a.Invoke( new EventActionArgs { Actor = actor, Object = gameObject, Target = eargs.OtherActor } );
		}
	}

	protected void Update()
	{
		// Counts down every frame, without a lower bound, so the counter keeps going negative
		// while idle.
		_cooldownCounter -= Time.deltaTime;
	}

	protected override bool EventsEqual( ActorEvents a, ActorEvents b )
	{
		return a == b;
	}
}
