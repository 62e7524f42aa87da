/*
 * Replaces each enabled Euler angle of this object's world rotation with a random value from its
 * range, leaving the other angles at their current values.
 */
using UnityEngine;

public class SetRandomRotationAction : EventAction
{
    public bool useX;
    public Range rangeX;

    public bool useY;
    public Range rangeY;

    public bool useZ;
    public Range RangeZ;

    protected override void Act(EventActionArgs args = null)
    {
        Vector3 rotation = transform.eulerAngles;

        if (useX)
        {
            rotation.x = rangeX.RandomValue;
        }
        if (useY)
        {
            rotation.y = rangeY.RandomValue;
        }
        if (useZ)
        {
            rotation.z = RangeZ.RandomValue;
        }

        transform.eulerAngles = rotation;
    }
}
