// Stand-in for Unity: UnityEngine.UI, UnityEngine.EventSystems and UnityEngine.Events, as far as the
// game's scripts and the host's wiring use them. The host's Click, Hover and Leave drive them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (Action call in listeners.ToArray())
                call();
        }
    }

    public class UnityEvent<T>
    {
        readonly List<Action<T>> listeners = new List<Action<T>>();

        public void AddListener(Action<T> call) { listeners.Add(call); }

        public void Invoke(T value)
        {
            foreach (Action<T> call in listeners.ToArray())
                call(value);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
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
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Behaviour
    {
        bool on;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        /// <summary>A change raises onValueChanged.</summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                    return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class GraphicRaycaster : Behaviour
    {
        /// <summary>Gives the host's pointer target when it lies under this raycaster's object.</summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            // Pointer position and raycastTarget are ignored here. Unity's raycaster hits only
            // graphics under the pointer that have raycastTarget set.
            for (Transform t = Engine.pointerTarget?.transform; t != null; t = t.parent)
                if (t.gameObject == gameObject)
                {
                    resultAppendList.Add(new RaycastResult { gameObject = Engine.pointerTarget });
                    return;
                }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }

    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

    public class EventSystem : Behaviour { }

    public class PointerEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    /// <summary>Pointer enter and exit callbacks, for the host's wiring.</summary>
    public class EventTrigger : Behaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public UnityEvent pointerEnter = new UnityEvent();
        public UnityEvent pointerExit = new UnityEvent();

        public void OnPointerEnter(PointerEventData eventData) { pointerEnter.Invoke(); }

        public void OnPointerExit(PointerEventData eventData) { pointerExit.Invoke(); }
    }
}
