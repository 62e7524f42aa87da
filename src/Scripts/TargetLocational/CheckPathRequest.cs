/*
 * Queues one path request with the Apex path service and records the result when it arrives. Only
 * the latest request counts: a new RequestPath replaces the pending one, and ConsumePathResult
 * drops results for any other request before setting Result and IsFinished.
 */
using Apex.PathFinding;
using Apex.Services;
using Apex.Units;
using UnityEngine;
using Time = UnityEngine.Time;

public class CheckPathRequest : INeedPath
{
    private BasicPathRequest _pendingPathRequest;

    /// <summary>
    /// Guards _pendingPathRequest, which RequestPath writes and ConsumePathResult compares and
    /// clears.
    /// </summary>
    readonly object _syncLock = new object();

    public bool IsFinished { get; protected set; }

    public PathResult Result { get; protected set; }

    public void RequestPath(Vector3 from, Vector3 to, IUnitFacade unit)
    {
        lock (_syncLock)
        {
            _pendingPathRequest = new BasicPathRequest
            {
                from = from,
                to = to,
                requester = this,
                requesterProperties = unit,
                pathFinderOptions = unit.pathFinderOptions,
                timeStamp = Time.time
            };

        }

        GameServices.pathService.QueueRequest(_pendingPathRequest, unit.pathFinderOptions.pathingPriority);
    }

    void INeedPath.ConsumePathResult(PathResult result)
    {
        lock (_syncLock)
        {
            if (result.originalRequest != _pendingPathRequest)
            {
                // Ignore obsolete results.
                return;
            }

            Result = result;
            IsFinished = true;
            _pendingPathRequest = null;
        }
    }
}
