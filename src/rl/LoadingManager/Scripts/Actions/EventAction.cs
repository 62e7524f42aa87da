using System.Collections;
using UnityEngine;

/// <summary>What an action is invoked with: the actor it concerns, an object and a target.</summary>
public class EventActionArgs
{
    public EventActionArgs()
    {
    }

    public EventActionArgs(GameObject obj, IActorBrain actor)
    {
        Object = obj;
        Actor = actor;
    }

    public IActorBrain Actor;
    public GameObject Object;
    public IActorBrain Target;
}

/// <summary>A designer-placed action: Invoke runs Act, after its delay if it has one.</summary>
public abstract class EventAction : MonoBehaviour, ISerializationCallbackReceiver
{
    [HideInInspector][SerializeField]
    public float Delay = -1f;
    public FloatOptionalRange NewDelay;

    public virtual void OnAfterDeserialize()
    {
        if (!float.IsNaN(Delay))
        {
            NewDelay = Delay;
        }
        Delay = float.NaN;
    }

    public virtual void OnBeforeSerialize()
    {
    }

    protected virtual void Start()
    {
    }

    protected abstract void Act(EventActionArgs args = null);

    public void Invoke(EventActionArgs args = null)
    {
        float delay = NewDelay;
        if (delay > 0 && isActiveAndEnabled)
        {
            StartCoroutine(DelayedInvoke(args, delay));
        }
        else
        {
            Act(args);
        }
    }

    /// <summary>Acts at once, without the delay.</summary>
    public void ForceInvoke(EventActionArgs args = null)
    {
        Act(args);
    }

    private IEnumerator DelayedInvoke(EventActionArgs args, float delay)
    {
        var w = WaitForSecondsPool.New(delay);
        yield return w;
        WaitForSecondsPool.Store(w, delay);
        Act(args);
    }
}
