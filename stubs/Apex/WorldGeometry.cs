// Stand-in for Apex Path (Apex.WorldGeometry): flat walkable grids of square cells on the XZ plane, the grid registry and nearest-walkable-cell queries.
using System;
using System.Collections.Generic;
using Apex.Common;
using Apex.Units;
using UnityEngine;

namespace Apex.WorldGeometry
{
    /// <summary>How a unit may climb or drop; the flat grids of this stand-in have no heights, so it holds nothing.</summary>
    [Serializable]
    public struct HeightNavigationCapabilities { }

    /// <summary>One square of a grid. Walkable unless blocked or it requires attributes the unit lacks.</summary>
    public sealed class Cell
    {
        public readonly IGrid grid;
        public readonly int x, z;
        public bool blocked;
        public AttributeMask requiredAttributes;

        internal Cell(IGrid grid, int x, int z, Vector3 position)
        {
            this.grid = grid; this.x = x; this.z = z; this.position = position;
        }

        /// <summary>The centre of the cell, at the grid's height.</summary>
        public Vector3 position { get; private set; }

        public bool IsWalkable(AttributeMask unitAttributes)
        {
            return !blocked && (unitAttributes & requiredAttributes) == requiredAttributes;
        }
    }

    public interface IGrid
    {
        float cellSize { get; }
        bool Contains(Vector3 position);
        /// <summary>The cell under the position, or null outside the grid.</summary>
        Cell GetCell(Vector3 position);
        /// <summary>
        /// The walkable cell nearest to position (in rings of cells, at most maxCellDistance away); among cells of the same
        /// ring the one closest to destination. requireWalkableFromPosition: only cells reachable in a straight walkable line.
        /// </summary>
        Cell GetNearestWalkableCell(Vector3 position, Vector3 destination, bool requireWalkableFromPosition, int maxCellDistance, IUnitProperties unitProps);
    }

    /// <summary>A flat grid of sizeX by sizeZ cells centred on a point.</summary>
    public class Grid : IGrid
    {
        readonly Cell[] _cells;
        readonly Vector3 _min;
        readonly int _sizeX, _sizeZ;
        readonly float _cellSize;

        public Grid(Vector3 center, int sizeX, int sizeZ, float cellSize)
        {
            if (sizeX <= 0 || sizeZ <= 0 || cellSize <= 0f) throw new ArgumentException("A grid needs a positive size and cell size.");
            _sizeX = sizeX; _sizeZ = sizeZ; _cellSize = cellSize;
            _min = new Vector3(center.x - sizeX * cellSize * 0.5f, center.y, center.z - sizeZ * cellSize * 0.5f);
            _cells = new Cell[sizeX * sizeZ];
            for (int z = 0; z < sizeZ; z++)
                for (int x = 0; x < sizeX; x++)
                    _cells[z * sizeX + x] = new Cell(this, x, z, new Vector3(_min.x + (x + 0.5f) * cellSize, _min.y, _min.z + (z + 0.5f) * cellSize));
        }

        public float cellSize { get { return _cellSize; } }
        public int sizeX { get { return _sizeX; } }
        public int sizeZ { get { return _sizeZ; } }

        int IndexX(Vector3 p) { return Mathf.FloorToInt((p.x - _min.x) / _cellSize); }
        int IndexZ(Vector3 p) { return Mathf.FloorToInt((p.z - _min.z) / _cellSize); }
        bool InRange(int x, int z) { return x >= 0 && x < _sizeX && z >= 0 && z < _sizeZ; }

        public bool Contains(Vector3 position) { return InRange(IndexX(position), IndexZ(position)); }

        public Cell GetCell(Vector3 position)
        {
            int x = IndexX(position), z = IndexZ(position);
            return InRange(x, z) ? _cells[z * _sizeX + x] : null;
        }

        public Cell GetNearestWalkableCell(Vector3 position, Vector3 destination, bool requireWalkableFromPosition, int maxCellDistance, IUnitProperties unitProps)
        {
            var mask = unitProps != null ? unitProps.attributes : AttributeMask.None;
            int cx = IndexX(position), cz = IndexZ(position);
            // Beyond this ring no cell of the grid is left.
            int farthest = Math.Max(Math.Max(Math.Abs(cx), Math.Abs(cx - _sizeX + 1)), Math.Max(Math.Abs(cz), Math.Abs(cz - _sizeZ + 1)));
            for (int d = 0; d <= Math.Min(maxCellDistance, farthest); d++)
            {
                Cell best = null;
                float bestDist = float.MaxValue;
                int z0 = Math.Max(0, cz - d), z1 = Math.Min(_sizeZ - 1, cz + d);
                int x0 = Math.Max(0, cx - d), x1 = Math.Min(_sizeX - 1, cx + d);
                for (int z = z0; z <= z1; z++)
                    for (int x = x0; x <= x1; x++)
                    {
                        if (Math.Max(Math.Abs(x - cx), Math.Abs(z - cz)) != d) continue;
                        var cell = _cells[z * _sizeX + x];
                        if (!cell.IsWalkable(mask)) continue;
                        if (requireWalkableFromPosition && !IsLineWalkable(position, cell.position, mask)) continue;
                        float dist = FlatDistance(cell.position, destination);
                        if (dist < bestDist) { bestDist = dist; best = cell; }
                    }
                if (best != null) return best;
            }
            return null;
        }

        /// <summary>Whether every cell along the straight line between the points is in this grid and walkable.</summary>
        public bool IsLineWalkable(Vector3 from, Vector3 to, AttributeMask unitAttributes)
        {
            float length = FlatDistance(from, to);
            int steps = Mathf.Max(1, Mathf.CeilToInt(length / (_cellSize * 0.5f)));
            for (int i = 0; i <= steps; i++)
            {
                var cell = GetCell(Vector3.Lerp(from, to, (float)i / steps));
                if (cell == null || !cell.IsWalkable(unitAttributes)) return false;
            }
            return true;
        }

        internal static float FlatDistance(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x, dz = a.z - b.z;
            return Mathf.Sqrt(dx * dx + dz * dz);
        }
    }

    /// <summary>All grids in play; a grid is found by the position it covers.</summary>
    public sealed class GridManager
    {
        static readonly GridManager _instance = new GridManager();
        readonly List<IGrid> _grids = new List<IGrid>();

        public static GridManager instance { get { return _instance; } }

        public void RegisterGrid(IGrid grid) { if (grid != null && !_grids.Contains(grid)) _grids.Add(grid); }
        public void UnregisterGrid(IGrid grid) { _grids.Remove(grid); }

        /// <summary>The first registered grid that covers the position, or null.</summary>
        public IGrid GetGrid(Vector3 position)
        {
            foreach (var g in _grids) if (g.Contains(position)) return g;
            return null;
        }
    }

    /// <summary>The grid of a scene: built at the object's position and registered while the component is enabled.</summary>
    public class GridComponent : MonoBehaviour
    {
        public int sizeX = 100;
        public int sizeZ = 20;
        public float cellSize = 1f;

        public Grid grid { get; private set; }

        void OnEnable()
        {
            grid = new Grid(transform.position, sizeX, sizeZ, cellSize);
            GridManager.instance.RegisterGrid(grid);
        }

        void OnDisable()
        {
            GridManager.instance.UnregisterGrid(grid);
        }
    }
}
