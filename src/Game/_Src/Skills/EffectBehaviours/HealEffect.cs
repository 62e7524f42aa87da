/*
 * Heals either the caster or the target, right away or after HealDelay seconds, and then schedules
 * its own destruction. The amount comes from the effect definition's value, rounded up, unless
 * HealFull asks for the full missing health.
 */
using UnityEngine;
using System.Collections;
using MCStorage;

public class HealEffect : EffectBehaviour
{
	public bool HealFull;
	public float HealDelay;

	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		base.Play(actor, target, effect, targetPosition, args);

		// Stays null for any EffectTargeting value other than Actor or Target.
		ActorBrain healed = null;
        
		switch (EffectTargeting)
		{
			case EffectTargeting.Actor:
				healed = actor;
				break;

			case EffectTargeting.Target:
				healed = target;
				break;
		}
		// The caster's player profile, when it has one, feeds the value calculation. AI casters
		// pass null.
		PlayerProfile playerProf = null; 
        if (actor.Player!=null)
        {
            playerProf = actor.Player.PlayerProfile;
        }

        // The amount is fixed at Play time even when the heal is delayed. A value of 7.2 becomes
        // 8.
        var healAmount = Mathf.CeilToInt(effect.GetValue(playerProf, null));
		if (HealDelay > 0)
		{
			StartCoroutine(DelayedHeal(healed, healAmount));
		}
		else
		{
			Heal(healed, healAmount);
		}
		
		
		StartCoroutine(DelayedDestroy(0f));
	}

	IEnumerator DelayedHeal(ActorBrain healed, int amount)
	{
		yield return new WaitForSeconds(HealDelay);
		Heal(healed, amount);
	}

	void Heal(ActorBrain healed, int amount)
	{
		// Dead actors are not healed, and this is checked when the heal actually happens, so a
		// delayed heal on an actor who has died is dropped.
		if (healed.IsAlive())
		{
			if (HealFull)
			{
				var life = healed.LifeBrain;
				// Missing health is read at heal time. For example, maxHp 100 and hp 35 heals 65.
				var healAmount = (life.maxHp - life.hp);
				healed.Heal(healAmount, isHealingByEnemy: true);
			}
			else
			{
				healed.Heal(amount, isHealingByEnemy: true);
			}
		}
	}

	public override void Reset()
	{
		base.Reset();
	}
}
