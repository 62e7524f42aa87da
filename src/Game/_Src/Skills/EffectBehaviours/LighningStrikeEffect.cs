/*
 * Deals one instant hit to the target, with damage taken from the effect value at the caster's
 * level, and then schedules its own destruction.
 */
using UnityEngine;
using MCStorage;

public class LighningStrikeEffect : EffectBehaviour
{
	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		base.Play(actor, target, effect, targetPosition, args);
		PlayerProfile playerProf = null;
		if (actor.Player != null)
		{
			playerProf = actor.Player.PlayerProfile;
		}

		DmgInfo dmg = new DmgInfo();

		// Unlike the heal effects, this passes the caster's level into the value calculation,
		// rounded up.
		dmg.dmg = Mathf.CeilToInt(effect.GetValue(playerProf, actor.GetLevel()));
		dmg.isCrit = false;
		dmg.gloriousDeath = true;
		dmg.damageSource = actor;
		// The hit ignores shields and defense, never crits, triggers no further effects, and is
		// flagged as a glorious death.
		dmg.canBeShielded = false;
		dmg.decreasedByDef = false;
		dmg.triggerEffects = false;

		target.DoDamage(dmg);
		
		StartCoroutine(DelayedDestroy(0f));
	}

	public override void Reset()
	{
		base.Reset();
	}
}
