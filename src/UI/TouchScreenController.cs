using System;
using UnityEngine;

namespace ZalneLia.UI
{
    /// <summary>
    /// Turns a tap on the world into OnTap and moves the selection to the ISelectable tapped.
    /// </summary>
    public class TouchScreenController : MonoBehaviour
    {
        public class TapEventArgs : EventArgs
        {
            public Vector3 point;
        }

        /// <summary>
        /// Raised with a TapEventArgs holding the world point hit.
        /// </summary>
        public static event EventHandler OnTap;

        ISelectable _selected;

        void Update()
        {
            if (!Input.GetMouseButtonDown(0))
            {
                return;
            }

            Camera cam = Camera.main;
            if (cam == null)
            {
                return;
            }

            Ray ray = cam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (!Physics.Raycast(ray, out hit))
            {
                return;
            }

            Vector3 point = hit.point;
            OnTap?.Invoke(this, new TapEventArgs { point = point });

            if (IsAlive(_selected))
            {
                _selected.Deselect(point);
            }

            _selected = hit.collider.GetComponent<ISelectable>();
            if (IsAlive(_selected))
            {
                _selected.Select(point);
            }
        }

        // A destroyed component compares equal to null only as an engine object.
        static bool IsAlive(ISelectable selectable)
        {
            return selectable is UnityEngine.Object obj ? obj != null : selectable != null;
        }
    }
}
