// Stand-in for UnityEngine.EventSystems: pointer and drag events sent to the handlers on an
// object as a finger would send them, and EventTrigger.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem instance;
        public static EventSystem current
        {
            get
            {
                // Unity's EventSystem.current is null when no event system is enabled, but this
                // stub finds one in the scene or creates a new EventSystem object.
                if (instance == null) instance = FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                return instance;
            }
        }
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>
        /// Unity also sends deselect and select events to the old and new objects, but this stub
        /// only records the selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { currentSelectedGameObject = selected; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public GameObject pointerPress { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

    /// <summary>
    /// Unity's EventTrigger handles every EventTriggerType, but this stub implements only the six
    /// pointer and drag handlers, so entries of other types never fire.
    /// </summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData data)
        {
            foreach (var e in triggers.ToArray()) if (e.eventID == id) e.callback.Invoke(data);
        }
        public virtual void OnPointerDown(PointerEventData d) => Execute(EventTriggerType.PointerDown, d);
        public virtual void OnPointerUp(PointerEventData d) => Execute(EventTriggerType.PointerUp, d);
        public virtual void OnPointerClick(PointerEventData d) => Execute(EventTriggerType.PointerClick, d);
        public virtual void OnBeginDrag(PointerEventData d) => Execute(EventTriggerType.BeginDrag, d);
        public virtual void OnDrag(PointerEventData d) => Execute(EventTriggerType.Drag, d);
        public virtual void OnEndDrag(PointerEventData d) => Execute(EventTriggerType.EndDrag, d);
    }

    /// <summary>What a finger does to an object: the pointer handlers on it (or, for the click, on the
    /// nearest parent that has one), as Unity's input module sends them. Used by the player and tests.</summary>
    public static class Pointer
    {
        static T Handler<T>(GameObject go) where T : class
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                foreach (var c in t.gameObject.GetComponents<T>())
                    if (!(c is Behaviour b) || b.isActiveAndEnabled) return c;
                if (t.gameObject.GetComponents<IPointerClickHandler>().Length > 0) return null;
            }
            return null;
        }

        static bool Blocked(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                    if (!g.blocksRaycasts) return true;
            return false;
        }

        /// <summary>A tap: down, up and click. False when the object is hidden, blocked or handles no tap.</summary>
        public static bool Tap(GameObject go)
        {
            if (go == null || !go.activeInHierarchy || Blocked(go)) return false;
            var data = new PointerEventData(EventSystem.current) { pointerPress = go };
            // Unity's input module sends down when the finger touches, and up and click when it
            // lifts, frames apart; here all three run in this one call.
            Input.Press(Vector2.zero);
            var down = Handler<IPointerDownHandler>(go);
            var up = Handler<IPointerUpHandler>(go);
            var click = Handler<IPointerClickHandler>(go);
            down?.OnPointerDown(data);
            up?.OnPointerUp(data);
            click?.OnPointerClick(data);
            return down != null || up != null || click != null;
        }

        /// <summary>Every handler of the nearest object (itself or above) that has one, as ExecuteEvents.ExecuteHierarchy finds them.</summary>
        static List<T> Handlers<T>(GameObject go) where T : class
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponents<T>().Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (found.Count > 0) return found;
            }
            return new List<T>();
        }

        /// <summary>A drag on the object by (dx, dy), the finger coming to rest before it lifts.</summary>
        public static void Drag(GameObject go, Vector2 delta)
        {
            var data = new PointerEventData(EventSystem.current) { pointerPress = go, delta = delta };
            foreach (var h in Handlers<IBeginDragHandler>(go)) h.OnBeginDrag(data);
            foreach (var h in Handlers<IDragHandler>(go)) h.OnDrag(data);
            data.delta = Vector2.zero;
            foreach (var h in Handlers<IEndDragHandler>(go)) h.OnEndDrag(data);
        }
    }
}
