using UnityEngine;

namespace ZalneLia.UI
{
    /// <summary>
    /// Colours shared by the panels.
    /// </summary>
    public class Theme : MonoBehaviour
    {
        public static Theme Shared;

        public Color acceptColor = Color.green;
        public Color rejectColor = Color.red;

        void Awake()
        {
            Shared = this;
        }
    }
}
