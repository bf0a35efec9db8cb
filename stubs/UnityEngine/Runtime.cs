// Part of the engine's plain stand-in: Time, Application, Debug, Resources, assets (ScriptableObject, Sprite, TextAsset) and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float timeScale { get; set; } = 1f;
    }

    public static class Application
    {
        static string dataPath;

        /// <summary>
        /// Unity's Application.isPlaying is read-only; this stub lets tests set it.
        /// </summary>
        public static bool isPlaying { get; set; } = true;

        // Created on first use when missing.
        public static string persistentDataPath
        {
            // Unity's persistentDataPath is read-only and chosen by the platform. This stub
            // accepts any path through its setter. When none is set, it falls back to a ZalneLia
            // folder under the system temp path and creates that folder on every read.
            get
            {
                var path = dataPath ?? Path.Combine(Path.GetTempPath(), "ZalneLia");
                Directory.CreateDirectory(path);
                return path;
            }
            set { dataPath = value; }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine("[Log] " + message);

        public static void LogWarning(object message) => Console.Error.WriteLine("[Warning] " + message);

        public static void LogError(object message) => Console.Error.WriteLine("[Error] " + message);
    }

    public static class Resources
    {
        // All live objects of the type: scene objects, prefabs, inactive ones and assets.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.live.OfType<T>().Where(o => !o.destroyed).ToArray();

        public static Object[] FindObjectsOfTypeAll(Type type) => Object.live.Where(o => !o.destroyed && type.IsInstanceOfType(o)).ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.Wake();
            return instance;
        }

        internal void Wake()
        {
            Messages.Send(this, "Awake", typeof(ScriptableObject));
            Messages.Send(this, "OnEnable", typeof(ScriptableObject));
        }

        internal override void DestroyNow()
        {
            Messages.Send(this, "OnDisable", typeof(ScriptableObject));
            Messages.Send(this, "OnDestroy", typeof(ScriptableObject));
            destroyed = true;
        }
    }

    // A blank image placeholder.
    public sealed class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        readonly string content;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            content = text;
        }

        public string text => content;

        public override string ToString() => content;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        public RequireComponent(params Type[] types)
        {
            this.types = types;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
    }
}

namespace UnityEngine.Assertions
{
    // The scripts only import this namespace.
    public static class Assert
    {
    }
}
