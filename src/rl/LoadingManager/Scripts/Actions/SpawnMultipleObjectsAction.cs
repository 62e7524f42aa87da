/*
 * Spawns a random number of prefabs and parents each one at a random target's origin.
 */
using System.Collections.Generic;
using GameGlobals;
using UnityEngine;

public class SpawnMultipleObjectsAction : EventAction
{
	public List<GameObject> Prefabs;
	public IntRange HowMuch;
	public List<Transform> Targets;

	protected override void Act( EventActionArgs args = null )
	{
		// The copies let picked prefabs and targets be removed without changing the configured
		// lists, so each prefab and each target is used at most once per call.
		List<GameObject> prefabs = new List<GameObject>(Prefabs);
		List<Transform> targets = new List<Transform>(Targets);

		int howMuch = HowMuch.RandomValue;

		for(int i = 0; i < howMuch; i++)
		{
			// get item to spawn
			GameObject gobj = prefabs.PickRandom();
			prefabs.Remove(gobj);

			// instantiate item
			GameObject gobjInstance = GameObject.Instantiate( gobj );

			// get target
			Transform target =  targets.PickRandom();
			targets.Remove(target);

			// parent
			gobjInstance.transform.SetParent( target );
			gobjInstance.transform.localPosition = Vector3.zero;
		}
	}
}
