/*
 * Makes a pickup hover. Each physics step, while a game state watchman exists and the game is not
 * won, OnFly pushes the body toward the height stored in FlightPhysicsForceData, on top of the
 * base speed clamp. Drop adds an explosion impulse once the base Drop has zeroed the velocity.
 * Rest is declared after a fixed 2.54 s wait rather than by watching speed, the jump step does
 * nothing, and a failed pickup plays a pooled sound with its own pitch.
 */
using System.Collections;
using UnityEngine;

public class FlyingPickupBehaviour : PickupBehaviour
{
    public PhysicsForceData FlightPhysicsForceData;
    public SFXClip PickUpFailSound;
    public Range PickUpFailPitch;
    public override void Drop()
    {
        base.Drop();

        Vector3 startPos = transform.position;
        // Radius 0 applies the full force whatever the distance. The body is pushed away from the
        // offset point, so an offset with x = -1.5 sends it toward +x.
        _rigidbody.AddExplosionForce(ExplosionForce + AdditionalExplosionForce, startPos + ExplosionRangeCalculated, 0, 0, ForceMode.Impulse);
    }
    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if(GameStateWatchman.SingletonExists && !GameStateWatchman.Instance.IsGameWon)
        {
            OnFly();
        }
    }
    protected override IEnumerator WaitUntilStopped(System.Action callback)
    {
        yield return new WaitForSeconds(2.54f);
        callback();
    }
    protected void OnFly()
    {
        if(FlightPhysicsForceData == null)
        {
            return;
        }
        Vector3 startPosition = Transform.position;
        startPosition.y = FlightPhysicsForceData.Position.y;
        Vector3 direction = startPosition - Transform.position;
        Vector3 normalizedDir = (startPosition - Transform.position).normalized;

        FlightPhysicsForceData.ApplyForces(_rigidbody, direction, _randomStrength);
        FlightPhysicsForceData.ApplyNormalizedForces(_rigidbody, direction, _randomStrength);
    }
    protected override void UpdateJump()
    {

    }
    protected override void PickedBonus_ButNot()
    {
        base.PickedBonus_ButNot();

        if (PickUpFailSound == null)
        {
            return;
        }

        GameObject go = GameObjectPool.I.GetObjectForType("SFX", true);

        if (go == null)
        {
            return;
        }

        go.transform.position = Transform.position;

        SoundEffectSFXClip SFX = go.GetComponent<SoundEffectSFXClip>();
        SFX.SFX = PickUpFailSound;
        SFX.Pitch = PickUpFailPitch;
        SFX.Volume = new Range(1, 1);
        SFX.PlayAndReturn("SFX");
    }
}
