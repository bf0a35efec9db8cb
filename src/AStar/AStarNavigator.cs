/*
 * Moves its object along an AStarPath at speed world units per second, a little on each Update.
 * RequestNavigation gets a route from AStarFinder.shared, lets modifier rewrite it, and restarts
 * from the first waypoint. The start callback fires on the next Update. The end callback fires
 * once the last waypoint is reached, after which currentPath is null.
 */
using System;
using UnityEngine;

namespace ZalneLia.AStar
{
    public class AStarNavigator : MonoBehaviour
    {
        public float speed = 4f;
        public AStarPath currentPath;
        public int currentWaypointIndex;

        [NonSerialized]
        public Action callbackNavigationDidStart;
        [NonSerialized]
        public Action callbackNavigationDidEnd;

        bool _walking;
        bool _pendingStart;

        public void RequestNavigation(Vector2Int origin, Vector2Int destination, Func<AStarPath, AStarPath> modifier)
        {
            AStarPath path = AStarFinder.shared.FindPath(origin, destination);
            if (path != null && modifier != null)
            { path = modifier(path); }

            // No route: any current walk stops and no callbacks run.
            currentPath = path;
            currentWaypointIndex = 0;
            _walking = path != null;
            _pendingStart = path != null;
        }

        public void ContinueNavigation()
        {
            // Resumes from currentWaypointIndex without firing the start callback again.
            _walking = currentPath != null;
            _pendingStart = false;
        }

        void Update()
        {
            if (_walking && _pendingStart)
            {
                _pendingStart = false;
                // Fires even on a frame with zero deltaTime, before any movement.
                callbackNavigationDidStart?.Invoke();
            }

            // This frame's distance budget: speed 4 with deltaTime 0.5 gives 2 units, enough to
            // pass several waypoints in one frame.
            float left = speed * Time.deltaTime;
            if (!_walking || currentPath == null || left <= 0f)
            { return; }

            AStarGrid grid = AStarFinder.shared.grid;
            Vector3 pos = transform.position;
            while (currentWaypointIndex < currentPath.Count)
            {
                Vector3 target = grid.GlobalPosition(currentPath[currentWaypointIndex]);
                float d = Vector3.Distance(pos, target);
                // Small tolerance absorbs float drift at waypoints.
                if (d > left + 1e-4f)
                {
                    pos = Vector3.MoveTowards(pos, target, left);
                    break;
                }
                pos = target;
                left = Math.Max(0f, left - d);
                currentWaypointIndex++;
            }
            transform.position = pos;

            // A path with no waypoints ends on the first Update that has a positive budget.
            if (currentWaypointIndex >= currentPath.Count)
            {
                currentPath = null;
                _walking = false;
                callbackNavigationDidEnd?.Invoke();
            }
        }
    }
}
