// Part of the engine's plain stand-in: GameObject (hierarchy, activation, components and their messages).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal GameObject parent;
        internal readonly List<GameObject> children = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        internal bool keepOnLoad;
        internal bool active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(new Transform());
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && !isPrefab && (parent is null || parent.activeInHierarchy);

        // Active ignoring the prefab flag: what the component searches look at (they work on prefabs too).
        bool activeChain => active && (parent is null || parent.activeChain);

        internal GameObject Root => parent is null ? this : parent.Root;

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            Refresh(was);
        }

        internal void Refresh(bool wasActive)
        {
            if (activeInHierarchy != wasActive)
            {
                (wasActive ? (Action<GameObject>)Deactivate : Activate)(this);
            }
        }

        // Awake (first time) then OnEnable, component by component, depth first over active objects.
        internal static void Activate(GameObject go)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!b.destroyed && go.activeInHierarchy)
                {
                    b.Wake();
                }
            }
            go.children.Where(c => c.activeInHierarchy).ToList().ForEach(Activate);
        }

        internal static void Deactivate(GameObject go)
        {
            go.components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Sleep());
            go.children.ToList().ForEach(Deactivate);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        internal void ReplaceTransform(Transform replacement)
        {
            var old = transform;
            replacement.go = this;
            replacement.CopyLocal(old);
            components[0] = replacement;
            old.destroyed = true;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (destroyed || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                throw new ArgumentException("Cannot add " + type + " to " + name);
            }
            foreach (var needed in type.GetCustomAttributes<RequireComponent>(true).SelectMany(r => r.types))
            {
                if (needed != null && GetComponent(needed) is null)
                {
                    AddComponent(needed);
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transform))
                {
                    ReplaceTransform((Transform)Activator.CreateInstance(type, true));
                }
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour b && activeInHierarchy)
            {
                b.Wake();
            }
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeChain)
            {
                Collect(found, includeInactive);
            }
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            found.AddRange(components.OfType<T>());
            foreach (var child in children)
            {
                if (includeInactive || child.active)
                {
                    child.Collect(found, includeInactive);
                }
            }
        }

        // OnDisable over the subtree, then OnDestroy for awoken components, then everything is marked destroyed.
        internal override void DestroyNow()
        {
            Deactivate(this);
            var all = Subtree().ToList();
            foreach (var b in all.SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.awoken).ToList())
            {
                if (!b.destroyed)
                {
                    b.Send("OnDestroy");
                }
            }
            foreach (var go in all)
            {
                go.components.ForEach(c => c.destroyed = true);
                go.destroyed = true;
            }
            parent?.children.Remove(this);
            parent = null;
        }

        IEnumerable<GameObject> Subtree() => children.SelectMany(c => c.Subtree()).Prepend(this);
    }
}
