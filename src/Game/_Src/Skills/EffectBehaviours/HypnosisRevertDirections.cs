/*
 * Adds no behaviour of its own. Both Play and OnApplied only forward to the base class with an
 * icon.
 */
using UnityEngine;

public class HypnosisRevertDirections : EffectBehaviourWithIcon
{
	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		base.Play(actor, target, effect, targetPosition, args);
	}

	protected override void OnApplied()
	{
		base.OnApplied();
	}
}
