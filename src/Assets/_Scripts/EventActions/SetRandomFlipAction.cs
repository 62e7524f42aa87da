/*
 * Flips this object's rotation by 180 degrees about each enabled axis, each with its own roughly
 * even random chance. It can also be run from the component's context menu.
 */
using UnityEngine;

public class SetRandomFlipAction : EventAction
{
    public bool flipX;
    public bool flipY;
    public bool flipZ;
    [ContextMenu("test")]
    public void Test()
    {
        Act();
    }

    protected override void Act(EventActionArgs args = null)
    {
        Vector3 rot = transform.eulerAngles;

        if (flipX && Random.value > 0.5f)
        {
            rot.x += 180;
        }        
        if (flipY && Random.value > 0.5f)
        {
            rot.y += 180;
        }        
        if (flipZ && Random.value > 0.5f)
        {
            rot.z += 180;
        }


        transform.eulerAngles = rot;

    }
}
