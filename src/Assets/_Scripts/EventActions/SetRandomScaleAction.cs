/*
 * Sets this object's local scale to random values from ranges. It uses either one shared value for
 * all three axes or a separate value for each enabled axis.
 */
using UnityEngine;

public class SetRandomScaleAction : EventAction
{
    public bool useX;
    public Range rangeX;

    public bool useY;
    public Range rangeY;

    public bool useZ;
    public Range RangeZ;

    public bool useUniform;
    public Range RangeUniform;

    protected override void Act(EventActionArgs args = null)
    {
        Vector3 scale = transform.localScale;

        // Uniform mode takes priority: when it is on, the per-axis flags are ignored and all three
        // axes get the same single draw, so proportions stay equal.
        if (useUniform)
        {
            float rand = RangeUniform.RandomValue;
            scale.x = rand;
            scale.y = rand;
            scale.z = rand;
        }
        else
        {
            if (useX)
            {
                scale.x = rangeX.RandomValue;
            }
            if (useY)
            {
                scale.y = rangeY.RandomValue;
            }
            if (useZ)
            {
                scale.z = RangeZ.RandomValue;
            }
        }

        transform.localScale = scale;
    }
}
