using System.Collections.Generic;

/// <summary>
/// Invokes all of its actions in the same frame.
/// </summary>
public class InvokeActionsAction : EventAction
{
    public List<EventAction> Actions;

    protected override void Act(EventActionArgs args = null)
    {
        // An empty list is a setup error and is logged once per call.
        if (Actions.Count == 0)
        {
            UnityEngine.Debug.LogError("No actions defined.");
            return;
        }

        for (int i = 0; i < Actions.Count; i++)
        {
            // The same args instance goes to every action, in list order.
            Actions[i].Invoke(args);
        }
    }
}
