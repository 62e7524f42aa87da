/*
 * Walk-mode state machine for one actor. Start stores the actor and its Stats and installs a
 * per-frame delegate for the mode already in Stats. Each Update call runs that delegate. Run
 * promotes to Sprint after sustained fast movement, and Sprint drops back to Run on control loss,
 * slowdown, combo or stop effects, a walk-speed penalty, or a short slow spell. Set is the defence
 * mode and does nothing per frame. Death, damage and attacks only cut a sprint. Clear detaches the
 * actor and event listeners, and Start must run again before further use.
 */
using UnityEngine;
using System;

[System.Serializable]
public class WalkModeMachine
{
    /// <summary>
    /// Raised on each transition into Sprint, before the sprint delegate is installed.
    /// </summary>
    public GenericEvent<WalkModeMachine> StartedSprinting = new GenericEvent<WalkModeMachine>();
    private Action<Vector3, Vector3, float> _currentState;
    private float _runningCounter;
    private ActorBrain _actor;
    private Stats _stats;

    public bool Initialized()
    {
        // True between Start and Clear, since Clear nulls _stats.
        return _stats != null;
    }

    public void Start(ActorBrain actor)
    {
        _actor = actor;
        _stats = actor.Stats;

        // Enters the mode Stats already holds. TransitionFrom is not called, so no StopRunning
        // event fires on start.
        TransitionTo(_stats.WalkMode);
    }

    public void OnDeath(ActorBrain actor)
    {
        OnInterrupted(actor);
    }

    public void OnDamaged(ActorBrain actor)
    {
        OnInterrupted(actor);
    }

    public void OnAttacked(ActorBrain actor)
    {
        OnInterrupted(actor);
    }

    public void OnInterrupted(ActorBrain actor)
    {
        // The counter is reset even when _stats is null. After that only a sprinting actor is
        // changed, dropping to Run, and other modes are left alone.
        _runningCounter = 0f;
        if (_stats == null)
        {
            Debug.LogErrorFormat("Interrupting WalkMode after Clearing it up in {0}", actor.gameObject.name);
            return;
        }

        if (_stats.WalkMode == WalkMode.Sprint)
        {
            SetState(WalkMode.Run);
        }
    }

    public void Update(Vector3 velocity, Vector3 input, float deltaTime)
    {
        // Runs the installed state delegate. Start must have run first, because _currentState
        // starts null.
        _currentState(velocity, input, deltaTime);
    }

    public void StartDefence()
    {
        SetState(WalkMode.Set);
    }

    public void StopDefence()
    {
        SetState(WalkMode.Run);
    }

    private void SetState(WalkMode state)
    {
        // The old mode's exit action runs before the new mode is written, so StopRunning fires
        // while Stats still says Sprint.
        TransitionFrom(_stats.WalkMode);
        TransitionTo(state);
    }

    private void DefenceState(Vector3 velocity, Vector3 input, float deltaTime)
    {

    }

    private void RunState(Vector3 velocity, Vector3 input, float deltaTime)
    {
        if (_actor.IsMovingFast)
        {
            _runningCounter += deltaTime;
            // Example: with RunningActivationTime 1 s, fast movement adds up frame by frame until
            // it passes 1 s. Then Running is raised and Sprint entered. Any slow frame before that
            // restarts the count at 0.
            if (_runningCounter > GameGod.I.RunningActivationTime)
            {
                _actor.ActorEventsHub.Invoke(_actor, new ActorEventsArgs(ActorEvents.Running));
                SetState(WalkMode.Sprint);
            }
        }
        else
        {
            _runningCounter = 0f;
        }
    }

    private void SprintState(Vector3 velocity, Vector3 input, float deltaTime)
    {
        if (IsInEffect(_actor.LostControlCounter) ||
            IsInEffect(_actor.SlowdownMovementCounter) ||
            IsInEffect(_actor.ComboMovementCounter) ||
            IsInEffect(_actor.StopMovementCounter))
        {
            SetState(WalkMode.Run);
            return;
        }

        // Any multiplicative walk-speed bonus below 1, for example 0.8, ends the sprint.
        if (_actor.GetMultiplicativeBonus(Stat.WalkSpeed, null) < 1f)
        {
            SetState(WalkMode.Run);
            return;
        }

        // TransitionTo zeroes the counter, and each fast frame sets it to 0.2. Slow frames drain
        // it, so a sprint survives about 0.2 s of slowing down. A slow first frame ends it at
        // once.
        if (!_actor.IsMovingFast)
        {
            _runningCounter -= deltaTime;
            if (_runningCounter < 0f)
            {
                SetState(WalkMode.Run);
            }
        }
        else
        {
            _runningCounter = 0.2f;
        }
    }

    private bool IsInEffect(IEffectCounter counter)
    {
        return (counter != null && counter.IsInEffect);
    }

    private void TransitionTo(WalkMode mode)
    {
        _runningCounter = 0f;
        // WalkMode is written before the switch. An unlisted mode changes Stats but keeps the
        // previous delegate.
        _stats.WalkMode = mode;
        switch (mode)
        {
            case WalkMode.Run:
                _currentState = RunState;
                break;
            case WalkMode.Set:
                _currentState = DefenceState;
                break;
            case WalkMode.Sprint:
                StartedSprinting.Invoke(this);
                _currentState = SprintState;
                break;
            case WalkMode.Omni:
                _currentState = RunState;
                break;
            default:
                break;
        }
    }

    private void TransitionFrom(WalkMode mode)
    {
        switch (mode)
        {
            case WalkMode.Run:
                break;
            case WalkMode.Set:
                break;
            case WalkMode.Sprint:
                // Leaving Sprint is the only transition with an exit action.
                _actor.ActorEventsHub.Invoke(_actor, new ActorEventsArgs(ActorEvents.StopRunning));
                break;
            case WalkMode.Omni:
                break;
            default:
                break;
        }
    }

    public void Clear()
    {
        // After this, Start must be called again before Update or a defence call, since both read
        // the nulled fields.
        _actor = null;
        _stats = null;
        StartedSprinting.Clear();
    }
}
