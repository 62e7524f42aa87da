/*
 * Gives a power-up to either the caster or the target, chosen by EffectTargeting, and then
 * schedules its own destruction.
 */
using UnityEngine;

public class PowerUpEffect : EffectBehaviour
{
	public PickupEffectOrbBrain PowerUp;

	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		base.Play(actor, target, effect, targetPosition, args);

		// Dead recipients get nothing, and any other EffectTargeting value skips the power-up,
		// though destruction is still scheduled.
		switch (EffectTargeting)
		{
			case EffectTargeting.Actor:
				if (actor.IsAlive())
				{
					actor.AddPowerUp(PowerUp.powerUp);
				}
				break;

			case EffectTargeting.Target:
				if (target.IsAlive())
				{
					target.AddPowerUp(PowerUp.powerUp);
				}
				break;
		}
		StartCoroutine(DelayedDestroy(0f));
	}

	public override void Reset()
	{
		base.Reset();
	}
}
