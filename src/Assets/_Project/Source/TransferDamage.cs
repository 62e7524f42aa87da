/*
 * Forwards damage taken by this object's lifeBrain to a Master lifeBrain, and optionally kills
 * this object when the master's owner dies. A Master set beforehand is hooked up in Start after
 * one frame. Otherwise, with SubscribeToAvailableSpecial, a coroutine polls the game director
 * every frame and adopts the current special's LifeBrain.
 */
using System.Collections;
using UnityEngine;

public class TransferDamage : MonoBehaviour 
{
	public lifeBrain Master;
	public bool SubscribeToAvailableSpecial;
	public bool DieWithMaster = true;

    private lifeBrain _child;

	private IEnumerator Start ()
	{
	    _child = GetComponent<lifeBrain>();

		_child.Damaged.Add(OnDamaged);
        _child.Died.AddOneTime(OnMortallyDamaged);

		// Start checks Master one frame in, while _attach waits two frames before assigning it, so
		// a Master found by _attach is not also registered here.
		yield return null;

		if (Master != null)
		{
			Master.Owner.Died.AddOneTime(OnMasterDeath);
			Master.RegisterTrasferDamage(this);
		}
	}

	private void OnEnable()
	{
		if (Master != null) return;

		StartCoroutine(_attach());
	}

	private IEnumerator _attach()
	{
		yield return null;
		yield return null;

		bool attached = false;
		while (!attached)
		{
			var special = GameGod.I.GameDirector.CurrentSpecial;

			if (SubscribeToAvailableSpecial && Master == null && special != null)
			{
				Master = special.LifeBrain;

				Master.Owner.Died.AddOneTime(OnMasterDeath);

				Master.RegisterTrasferDamage(this);
				attached = true;
			}

			yield return null;
		}
	}

	public void OnDamaged(DamageHandler handler)
	{
	    _onDamaged(handler.DamageSource, handler.Value);
	}

    /// <summary>
    /// The killing blow is forwarded as well. Damage forwarding then stops, and the master is told
    /// this object has died.
    /// </summary>
    private void OnMortallyDamaged(DeathHandler handler)
    {
        _onDamaged(handler.DamageSource, handler.Damage);

        _child.Damaged.Remove(OnDamaged);

        if (Master != null)
        {
            Master.TransferDamageDied(this);
        }
    }

    private void OnMasterDeath(ActorBrain master, DeathHandler handler)
	{
		if (GameGod.I == null) return;
		if (DieWithMaster)
		{
			_child.KillMe();
		}
	}

	private void _onDamaged(ActorBrain source, int dmg)
	{
		// Damage without a source, or arriving while no Master is set, is dropped.
		if (source == null) return;
		if (Master == null) return;

		int hp;
		Master.DoDamage(dmg, out hp, false, source);
	}
}
