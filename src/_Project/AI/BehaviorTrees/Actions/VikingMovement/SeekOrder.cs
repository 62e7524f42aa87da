/*
 * Moves an actor toward a chosen point through its unit facade, limits how often a new path is
 * requested, and tracks arrival from navigation event messages. Initialize must run before Seek or
 * Update, because SetDestination reads the actor. Seek stores the point and Update sends it again
 * on each call. SetDestination calls MoveTo only when the target has moved or enough time has
 * passed. Handle sets the arrival flag from the actor's own navigation events, and HasArrived
 * combines that flag with the facade's state.
 */
using Apex.Messages;
using UnityEngine;
using Apex.Services;
using Apex.Steering;
using Apex.WorldGeometry;

public class SeekOrder : IHandleMessage<UnitNavigationEventMessage>
{
    protected ActorBrain _actor { get; private set; }

    protected Transform _facing { get; private set; }

    protected bool _arrived;

    private Vector3 prevDestination;
    private float lastPathTime;
    
    private Vector3 _targetPosition;
    private Vector3 _seekPosition;

    public void Seek(Vector3 position)
    {
        _seekPosition = position;
        SetDestination(_seekPosition);
    }

    public void Update()
    {
        SetDestination(_seekPosition);
    }

    public void Initialize(ActorBrain actor)
    {
        _actor = actor;
        _facing = _actor.SpineSkeletonAnimation.transform;
    }

    /// <summary>
    /// Returns true when a move was issued or the actor is dead. Example: the last issued target
    /// was (0,0,0) at time 5. A target of (0.1,0,0) at time 5.5 is only 0.1 away, which is within
    /// 0.2, and 5.5 is not past 6, so nothing is sent and it returns false. The same call at time
    /// 6.1 sends the move again.
    /// </summary>
    protected bool SetDestination(Vector3 target)
    {
        // A dead actor counts as arrived, so callers stop waiting on it.
        if (!_actor.IsAlive())
        {
            _arrived = true;
            return true;
        }
        if (_actor.UnitFacade == null)
        {
            return false;
        }
        _targetPosition = target;
        if (Vector3.Distance(prevDestination, _targetPosition) > 0.2f)
        {
            _actor.UnitFacade.MoveTo(_targetPosition, false);
            prevDestination = _targetPosition;
            lastPathTime = Time.time;
            // Clears arrival so an event from an earlier path can't mark the new move finished.
            _arrived = false;
            return true;
        }
        if (Time.time > lastPathTime + 1.0f)
        {
            _actor.UnitFacade.MoveTo(_targetPosition, false);
            prevDestination = _targetPosition;
            lastPathTime = Time.time;
            _arrived = false;
            return true;
        }
        return false;
    }

    public bool HasArrived()
    {
        // A missing, dead or inactive actor counts as arrived.
        if (_actor == null || !_actor.IsAlive() || !_actor.gameObject.activeInHierarchy)
        {
            return true;
        }
        // Needs a navigation event first, and then either the facade's own arrival or a velocity
        // of about zero.
        return _arrived && (_actor.UnitFacade.hasArrivedAtDestination || Mathf.Approximately(_actor.UnitFacade.actualVelocity.magnitude, 0));
    }

    private Vector3? GetBestPositionOnSeekGrid()
    {
        return GetBestPositionOnGrid(_seekPosition);
    }

    private Vector3? GetBestPositionOnActorGrid()
    {
        return GetBestPositionOnGrid(_actor.Transform.position);
    }

    /// <summary>
    /// The grid is found at gridPosition, but the nearest walkable cell is searched from the
    /// actor's position toward the seek point. Returns null when no grid covers the position or no
    /// cell is found.
    /// </summary>
    private Vector3? GetBestPositionOnGrid(Vector3 gridPosition)
    {
        IGrid grid = GridManager.instance.GetGrid(gridPosition);
        if (grid == null)
        {
            return null;
        }
        var bestCell = grid.GetNearestWalkableCell(_actor.Transform.position, _seekPosition, false, 1000, _actor.UnitFacade);
        if (bestCell != null)
        {
            return bestCell.position;
        }
        return null;
    }
    #region RecieveMessage
    //called when a message is received
    public void Handle(UnitNavigationEventMessage message)
    {
        if (message.isHandled)
        {
            return;
        }
        //gameobject that triggered this message
        GameObject entity = message.entity;

        if (entity == null)
        {
            return;
        }

        if (_actor == null)
        {
            return;
        }
        // if entity is not the one that owns this script, return
        if (!entity.Equals(_actor.gameObject))
        {
            return;
        }
        // Failure, timeout and restart events also mark arrival, so a caller polling HasArrived
        // does not wait forever on a path that won't finish.
        switch (message.eventCode)
        {
            case UnitNavigationEventMessage.Event.FinishedPath:
            case UnitNavigationEventMessage.Event.BlockedMovement:
            case UnitNavigationEventMessage.Event.TimedOut:
            case UnitNavigationEventMessage.Event.PathNotFound:
            case UnitNavigationEventMessage.Event.RestartingPath:
            case UnitNavigationEventMessage.Event.ReachedDestination:
                _arrived = true;
                break;
            default:
                break;
        }
    }
    #endregion
}
