/*
 * Base for sphere area effects. After values initialise, it can take Radius from the effect's
 * value at the actor's level, and it sizes every projector to Radius. Play positions are flattened
 * to y = 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class AOEEffectBehaviour : EffectBehaviour
{
	public bool BaseRadiusOnEffectValue = false;
	public float Radius;

	public List<AOEProjector> Projectors;

	protected override void OnAfterValuesInit()
	{
		base.OnAfterValuesInit();
		if (BaseRadiusOnEffectValue)
		{
			Radius = GetRadiusValue();
		}

		for (int i = 0; i < Projectors.Count; i++)
		{
			Projectors[i].Size = Radius;
		}
	}

	protected float GetRadiusValue()
	{
		// Level 0 is used when no actor is set.
		return _effect.GetValue(_playerProfile, _actor != null ? _actor.GetLevel() : 0, 0f);
	}

	public override void Reset()
	{
		base.Reset();
	}

	protected override Vector3 GetPlayPosition(Vector3 v)
	{
		return new Vector3(v.x, 0, v.z);
	}
}
