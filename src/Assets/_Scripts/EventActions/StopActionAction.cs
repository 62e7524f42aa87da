/*
 * Calls InvokeStop on each listed stoppable action with the same arguments, so each one applies
 * its own stop delay.
 */
using System.Collections.Generic;

/// <summary>
/// Stops all of its actions.
/// </summary>
public class StopActionAction : EventAction
{
    public List<StopableEventAction> Actions = new List<StopableEventAction>();

    protected override void Act(EventActionArgs args = null)
    {
        for (int i = 0; i < Actions.Count; i++)
        {
            StopableEventAction action = Actions[i];
            action.InvokeStop(args);
        }
    }
}
