/*
 * Sets each enabled axis of this object's world position to a random value from that axis's range,
 * leaving disabled axes as they were.
 */
using UnityEngine;

public class SetRandomPositionAction : EventAction
{
    public bool useX;
    public Range rangeX;

    public bool useY;
    public Range rangeY;

    public bool useZ;
    public Range RangeZ;

    protected override void Act(EventActionArgs args = null)
    {
        Vector3 act = transform.position;

        if (useX)
        {
            act.x = rangeX.RandomValue;
        }
        if (useY)
        {
            act.y = rangeY.RandomValue;
        }
        if (useZ)
        {
            act.z = RangeZ.RandomValue;
        }

        transform.position = act;
    }
}
