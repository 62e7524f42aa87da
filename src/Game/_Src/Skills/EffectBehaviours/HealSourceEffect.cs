/*
 * Heals the caster regardless of EffectTargeting, either to full health or by the effect value
 * rounded up, and then schedules its own destruction.
 */
using UnityEngine;
using MCStorage;

public class HealSourceEffect : EffectBehaviour
{
	public bool HealFull;

	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		base.Play(actor, target, effect, targetPosition, args);

		PlayerProfile playerProf = null;
		if (actor.Player != null) 
		{
			playerProf = actor.Player.PlayerProfile;
		}

		// A dead caster gets no heal, but the effect still destroys itself.
		if (actor.IsAlive())
		{
			if (HealFull)
			{
				var life = actor.LifeBrain;
				var healAmount = (life.maxHp - life.hp);
				actor.Heal(healAmount, isHealingByEnemy: true);
			}
			else
			{
				actor.Heal(Mathf.CeilToInt(effect.GetValue(playerProf, null)), isHealingByEnemy: true);
			}
		}
		
		StartCoroutine(DelayedDestroy(0f));
	}

	public override void Reset()
	{
		base.Reset();
	}
}
