/*
 * Writes its inspector text to the Unity console when invoked.
 */
using UnityEngine;

public class LoggerTestAction : EventAction
{
    public string DebugTekst;

    protected override void Act(EventActionArgs args = null)
    {
        Debug.Log(DebugTekst);
    }
}
