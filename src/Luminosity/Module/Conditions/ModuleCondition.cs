/*
 * Base for module conditions. Subclasses call InvokeFinished, which marks the condition finished
 * and raises Finished either at once or after FinishEventDelay seconds.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;


public class ModuleCondition : MonoBehaviour
{
    public float FinishEventDelay;
	public GenericEvent<ModuleCondition> Finished = new GenericEvent<ModuleCondition>();
	
	public virtual string Name
	{
		get
		{
			return "ModuleCondition";
		}
	}

	public bool IsFinished { get; protected set; }

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	public virtual void CheckHealth()
	{
	}
	
	protected void InvokeFinished()
	{
		IsFinished = true;

        // With no subscribers the event is skipped, although IsFinished is already set.
        if (Finished.SubscribersCount == 0)
            return;

        if (FinishEventDelay > 0.0f)
        {
            StartCoroutine(DelayedInvokeFinished(FinishEventDelay));
        }
        else
        {
            Finished.Invoke(this);
        }
	}
    [ContextMenu("Manual Invoke")]
    public void ForceInvokeFinished()
    {
        InvokeFinished();
    }

    private IEnumerator DelayedInvokeFinished(float seconds)
    {
        // WaitForSeconds uses scaled time, so a time scale of zero holds back the delayed event.
        yield return new WaitForSeconds(seconds);
        Finished.Invoke(this);
    }
}
