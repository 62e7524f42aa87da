/*
 * A variant of frostGiantBrain that calls StartDefenceMode with no combo step every time
 * OnStartAndEnable runs.
 */
using UnityEngine;

public class shubniggurathBrain : frostGiantBrain
{

    protected override void OnStartAndEnable()
    {
        base.OnStartAndEnable();
        StartDefenceMode(null);
    }
}
