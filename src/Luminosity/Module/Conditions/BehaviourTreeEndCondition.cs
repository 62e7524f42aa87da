/*
 * Adds no behaviour to the base condition, which can still be finished with ForceInvokeFinished.
 */
using UnityEngine;

public class BehaviourTreeEndCondition : ModuleCondition
{
	
}
