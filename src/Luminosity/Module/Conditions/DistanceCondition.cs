/*
 * Finishes when the target, by default the camera, stays more than TriggerDistance to the right of
 * this object on x for more than three frames in a row.
 */
using UnityEngine;

using Com.LuisPedroFonseca.ProCamera2D;

public class DistanceCondition : ModuleCondition
{
    public float TriggerDistance;
    public GameObject TargetObject;

    public bool TrackCamera = true;

    int _framesCount = 0;

    public override string Name
    {
        get
        {
            return "DistanceCondition";
        }
    }

    protected override void Start()
    {
    }

    protected override void Update()
    {
        if(TargetObject == null && TrackCamera)
        {
            TargetObject = ProCamera2D.Instance.gameObject;
        }

        // Example: at x 10 with TriggerDistance 5, the target must be past x 15 on four frames in
        // a row; any frame at or behind that resets the count.
        if (!IsFinished && TargetObject.transform.position.x > transform.position.x + TriggerDistance)
        {
            _framesCount++;
            if (_framesCount > 3)
            {
                InvokeFinished();
            }
        }
        else
        {
            _framesCount = 0;
        }
    }
}
