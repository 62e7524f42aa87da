/*
 * Heals every follower that the camera script reports, by the fixed Heal amount, each time the
 * action fires. The target list is cleared and refilled on every call, so followers gained or lost
 * between calls are picked up.
 */
using System.Collections.Generic;
using UnityEngine;

public class HealAllFollowersAction : EventAction
{
	public int Heal;

	protected List<ActorBrain> _targets = new List<ActorBrain>();

	protected void UpdateTargets()
	{
		_targets.Clear();
		cameraScript.I.GetAllFollowers( _targets );
	}

	void OnDestroy()
	{
		_targets.Clear();
		_targets = null;
	}

	protected override void Act( EventActionArgs args = null )
	{
		UpdateTargets();
		for(int i = 0; i < _targets.Count; i++)
		{
			ActorBrain target = _targets[i];
			target.Heal( Heal, true );
		}
	}
}
