// Stand-in for Unity UI Extensions' HorizontalScrollSnap and (legacy) ScrollSnap: the pages are the children
// of the ScrollRect's content; ChangePage or a swipe moves the content to a page over a short transition
// on the frame loop (while the component is enabled) and raises the page events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    /// <summary>The page geometry and the transition both scroll snaps share.</summary>
    internal sealed class PageMover
    {
        const float Duration = 0.25f;
        readonly Component owner;
        float from, elapsed = -1, dragged;
        int target;
        internal PageMover(Component owner) { this.owner = owner; }

        RectTransform Content => owner.GetComponent<ScrollRect>()?.content;
        Transform Container => Content != null ? (Transform)Content : owner.transform;
        internal int Pages => Container.childCount;
        float Width => ((RectTransform)owner.transform).sizeDelta.x;

        internal void MoveTo(int page)
        {
            from = Content != null ? Content.anchoredPosition.x : 0;
            elapsed = 0;
            target = page;
        }

        /// <summary>Advances the transition; true on the frame it arrives.</summary>
        internal bool Step(float dt)
        {
            if (elapsed < 0) return false;
            elapsed += dt;
            float t = Mathf.Clamp01(elapsed / Duration);
            if (Content != null) Content.anchoredPosition = new Vector2(Mathf.Lerp(from, -target * Width, t), Content.anchoredPosition.y);
            if (t < 1) return false;
            elapsed = -1;
            return true;
        }

        internal void BeginDrag() => dragged = 0;
        internal void Drag(PointerEventData e) => dragged += e.delta.x;
        /// <summary>The page a swipe ends on: a move of a tenth of the page or more turns the page.</summary>
        internal int EndDrag(int page)
        {
            float threshold = Mathf.Max(1, Width / 10);
            if (dragged <= -threshold) return page + 1;
            if (dragged >= threshold) return page - 1;
            return page;
        }
    }

    [RequireComponent(typeof(ScrollRect))]
    public class HorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class SelectionChangeStartEvent : UnityEvent { }
        [Serializable] public class SelectionPageChangedEvent : UnityEvent<int> { }
        [Serializable] public class SelectionChangeEndEvent : UnityEvent<int> { }

        public SelectionChangeStartEvent OnSelectionChangeStartEvent = new SelectionChangeStartEvent();
        public SelectionPageChangedEvent OnSelectionPageChangedEvent = new SelectionPageChangedEvent();
        public SelectionChangeEndEvent OnSelectionChangeEndEvent = new SelectionChangeEndEvent();

        [NonSerialized] PageMover mover;
        int page;
        PageMover Mover => mover ?? (mover = new PageMover(this));

        public int CurrentPage => page;

        /// <summary>Goes to a page (ignored outside the pages): the start event, the page changed event at once
        /// if the page differs, and the end event when the content arrives.</summary>
        public void ChangePage(int index)
        {
            if (index < 0 || index >= Mover.Pages) return;
            OnSelectionChangeStartEvent.Invoke();
            if (index != page)
            {
                page = index;
                OnSelectionPageChangedEvent.Invoke(page);
            }
            Mover.MoveTo(page);
        }

        void Update()
        {
            if (Mover.Step(Time.deltaTime)) OnSelectionChangeEndEvent.Invoke(page);
        }

        public void OnBeginDrag(PointerEventData eventData) => Mover.BeginDrag();
        public void OnDrag(PointerEventData eventData) => Mover.Drag(eventData);
        public void OnEndDrag(PointerEventData eventData)
        {
            int to = Mover.EndDrag(page);
            if (to >= 0 && to < Mover.Pages) ChangePage(to);
            else ChangePage(page);
        }
    }

    [RequireComponent(typeof(ScrollRect))]
    public class ScrollSnap : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public delegate void PageSnapChange(int page);
        /// <summary>Raised when the content settles on a page other than the last one reported, and at once for a ChangePage to that one.</summary>
        public event PageSnapChange onPageChange;

        [NonSerialized] PageMover mover;
        int page, reported;
        PageMover Mover => mover ?? (mover = new PageMover(this));

        /// <summary>Moves to a page (clamped to the pages); the event follows when the content settles there.</summary>
        public void ChangePage(int index)
        {
            if (Mover.Pages == 0) return;
            page = Mathf.Clamp(index, 0, Mover.Pages - 1);
            Mover.MoveTo(page);
            if (page == reported) onPageChange?.Invoke(page);   // UI Extensions reports every ChangePage, the page shown too
        }

        void Update()
        {
            if (!Mover.Step(Time.deltaTime) || page == reported) return;
            reported = page;
            onPageChange?.Invoke(page);
        }

        public void OnBeginDrag(PointerEventData eventData) => Mover.BeginDrag();
        public void OnDrag(PointerEventData eventData) => Mover.Drag(eventData);
        public void OnEndDrag(PointerEventData eventData) => ChangePage(Mover.EndDrag(page));
    }
}
