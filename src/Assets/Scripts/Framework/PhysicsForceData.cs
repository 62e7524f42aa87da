/*
 * Stores, as an asset, a target position and eight force magnitudes, and applies them to a
 * Rigidbody along a given direction with one AddForce per ForceMode. ApplyForces scales by the raw
 * direction, so the push grows with its length. ApplyNormalizedForces uses the unit direction, so
 * only the magnitudes and strength set its size. Fields left at zero add nothing.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewForcesData")]
public class PhysicsForceData : ScriptableObject
{
    public Vector3 Position;

    //Real Life:
    //Force = Mas * Acceleration
    //Acceleration = Force / Mass

    //Physics engine y AddForce - Lo que estás diciendo es "acelerate by this amount"
    public float Force;
    public float AccelerationForce;
    public float ImpulseForce;
    public float VelocityChangeForce;

    public float ForceNormalized;
    public float AccelerationForceNormalized;
    public float ImpulseForceNormalized;
    public float VelocityChangeForceNormalized;

    public void ApplyForces(Rigidbody rigidbody, Vector3 direction, float strength = 1.0f)
    {
        // Example: direction (0,2,0), Force 3 and strength 1 give (0,6,0). The same call with
        // direction (0,0.5,0) gives (0,1.5,0).
        Vector3 normalForce = direction * Force * strength;
        Vector3 accelerationForce = direction * AccelerationForce * strength;
        Vector3 impulseForce = direction * ImpulseForce * strength;
        Vector3 velocityChangeForce = direction * VelocityChangeForce * strength;

        rigidbody.AddForce(normalForce, ForceMode.Force);
        rigidbody.AddForce(accelerationForce, ForceMode.Acceleration);
        rigidbody.AddForce(impulseForce, ForceMode.Impulse);
        rigidbody.AddForce(velocityChangeForce, ForceMode.VelocityChange);
    }
    public void ApplyNormalizedForces(Rigidbody rigidbody, Vector3 direction, float strength = 1.0f)
    {
        // A near-zero direction normalizes to the zero vector, so no force is added once the body
        // is at the target.
        direction = direction.normalized;
        Vector3 normalForce = direction * ForceNormalized * strength;
        Vector3 accelerationForce = direction * AccelerationForceNormalized * strength;
        Vector3 impulseForce = direction * ImpulseForceNormalized * strength;
        Vector3 velocityChangeForce = direction * VelocityChangeForceNormalized * strength;

        rigidbody.AddForce(normalForce, ForceMode.Force);
        rigidbody.AddForce(accelerationForce, ForceMode.Acceleration);
        rigidbody.AddForce(impulseForce, ForceMode.Impulse);
        rigidbody.AddForce(velocityChangeForce, ForceMode.VelocityChange);
    }
}
