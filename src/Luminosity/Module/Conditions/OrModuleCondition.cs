/*
 * Finishes as soon as any child condition in Conditions finishes; each child gets a one-time
 * listener at start.
 */
using UnityEngine;
using System.Collections.Generic;

public class OrModuleCondition : ModuleCondition
{
	public List<ModuleCondition> Conditions = new List<ModuleCondition>();
	
	public override string Name
	{
		get
		{
			return "OrModuleCondition";
		}
	}

	protected override void Start()
	{
        for (int i = 0; i < Conditions.Count; i++)
        {
            ModuleCondition condition = Conditions[i];
            condition.Finished.AddOneTime(ChildFinished);
        }
	}
	
	void ChildFinished(ModuleCondition condition)
	{
		InvokeFinished();
		// After finishing, it detaches from every child and disables each one, so their Update
		// stops running and no other child can trigger it again.
		Clear();
	}
	
	void Clear()
	{
        for (int i = 0; i < Conditions.Count; i++)
        {
            ModuleCondition condition = Conditions[i];
            condition.Finished.Remove(ChildFinished);
            condition.enabled = false;
        }
	}
}
