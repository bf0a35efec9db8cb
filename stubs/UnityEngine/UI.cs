// Part of the engine's plain stand-in: UI graphics and buttons, UnityEvent/UnityAction, the EventSystems namespace.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    // Serialized state as public fields, so Instantiate copies it.
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;

        // UnityEvent is not copied by Instantiate: each copy keeps its own fresh event.
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveListener(UnityAction call) => listeners.RemoveAll(l => l.Equals(call));

        public void RemoveAllListeners() => listeners.Clear();

        // Listeners added or removed during the call take effect next time.
        public void Invoke()
        {
            foreach (var listener in listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    // The scripts only import this namespace.
    public class EventSystem
    {
    }
}
