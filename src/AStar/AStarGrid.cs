/*
 * A rectangle of cells, each with an occupied flag, plus conversions between cells and world
 * positions in the x/z plane. origin is the world corner of cell (0, 0), and cellSize is a cell's
 * edge length.
 */
using System;
using UnityEngine;

namespace ZalneLia.AStar
{
    [Serializable]
    public class AStarGrid
    {
        public Vector2Int size;
        public float cellSize = 1f;
        public Vector3 origin;

        // Occupancy, row by row (index = y * size.x + x); sized lazily from size.
        [SerializeField]
        bool[] occupied;

        public bool this[int x, int y]
        {
            // The indexer throws for off-grid cells, while IsFree simply returns false for them.
            get { return Cells()[Index(x, y)]; }
            set { Cells()[Index(x, y)] = value; }
        }

        public bool Contains(Vector2Int cell)
        {
            return cell.x >= 0 && cell.y >= 0 && cell.x < size.x && cell.y < size.y;
        }

        public bool IsFree(Vector2Int cell)
        {
            return Contains(cell) && !Cells()[cell.y * size.x + cell.x];
        }

        public Vector3 GlobalPosition(Vector2Int cell)
        {
            // Returns the cell's centre: cell (3, 4) with cellSize 1 and zero origin gives (3.5,
            // 0, 4.5).
            return origin + new Vector3((cell.x + 0.5f) * cellSize, 0f, (cell.y + 0.5f) * cellSize);
        }

        public Vector3 GlobalPosition(Vector2Int position, Vector2Int size)
        {
            return origin + new Vector3((position.x + size.x / 2f) * cellSize, 0f, (position.y + size.y / 2f) * cellSize);
        }

        public Vector2Int CellPosition(Vector3 p)
        {
            // Floors, so x = -0.2 gives cell -1, which is off the grid.
            return new Vector2Int(Mathf.FloorToInt((p.x - origin.x) / cellSize), Mathf.FloorToInt((p.z - origin.z) / cellSize));
        }

        public Vector2Int CellPositionOfRect(Vector3 centre, Vector2Int size)
        {
            // Half-up rounding to the nearest whole lowest cell.
            float x = (centre.x - origin.x) / cellSize - size.x / 2f;
            float y = (centre.z - origin.z) / cellSize - size.y / 2f;
            // Inverse of the rect GlobalPosition: centre 15 with size 2 gives 15 - 1 + 0.5,
            // floored to 14.
            return new Vector2Int(Mathf.FloorToInt(x + 0.5f), Mathf.FloorToInt(y + 0.5f));
        }

        int Index(int x, int y)
        {
            if (x < 0 || y < 0 || x >= size.x || y >= size.y)
            { throw new IndexOutOfRangeException("Cell off the grid"); }
            return y * size.x + x;
        }

        bool[] Cells()
        {
            int n = Math.Max(0, size.x) * Math.Max(0, size.y);
            // A change of size replaces the array, so every cell becomes free again.
            if (occupied == null || occupied.Length != n)
            { occupied = new bool[n]; }
            return occupied;
        }
    }
}
