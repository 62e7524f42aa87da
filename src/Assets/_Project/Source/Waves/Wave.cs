/*
 * Base wave logic. A dead actor reports through OnActorKilled, which only queues it; Update
 * applies the queue and raises Finished once when IsFinished turns true. Subclasses fill _actors
 * and define IsFinished, and this base version never finishes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Wave : MonoBehaviour
{
    public GenericEvent<Wave> Finished = new GenericEvent<Wave>();

    protected bool _isFinished;
    protected List<ActorBrain> _actors = new List<ActorBrain>();

    protected List<ActorBrain> _actorsToBeRemoved = new List<ActorBrain>();

    protected virtual void Start()
    {
        Restart();
    }

    public virtual void Restart()
    {
        
    }

    protected void OnActorKilled(ActorBrain actor, DeathHandler handler)
    {
        actor.Died.Remove(OnActorKilled);
        _actorsToBeRemoved.Add(actor);
    }

    protected virtual void Update()
    {
        // Once finished, Update does nothing until a subclass clears _isFinished.
        if (_isFinished) return;

        for (int i = 0; i < _actorsToBeRemoved.Count; i++)
        {
            var actor = _actorsToBeRemoved[i];
            _actors.Remove(actor);
        }

        _actorsToBeRemoved.Clear();

        if (IsFinished())
        {
            _isFinished = true;
            Finished.Invoke(this);
        }
    }

    protected virtual bool IsFinished()
    {
        return false;
    }
}
