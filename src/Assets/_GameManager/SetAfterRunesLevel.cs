/*
 * Event action carrying an inspector-set level name; overriding Start skips the base class Start.
 */
using UnityEngine;

public class SetAfterRunesLevel : EventAction
{
    public string LevelName;

    protected override void Start()
    {

    }

    protected override void Act(EventActionArgs args = null)
    {
    
    }
}
