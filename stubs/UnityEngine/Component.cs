// Part of the engine's plain stand-in: Component, Behaviour, MonoBehaviour (messages by reflection), Transform, RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;

        public Transform transform => go?.transform;

        internal override Object NameHolder => go ?? (Object)this;

        public Component GetComponent(Type type) => go.GetComponent(type);

        public T GetComponent<T>() => go.GetComponent<T>();

        public T[] GetComponents<T>() => go.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        internal override void DestroyNow()
        {
            if (this is Transform)
            {
                Debug.LogError("Destroy the GameObject, not its Transform.");
                return;
            }
            if (this is MonoBehaviour b)
            {
                b.Sleep();
                if (b.awoken)
                {
                    b.Send("OnDestroy");
                }
            }
            go.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                enabledFlag = value;
                if (this is MonoBehaviour b && isActiveAndEnabled)
                {
                    b.Wake();
                }
                else
                {
                    (this as MonoBehaviour)?.Sleep();
                }
            }
        }

        public bool isActiveAndEnabled => enabledFlag && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableSent;

        internal void Send(string message) => Messages.Send(this, message, typeof(MonoBehaviour));

        // Called while the object is active in hierarchy.
        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (enabled && !enableSent && !destroyed && go.activeInHierarchy)
            {
                enableSent = true;
                Send("OnEnable");
            }
        }

        internal void Sleep()
        {
            if (enableSent)
            {
                enableSent = false;
                Send("OnDisable");
            }
        }
    }

    // Finds a message on the most derived type that declares it (parameterless, any visibility) and calls it.
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static void Send(object target, string message, Type stop)
        {
            var key = (target.GetType(), message);
            if (!cache.TryGetValue(key, out MethodInfo method))
            {
                for (var t = key.Item1; method == null && t != null && t != stop; t = t.BaseType)
                {
                    method = t.GetMethod(message, Flags, null, Type.EmptyTypes, null);
                }
                cache[key] = method;
            }
            // An exception thrown by the message reaches the caller here, unwrapped; Unity instead
            // logs exceptions from script messages and carries on.
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    // Hierarchy lives in GameObject; rotation and scale do not propagate to children.
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get { return parent is null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent is null ? value : value - parent.position; }
        }

        public Quaternion rotation
        {
            get { return localRotation; }
            set { localRotation = value; }
        }

        public Transform parent
        {
            get { return go.parent?.transform; }
            set { SetParent(value, true); }
        }

        public int childCount => go.children.Count;

        public Transform GetChild(int index) => go.children[index].transform;

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var target = parent?.go;
            for (var g = target; !(g is null); g = g.parent)
            {
                if (ReferenceEquals(g, go))
                {
                    throw new InvalidOperationException("Cannot parent a transform under itself.");
                }
            }
            var world = position;
            bool wasActive = go.activeInHierarchy;
            go.parent?.children.Remove(go);
            go.parent = target;
            target?.children.Add(go);
            if (worldPositionStays)
            {
                position = world;
            }
            go.Refresh(wasActive);
        }

        public IEnumerator GetEnumerator()
        {
            foreach (var child in go.children.ToArray())
            {
                yield return child.transform;
            }
        }

        internal void CopyLocal(Transform from)
        {
            localPosition = from.localPosition;
            localRotation = from.localRotation;
            localScale = from.localScale;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}
