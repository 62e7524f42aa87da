using System.Collections.Generic;

/// <summary>
/// Invokes one of its actions, either a random one or the first one.
/// </summary>
public class InvokeRandomActionAction : EventAction
{
    public List<EventAction> Actions;
    public bool RemoveAfterUse;
    public bool PickRandom;

    protected override void Act(EventActionArgs args = null)
    {
        if (Actions.Count == 0)
        {
            UnityEngine.Debug.LogError("No actions defined.");
            return;
        }

        // With PickRandom off, Actions[0] is always chosen.
        EventAction action = null;

        if (PickRandom)
        {
            action = Actions.RandomElement();
        }
        else
        { // Pick the first one
            action  = Actions[0];
        }

        // Removed before invoking, so each entry runs at most once. Remove drops only the first
        // equal entry.
        if(RemoveAfterUse){
            Actions.Remove(action);
        }

        action.Invoke(args);
        
    }



}
