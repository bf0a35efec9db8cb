using UnityEngine;

namespace ZalneLia.UI
{
    /// <summary>
    /// A panel whose content (view) is shown and hidden with SetActive.
    /// </summary>
    public class UIController : MonoBehaviour
    {
        /// <summary>
        /// The panel's content; the controller's own game object where left unset.
        /// </summary>
        public GameObject view;

        bool _shown;

        protected virtual void Awake()
        {
            if (view == null)
            {
                view = gameObject;
            }
        }

        /// <summary>
        /// Panels start closed, unless something showed them before their first frame (a parent
        /// panel showing its child lists).
        /// </summary>
        protected virtual void Start()
        {
            if (!_shown)
            {
                view.SetActive(false);
            }
        }

        /// <summary>
        /// Nothing to release here; panels that subscribe to static events unsubscribe in their
        /// overrides.
        /// </summary>
        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// animated is accepted for callers; these panels only show and hide.
        /// </summary>
        public virtual void ShowView(bool animated)
        {
            _shown = true;
            view.SetActive(true);
        }

        public virtual void HideView(bool animated)
        {
            view.SetActive(false);
        }
    }
}
