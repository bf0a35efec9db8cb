// Part of the engine's plain stand-in: Input, top-down Camera, rays against box colliders, Collider, Renderer, Animator.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        internal static bool pressed;

        public static Vector3 mousePosition { get; internal set; }

        // True for button 0 during the frame a tap was made.
        public static bool GetMouseButtonDown(int button) => button == 0 && pressed;
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return Object.live.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.isActiveAndEnabled); }
        }

        // Orthographic, looking straight down: screen (x, y) is world (x, z) offset by the camera position.
        public Ray ScreenPointToRay(Vector3 position)
        {
            var p = transform.position;
            return new Ray(new Vector3(p.x + position.x, p.y, p.z + position.y), Vector3.down);
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;

        public Transform transform => collider is null ? null : collider.transform;
    }

    public static class Physics
    {
        // Nearest enabled, active box collider as an axis-aligned box (rotation and scale ignored).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
        {
            hitInfo = default;
            bool hit = false;
            foreach (var o in Object.live)
            {
                if (!(o is BoxCollider box) || box.destroyed || !box.enabled || !box.gameObject.activeInHierarchy)
                {
                    continue;
                }
                var centre = box.transform.position + box.center;
                var extents = box.size * 0.5f;
                if (Enter(ray, centre - extents, centre + extents, out float t) && t <= maxDistance)
                {
                    maxDistance = t;
                    hit = true;
                    hitInfo = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = box };
                }
            }
            return hit;
        }

        static bool Enter(Ray ray, Vector3 min, Vector3 max, out float near)
        {
            near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < min[i] || o > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            // A ray starting inside a box does not hit it.
            return near <= far && near >= 0f;
        }
    }

    // Serialized state as public fields, so Instantiate copies it.
    public class Collider : Component
    {
        public bool enabled = true;
    }

    [Serializable]
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class Animator : Behaviour
    {
    }
}
