/*
 * Player-coloured health bar for a Valkyrie. It shows itself at Start. Its Init subscribes only to
 * damage, heal and death, and does not claim hpBarReference.
 */
using System.Collections;
using UnityEngine;

public class HPBarUIValkyrie : HPBarUI
{
	protected ValkyrieActor _valkyrieActor;

	protected override void Start()
	{
		base.Start();

		// This cast throws InvalidCastException if the parent ActorBrain is not a ValkyrieActor.
		_valkyrieActor = (ValkyrieActor) _actor;
		Show();

		Fill.color = _valkyrieActor.Player.GetPlayerColor();
	}

	protected override IEnumerator Init()
	{
		while (_actor.LifeBrain == null)
		{
			yield return null;
		}

		_actor.LifeBrain.Damaged.Add(OnDamaged);
		_actor.LifeBrain.Healed.Add(OnHealed);
		_actor.Died.Add(OnDied);

		UpdateValue();
		
		Transform camTransform = Camera.main.transform;
		transform.rotation = Quaternion.identity;
		// The rotation uses the camera's z angle, as Show does.
		transform.RotateAround(transform.parent.position, Vector3.forward, camTransform.rotation.eulerAngles.z);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		_valkyrieActor = null;
	}
}
