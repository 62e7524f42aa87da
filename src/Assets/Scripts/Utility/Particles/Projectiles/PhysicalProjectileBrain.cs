/*
 * Rigidbody-driven projectile. Shoot resets the lifetime and collision-delay counters and scales
 * the launch vector by strength. It orients the object and applies the result as one impulse.
 * Afterwards each FixedUpdate only re-orients from the rigidbody's actual velocity, leaving motion
 * to physics.
 */
using UnityEngine;

public class PhysicalProjectileBrain : pociskBrain
{

    public override void Shoot(Vector3 v, float strength)
    {
        moving = true; //początek kariery ten pocisk wypowiada wojnę grawitacji albo wiatrowi :)
        _lifeTimeCoundDown = Lifetime; // reset licznika życia pocisku.
        _collisionDetectionDelayCounter = CollisionDetectionDelay;
            // reset licznika, dzięki temu mamy opóźnienie pomiędzy kolejnymi detekcjami kolizji.
        Vector3 scaleBetweenValues = Vector3.Lerp(DirectionalScale, MaxDirectionalScale, strength);
        // Strength picks between the two scales, and Lerp clamps it to 0..1. Example:
        // DirectionalScale (1,1,1), MaxDirectionalScale (2,2,1) and strength 0.5 give (1.5,1.5,1),
        // so v = (4,2,0) becomes (6,3,0).
        velocity = Vector3.Scale(v, scaleBetweenValues);
        _rigidbody = GetComponent<Rigidbody>();

        var vel = velocity;

        if (RotateToTrajectory)
        {
            // Rotates about z to the trajectory angle. For example, velocity (1,1) gives 45°.
            var angle = Mathf.Atan2(vel.y, vel.x) * Mathf.Rad2Deg;
            Transform.rotation = Quaternion.Euler(0f, 0f, angle);
        }
        else
        {
            // Otherwise the object flips 180° about y only when the sign of x opposes the stored
            // facing. An x of zero counts as positive, since Mathf.Sign(0) is 1.
            var newFacing = Mathf.Sign(velocity.x);
            if (newFacing * _facing < 0f)
            {
                _facing = newFacing;
                if (_facing > 0f)
                {
                    Transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                }
                else
                {
                    Transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                }
            }

        }
        _rigidbody.AddForce(velocity, ForceMode.Impulse);
    }
    protected override void FixedUpdate()
    {
        if (!moving)
        {
            return;
        }

    
        var vel = _rigidbody.velocity;

        if (RotateToTrajectory)
        {
            var angle = Mathf.Atan2(vel.y, vel.x) * Mathf.Rad2Deg;
            // The angle is taken from the rigidbody's current velocity, so the nose follows arcs
            // bent by gravity or other forces.
            _rigidbody.MoveRotation(Quaternion.Euler(0f, 0f, angle));
        }
        else
        {
            var newFacing = Mathf.Sign(vel.x);
            if (newFacing * _facing < 0f)
            {
                _facing = newFacing;
                if (_facing > 0f)
                {
                    _rigidbody.MoveRotation(Quaternion.Euler(0f, 0f, 0f));
                }
                else
                {
                    _rigidbody.MoveRotation(Quaternion.Euler(0f, 180f, 0f));
                }
            }

        }

        
    }
};
