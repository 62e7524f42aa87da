/*
 * Heals the caster by the effect value, rounded up, and then schedules its own destruction. The
 * value uses the caster's player profile when there is one.
 */
using UnityEngine;
using MCStorage;

public class LifeStealEffect : EffectBehaviour
{
	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		base.Play(actor, target, effect, targetPosition, args);
		PlayerProfile playerProf = null;
		if (actor.Player != null)
		{
			playerProf = actor.Player.PlayerProfile;
		}

		// A dead caster is not healed. Like the other heals here, it passes isHealingByEnemy as
		// true.
		if (actor.IsAlive())
		{
			actor.Heal(Mathf.CeilToInt(effect.GetValue(playerProf, null)), isHealingByEnemy: true);
		}
		
		StartCoroutine(DelayedDestroy(0f));
	}

	public override void Reset()
	{
		base.Reset();
	}
}
