using System.Collections.Generic;
using UnityEngine;

namespace ZalneLia.UI
{
    /// <summary>
    /// Prepares and fills the cells of a list: Preprocess maps an item to null to leave it out.
    /// </summary>
    public interface IDataHandler<T>
    {
        T Preprocess(T data);
        void Handle(T data, GameObject go);
    }

    /// <summary>
    /// A panel listing one cell per item of its data source.
    /// </summary>
    public class UIListController<T> : UIController
    {
        public IDataSource<T> dataSource;
        public IDataHandler<T> dataHandler;
        public GameObject cellPrefab;
        /// <summary>
        /// Where the cells go; the view's transform where left unset.
        /// </summary>
        public Transform content;

        readonly List<GameObject> _cells = new List<GameObject>();

        protected override void Awake()
        {
            base.Awake();
            if (content == null)
            {
                content = view.transform;
            }
        }

        protected override void OnDestroy()
        {
            // The cells may sit outside this object's children.
            DePopulate();
            base.OnDestroy();
        }

        /// <summary>
        /// Adds one cell per item; null items and items Preprocess maps to null get none. A list
        /// without a source or handler yet stays empty.
        /// </summary>
        public void Populate()
        {
            if (dataSource == null || dataHandler == null)
            {
                return;
            }

            foreach (T item in dataSource.EnumerableData())
            {
                if (IsNull(item))
                {
                    continue;
                }

                T data = dataHandler.Preprocess(item);
                if (IsNull(data))
                {
                    continue;
                }

                GameObject cell = Instantiate(cellPrefab, content);
                _cells.Add(cell);
                dataHandler.Handle(data, cell);
            }
        }

        public void DePopulate()
        {
            foreach (GameObject cell in _cells)
            {
                if (cell != null)
                {
                    Destroy(cell);
                }
            }
            _cells.Clear();
        }

        public override void ShowView(bool animated)
        {
            DePopulate();
            Populate();
            base.ShowView(animated);
        }

        public override void HideView(bool animated)
        {
            DePopulate();
            base.HideView(animated);
        }

        // Destroyed engine objects count as null too.
        static bool IsNull(T item)
        {
            return item is Object obj ? obj == null : item == null;
        }
    }
}
