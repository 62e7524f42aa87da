/*
 * Triggers each configured effect from the event's actor with no target, passing the prefabs and
 * the actor's current HP percent in the effect arguments.
 */
using UnityEngine;

public class PlaySpawnFollowerEffectAction : EventAction
{
	public EffectDefinitionObject[] Effects;
	public GameObject[] Prefabs;

	protected override void Act( EventActionArgs args = null )
	{
		ActorBrain target = args.Target as ActorBrain;
		ActorBrain actor = args.Actor as ActorBrain;

		for(int i = 0; i < Effects.Length; i++)
		{
			EffectDefinition effect = Effects[i].Effect;

			if(target != null && effect.IgnoreDestructibles && target.ActorType == ActorType.Destructible)
				continue;

			EffectArgs effectArgs = new EffectArgs();
			// The actor is dereferenced here, so the trigger must supply an actor.
			effectArgs.FloatValue = actor.LifeBrain.HpPercent;
			effectArgs.Prefabs = Prefabs;

			GameGod.I.EffectTriggered( actor, null, effect, effectArgs );
		}
	}
}
