/*
 * Pickup that accepts only a hit box on layer 23 whose actor is alive and has a player. On
 * acceptance it adds one upgrade point to the global profile and stops the rigidbody's collisions
 * before the base pickup runs.
 */
using UnityEngine;

using Fenlemex.PlatformFramework;

public class BoardStepsOrb : PickupBehaviour
{
    [Header ("Board step orb")]
	public int additionalSteps; 

    private Vector3 targetPos,startPos;
    private VikingPlayer playerCollected;

    public override void Pickup(Collider picker)
    {
        if (_collected)
            return;
        
        GameObject picked = picker.gameObject;
        if (picked.layer != 23)
            return;

        var lovekit = picked.GetComponent<HitBox>();
        var actor = lovekit.Actor;
        if (!actor.IsAlive())
            return;
        if (actor.Player == null)
            return;

        GameProfileManager.Instance.globalProfile.UpgradePoints++;

        _rigidbody.detectCollisions = false;
        base.Pickup(picker);
    }

    public override void Drop()
    {
        base.Drop ();
        startPos = transform.position;
        // The impulse is centred at the current position plus ExplosionRangeCalculated, with zero
        // radius and zero upward modifier.
        _rigidbody.AddExplosionForce(ExplosionForce + AdditionalExplosionForce, startPos + ExplosionRangeCalculated, 0f, 0f, ForceMode.Impulse);
    }    
}
