/*
 * Triggers each configured effect from the event's actor onto its target. An effect is skipped
 * when it is marked to ignore destructibles and the target is a destructible actor.
 */
using UnityEngine;

public class PlayEffectAction : EventAction
{
	public EffectDefinitionObject[] Effects;

	protected override void Act( EventActionArgs args = null )
	{
		// args is read without a null check, so this action needs trigger arguments.
		ActorBrain target = args.Target as ActorBrain;
		ActorBrain actor  = args.Actor  as ActorBrain;

		for(int i = 0; i < Effects.Length; i++)
		{
			EffectDefinition effect = Effects[i].Effect;

			if(target != null && effect.IgnoreDestructibles && target.ActorType == ActorType.Destructible)
				continue;

			GameGod.I.EffectTriggered( actor, target, effect );
		}
	}
}
