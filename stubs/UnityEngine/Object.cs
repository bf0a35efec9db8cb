// Part of the engine's plain stand-in: Object (live registry, destroyed objects equal null, Destroy, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        // Every object in creation order; destroyed ones are dropped lazily.
        internal static readonly List<Object> live = new List<Object>();
        static readonly List<Object> pending = new List<Object>();
        internal bool destroyed;
        bool destroyPending;
        string objectName = "";

        public Object()
        {
            live.Add(this);
        }

        // A component's name is its GameObject's.
        internal virtual Object NameHolder => this;

        public string name
        {
            get { return NameHolder.objectName; }
            set { NameHolder.objectName = value; }
        }

        public HideFlags hideFlags { get; set; }

        internal static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj) && !obj.destroyPending)
            {
                obj.destroyPending = true;
                pending.Add(obj);
            }
        }

        internal static void FlushDestroys()
        {
            while (pending.Count > 0)
            {
                var batch = pending.ToArray();
                pending.Clear();
                foreach (var o in batch)
                {
                    if (!o.destroyed)
                    {
                        o.DestroyNow();
                    }
                }
            }
            live.RemoveAll(o => o.destroyed);
        }

        internal virtual void DestroyNow() => destroyed = true;

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (!IsNull(go))
            {
                // For a child object this silently marks its root; Unity warns that
                // DontDestroyOnLoad works only for root GameObjects and components on them.
                go.Root.keepOnLoad = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, default, default);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Cloner.Clone(original, null, true, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Cloner.Clone(original, parent, true, position, rotation);

        internal Object ShallowCopy()
        {
            var copy = (Object)MemberwiseClone();
            copy.destroyPending = false;
            live.Add(copy);
            return copy;
        }
    }

    // Instantiate: mirrors the GameObject tree, then copies serialized fields, pointing references into the tree at the copy.
    internal static class Cloner
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>();
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                if (!(original is ScriptableObject))
                {
                    return original.ShallowCopy();
                }
                var asset = (ScriptableObject)Activator.CreateInstance(original.GetType(), true);
                map[original] = asset;
                CopyFields(original, asset, typeof(ScriptableObject), map);
                asset.name = original.name;
                asset.Wake();
                return asset;
            }
            var root = Mirror(source, null, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, typeof(Component), map);
                }
            }
            if (!(parent is null))
            {
                root.parent = parent.gameObject;
                parent.gameObject.children.Add(root);
            }
            if (placed)
            {
                root.transform.position = position;
                root.transform.localRotation = rotation;
            }
            else if (parent is null)
            {
                root.transform.localPosition = source.transform.position;
            }
            root.isPrefab = false;
            if (root.activeInHierarchy)
            {
                GameObject.Activate(root);
            }
            return map[original];
        }

        // The copy's root is flagged as a prefab (so nothing gets messages) until it is complete.
        static GameObject Mirror(GameObject source, GameObject parent, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name unchanged; Unity appends "(Clone)" to the name of
            // an instantiated object.
            var go = new GameObject(source.name);
            go.active = source.active;
            go.isPrefab = parent is null;
            if (!(parent is null))
            {
                go.parent = parent;
                parent.children.Add(go);
            }
            if (source.transform is RectTransform rect)
            {
                go.ReplaceTransform(new RectTransform { sizeDelta = rect.sizeDelta });
            }
            go.transform.CopyLocal(source.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            for (int i = 1; i < source.components.Count; i++)
            {
                var c = (Component)Activator.CreateInstance(source.components[i].GetType(), true);
                go.Attach(c);
                map[source.components[i]] = c;
            }
            source.children.ForEach(child => Mirror(child, go, map));
            return go;
        }

        // Serialized: public or [SerializeField], not [NonSerialized], not readonly; declared below stop.
        internal static void CopyFields(object from, object to, Type stop, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != stop && type != typeof(object); type = type.BaseType)
            {
                foreach (var f in type.GetFields(All | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        && TryCopy(f.GetValue(from), f.FieldType, map, out object value))
                    {
                        f.SetValue(to, value);
                    }
                }
            }
        }

        static bool Copyable(Type t)
        {
            // Any struct is copied whole here, whether or not it is [Serializable], and Object
            // references inside it are not remapped to the copy; Unity serializes only
            // [Serializable] custom structs and remaps the references inside them.
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return (!t.IsArray || t.GetArrayRank() == 1) && Copyable(t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]);
            }
            // UnityEvent fields are left uncopied here, so a clone keeps whatever its constructor
            // set; Unity serializes UnityEvent fields, so Instantiate copies their persistent
            // listeners.
            return t.IsClass && !t.IsAbstract && t != typeof(object) && (t.Attributes & TypeAttributes.Serializable) != 0
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t)
                && !typeof(UnityEvent).IsAssignableFrom(t);
        }

        // Values are copied, Objects remapped, arrays/lists and [Serializable] classes copied deeply; false = left alone.
        static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object result)
        {
            result = value;
            // A null field of array, list or [Serializable] class type stays null in the copy;
            // Unity's serializer does not keep null for such fields and gives the copy a fresh,
            // empty instance.
            if (!Copyable(type) || value == null || type.IsValueType || type == typeof(string))
            {
                return Copyable(type);
            }
            if (value is Object o)
            {
                result = map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            else if (value is IList list)
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var copy = type.IsArray ? Array.CreateInstance(element, list.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < list.Count; i++)
                {
                    TryCopy(list[i], element, map, out object item);
                    if (type.IsArray)
                    {
                        copy[i] = item;
                    }
                    else
                    {
                        copy.Add(item);
                    }
                }
                result = copy;
            }
            else
            {
                var runtime = value.GetType();
                result = runtime.GetConstructor(All, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(runtime, true)
                    : RuntimeHelpers.GetUninitializedObject(runtime);
                CopyFields(value, result, typeof(object), map);
            }
            return true;
        }
    }
}
