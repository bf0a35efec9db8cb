/*
 * Finds shortest paths with A* on the grid of the shared finder. Moves go up, down, left and right
 * at cost 1 each, and Manhattan distance is the heuristic. Awake makes this component shared and
 * clears a static cache of found paths. Later requests for the same start and goal get the same
 * AStarPath object back. Failed searches are not cached. Grid changes are seen only after
 * InvalidateCache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalneLia.AStar
{
    public class AStarFinder : MonoBehaviour
    {
        public static AStarFinder shared;

        public AStarGrid grid;

        // Found paths keyed by (from.x, from.y, to.x, to.y).
        static readonly Dictionary<(int, int, int, int), AStarPath> _cache = new Dictionary<(int, int, int, int), AStarPath>();
        static readonly int[] dx = { 1, -1, 0, 0 }, dy = { 0, 0, 1, -1 };

        void Awake()
        {
            shared = this;
            InvalidateCache();
        }

        public static void InvalidateCache()
        {
            _cache.Clear();
        }

        public AStarPath FindPath(Vector2Int from, Vector2Int to)
        {
            var key = (from.x, from.y, to.x, to.y);
            AStarPath path;
            if (_cache.TryGetValue(key, out path))
            { return path; }

            // The start may be occupied (e.g. inside a building); the goal must be free.
            if (!grid.Contains(from) || !grid.IsFree(to))
            { return null; }

            // Cells are indexed row by row: on a 20-wide grid, cell (3, 2) is 2 * 20 + 3 = 43.
            int w = grid.size.x, n = w * grid.size.y;
            int start = from.y * w + from.x, goal = to.y * w + to.x;
            int[] cost = new int[n], parent = new int[n];
            bool[] closed = new bool[n];
            Array.Fill(cost, int.MaxValue);
            cost[start] = 0;
            parent[start] = -1;

            // Entries (f, h, cell); stale duplicates are skipped once the cell is closed.
            var open = new SortedSet<(int, int, int)> { (0, 0, start) };
            while (open.Count > 0)
            {
                int c = open.Min.Item3;
                open.Remove(open.Min);
                if (closed[c])
                { continue; }
                closed[c] = true;

                if (c == goal)
                {
                    var cells = new List<Vector2Int>();
                    // Walks parent links back from the goal; the start cell is the first waypoint
                    // and the goal the last.
                    for (int i = goal; i != -1; i = parent[i])
                    { cells.Insert(0, new Vector2Int(i % w, i / w)); }
                    path = new AStarPath(cells.ToArray());
                    _cache[key] = path;
                    return path;
                }

                for (int k = 0; k < 4; k++)
                {
                    Vector2Int next = new Vector2Int(c % w + dx[k], c / w + dy[k]);
                    int ni = next.y * w + next.x;
                    // IsFree rejects off-grid cells first. ni is computed before that check, but
                    // closed[ni] is read only for cells on the grid.
                    if (!grid.IsFree(next) || closed[ni] || cost[c] + 1 >= cost[ni])
                    { continue; }
                    cost[ni] = cost[c] + 1;
                    parent[ni] = c;
                    int h = Math.Abs(next.x - to.x) + Math.Abs(next.y - to.y);
                    open.Add((cost[ni] + h, h, ni));
                }
            }

            return null;
        }
    }
}
