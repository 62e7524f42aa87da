using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets the parents of the objects to null.
/// </summary>
public class ResetParentAction : EventAction
{
    public List<Transform> Objects = new List<Transform>();

    protected override void Act(EventActionArgs args = null)
    {
        // Null entries are skipped.
        for (int i = 0; i < Objects.Count; i++)
        {
            var o = Objects[i];
            if (o == null)
            {
                continue;
            }
            // SetParent(null) keeps world position, so objects stay where they are when detached.
            Objects[i].SetParent(null);
        }
    }
}
