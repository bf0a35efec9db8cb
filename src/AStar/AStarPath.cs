/*
 * An ordered list of grid cells to walk through; the waypoints array is never null.
 */
using System;
using UnityEngine;

namespace ZalneLia.AStar
{
    [Serializable]
    public class AStarPath
    {
        public Vector2Int[] waypoints;

        public AStarPath(Vector2Int[] waypoints)
        {
            this.waypoints = waypoints ?? new Vector2Int[0];
        }

        public int Count
        {
            get { return waypoints.Length; }
        }

        public Vector2Int this[int i]
        {
            get { return waypoints[i]; }
        }

        /// <summary>
        /// Joins two paths by copying both arrays, with a null side counted as empty. A cell where
        /// a ends and b starts appears twice.
        /// </summary>
        public static AStarPath operator +(AStarPath a, AStarPath b)
        {
            Vector2Int[] wa = a == null ? new Vector2Int[0] : a.waypoints;
            Vector2Int[] wb = b == null ? new Vector2Int[0] : b.waypoints;
            Vector2Int[] all = new Vector2Int[wa.Length + wb.Length];
            wa.CopyTo(all, 0);
            wb.CopyTo(all, wa.Length);
            return new AStarPath(all);
        }
    }
}
