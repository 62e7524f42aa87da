/*
 * Shows pooled "DamageParticle" number popups near this transform for the parent actor's heals,
 * damage and death. Start finds the ActorBrain in the parent chain. A coroutine on GameGod polls
 * each frame until LifeBrain exists, then subscribes the three handlers, and OnDestroy
 * unsubscribes them. Heals display "+value" with the flag false, while damage and death display
 * the plain value with the flag true. Events that ignore immunities produce no damage or death
 * popup.
 */
using System.Collections;
using UnityEngine;

public class DamageParticleManager : MonoBehaviour
{
	protected ActorBrain _actor;
	protected Transform Transform;
	public float PositionSpread = 0.25f;

	protected virtual void Start()
	{
		_actor = GetComponentInParent<ActorBrain>();
		Transform = transform;

		// The coroutine runs on GameGod, so its lifetime follows that object rather than this
		// component.
		GameGod.I.StartCoroutine(Init());
	}

	protected virtual  IEnumerator Init()
	{
		while (_actor.LifeBrain == null)
		{
			yield return null;
		}

		_actor.LifeBrain.Damaged.Add(OnDamaged);
		_actor.LifeBrain.Healed.Add(OnHealed);
		_actor.LifeBrain.Died.Add(OnDied);
	}

	private void OnDestroy()
	{
		// If LifeBrain never appeared there is nothing to unsubscribe, so only the reference is
		// dropped.
		if (_actor == null || _actor.LifeBrain == null)
		{
			_actor = null;
			return;
		}

		_actor.LifeBrain.Damaged.Remove(OnDamaged);
		_actor.LifeBrain.Healed.Remove(OnHealed);
		_actor.LifeBrain.Died.Remove(OnDied);

		_actor = null;
	}

	private Vector3 GetSpread()
	{
		var x = UnityEngine.Random.Range(-PositionSpread, PositionSpread);
		// The vertical range is lopsided. With the default spread of 0.25, x falls in [-0.25,
		// 0.25] and y in [-0.1, 0.25], so popups lean upward.
		var y = UnityEngine.Random.Range(-0.1f, PositionSpread);

		var spread = new Vector3(x, y, 0);

		return spread;
	}

	public void OnHealed(DamageHandler damaged)
	{
		var go = GameObjectPool.I.GetObjectForType("DamageParticle", false);

		var particle = go.GetComponent<DamageParticle>();

		particle.SetValues(Transform.position + GetSpread(), "+" + damaged.ValueTotal.ToString(), false);
	}


	public void OnDamaged(DamageHandler damaged)
	{
		if (damaged.IgnoreImmunities)
		{
			return;
		}
		
		
		var go = GameObjectPool.I.GetObjectForType("DamageParticle", false);

		var particle = go.GetComponent<DamageParticle>();

		particle.SetValues(Transform.position + GetSpread(), damaged.ValueTotal.ToString(), true);
	}

	internal void OnDied(DeathHandler damaged)
	{
		if (damaged.IgnoreImmunities)
		{
			return;
		}
		
		
		var go = GameObjectPool.I.GetObjectForType("DamageParticle", false);

		var particle = go.GetComponent<DamageParticle>();

		particle.SetValues(Transform.position + GetSpread(), damaged.ValueTotal.ToString(), true);
	}

	[ContextMenu("Test particle")]
	void Test()
	{
		var go = GameObjectPool.I.GetObjectForType("DamageParticle", false);

		var particle = go.GetComponent<DamageParticle>();

		particle.SetValues(Transform.position, 666.ToString(), true);
	}
}
