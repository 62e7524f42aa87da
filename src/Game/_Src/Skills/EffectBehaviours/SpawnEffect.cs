/*
 * Spawns one randomly chosen prefab, either as a child of this effect object or at the effect
 * position plus Offset, and then schedules its own destruction. If the spawned object has an
 * ActorBrain, that actor is set up as spawned from an effect and tied to the caster's player.
 */
using UnityEngine;

public class SpawnEffect : EffectBehaviour
{
	public GameObject[] Prefabs;
	public bool SpawnAsChild;
	public Vector3 Offset = Vector3.zero;

	public override void Play(ActorBrain actor, ActorBrain target, EffectDefinition effect, Vector3? targetPosition = null, EffectArgs args = null)
	{
		base.Play(actor, target, effect, targetPosition, args);
		// Prefabs provided through args replace the configured list only for this call. The
		// original list is restored right after Act.
		var configuredPrefabs = Prefabs;

		if (args != null && args.Prefabs != null && args.Prefabs.Length>0)
		{
			Prefabs = args.Prefabs;
		}

		Act(actor, args);
		Prefabs = configuredPrefabs;
		StartCoroutine(DelayedDestroy(0f));
	}

	void Act(ActorBrain parentActor, EffectArgs args)
	{
		var prefab = Prefabs.RandomElement();
		// Prefabs is always instantiated directly here, not taken from the object pool.
		GameObject actorG = Instantiate(prefab);

		if (SpawnAsChild)
		{
			// As a child, Offset is in this object's local space. Otherwise it is added to the
			// world effect position.
			actorG.transform.SetParent(gameObject.transform, true);
			actorG.transform.localPosition = Offset;
		}
		else
		{
			actorG.transform.position = Offset + GetEffectPosition();
		}

		var actorBrain = actorG.GetComponent<ActorBrain>();
		// Objects without an ActorBrain are only placed, with no further setup.
		if (actorBrain == null) return;
		actorBrain.StartCoroutine(actorBrain.SpawnedFromEffect());
		if (args != null)
		{
			// Any non-null args sets the starting health percentage from FloatValue.
			actorBrain.startingHpPercentage = args.FloatValue;
		}
		// Jeżeli przywołuje jakiś jeden aktor.
		if (parentActor != null)
		{
			actorBrain.TranzitiveKillPlayer = parentActor.Player;
			actorBrain.OriginPlayer = parentActor.Player;
			parentActor.AddFriend(actorBrain);
		}
	}

	public override void ReturnToPool()
	{
		base.ReturnToPool();
	}
}
