// Stand-in for Apex Path (Apex.PathFinding): path requests answered with straight-line paths checked against the walkable grids.
using System;
using System.Collections.Generic;
using Apex.Common;
using Apex.Units;
using Apex.WorldGeometry;
using UnityEngine;

namespace Apex.PathFinding
{
    public enum PathingStatus
    {
        /// <summary>A straight walkable line joins start and destination.</summary>
        Complete,
        /// <summary>The line is blocked part way; the path goes as far as the last walkable point.</summary>
        NotComplete,
        /// <summary>The line is blocked right at the start: no path at all.</summary>
        Incomplete,
        InvalidStart,
        InvalidDestination,
        /// <summary>Start or destination lies on no grid.</summary>
        NoCell
    }

    [Serializable]
    public class PathFinderOptions
    {
        public int pathingPriority;
    }

    /// <summary>The points a unit walks through, in order.</summary>
    public sealed class Path
    {
        readonly List<Vector3> _points;

        public Path(IEnumerable<Vector3> points) { _points = new List<Vector3>(points); }

        public int count { get { return _points.Count; } }
        public Vector3 this[int index] { get { return _points[index]; } }
    }

    public interface INeedPath
    {
        void ConsumePathResult(PathResult result);
    }

    public class BasicPathRequest
    {
        public Vector3 from;
        public Vector3 to;
        public INeedPath requester;
        public IUnitProperties requesterProperties;
        public PathFinderOptions pathFinderOptions;
        public float timeStamp;
    }

    public class PathResult
    {
        public PathResult(PathingStatus status, Path path, string errorInfo, BasicPathRequest originalRequest)
        {
            this.status = status; this.path = path; this.errorInfo = errorInfo; this.originalRequest = originalRequest;
        }

        public PathingStatus status { get; private set; }
        public Path path { get; private set; }
        public string errorInfo { get; private set; }
        public BasicPathRequest originalRequest { get; private set; }
    }

    /// <summary>Finds straight-line paths over the registered grids.</summary>
    public static class StraightLinePlanner
    {
        /// <summary>
        /// Apex Path searches the grid for a route around obstacles, but this stub only samples the
        /// straight line between the two points, stepping by half the smaller cell size. With cell
        /// sizes 1 and 2 and a 3-unit flat distance, the step is 0.5 and there are 6 samples. If a
        /// sample is off the grid or unwalkable, the path stops at the last walkable sample instead
        /// of going around it.
        /// </summary>
        public static PathResult Plan(BasicPathRequest request)
        {
            var mask = request.requesterProperties != null ? request.requesterProperties.attributes : AttributeMask.None;
            Vector3 from = request.from, to = request.to;
            var start = CellAt(from);
            if (start == null) return Fail(PathingStatus.NoCell, "The start " + from + " lies on no grid.", request);
            var end = CellAt(to);
            if (end == null) return Fail(PathingStatus.NoCell, "The destination " + to + " lies on no grid.", request);
            if (!start.IsWalkable(mask)) return Fail(PathingStatus.InvalidStart, "The start " + from + " is not walkable.", request);
            if (!end.IsWalkable(mask)) return Fail(PathingStatus.InvalidDestination, "The destination " + to + " is not walkable.", request);

            float step = Mathf.Min(start.grid.cellSize, end.grid.cellSize) * 0.5f;
            int steps = Mathf.Max(1, Mathf.CeilToInt(Grid.FlatDistance(from, to) / step));
            Vector3 lastWalkable = from;
            for (int i = 1; i <= steps; i++)
            {
                var p = Vector3.Lerp(from, to, (float)i / steps);
                var cell = CellAt(p);
                if (cell == null || !cell.IsWalkable(mask))
                {
                    if (i == 1) return Fail(PathingStatus.Incomplete, "The way from " + from + " is blocked at " + p + ".", request);
                    return new PathResult(PathingStatus.NotComplete, new Path(new[] { from, lastWalkable }), "The way to " + to + " is blocked at " + p + ".", request);
                }
                lastWalkable = p;
            }
            return new PathResult(PathingStatus.Complete, new Path(new[] { from, to }), null, request);
        }

        static Cell CellAt(Vector3 position)
        {
            var grid = GridManager.instance.GetGrid(position);
            return grid != null ? grid.GetCell(position) : null;
        }

        static PathResult Fail(PathingStatus status, string error, BasicPathRequest request)
        {
            return new PathResult(status, null, error, request);
        }
    }
}
