// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy, sibling order and
// the positions the app reads and tweens (no layout engine: sizes are what the code sets).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent { get => parentValue; set => SetParent(value); }
        public Transform root { get { var t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            // World position just adds the parents' local offsets and ignores their rotation and
            // scale, unlike Unity, which applies both.
            get => parentValue == null ? localPosition : parentValue.position + localPosition;
            set => localPosition = parentValue == null ? value : value - parentValue.position;
        }
        /// <summary>
        /// World rotation is the local rotation here and ignores the parents, unlike Unity, which
        /// combines the parents' rotations.
        /// </summary>
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public Vector3 eulerAngles { get => localRotation.euler; set => localRotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.euler; set => localRotation = Quaternion.Euler(value); }
        public void Rotate(float x, float y, float z) => localRotation = Quaternion.Euler(localRotation.euler + new Vector3(x, y, z));
        public void Rotate(Vector3 e) => Rotate(e.x, e.y, e.z);
        /// <summary>
        /// Axis times angle is treated as Euler offsets, unlike Unity, which turns by the angle
        /// about the given axis.
        /// </summary>
        public void Rotate(Vector3 axis, float angle) => Rotate(axis * angle);

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentValue) return;
            bool before = go.activeInHierarchy;
            Vector3 world = position;
            if (parentValue == null && p != null) go.sceneHandle = 0;
            else if (parentValue != null && p == null) go.sceneHandle = root.go.sceneHandle;
            DetachFromParent();
            parentValue = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays) position = world;
            bool after = go.activeInHierarchy;
            if (before != after) Lifecycle.ActivationChanged(go, after);
        }
        internal void DetachFromParent()
        {
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = null;
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        /// <summary>
        /// A root reports index 0 here, and SetSiblingIndex leaves it in place, unlike Unity, which
        /// orders scene roots too.
        /// </summary>
        public int GetSiblingIndex() => parentValue == null ? 0 : parentValue.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (parentValue == null) return;
            var list = parentValue.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parentValue) if (t == p) return true;
            return false;
        }

        /// <summary>Finds a child by name, or by a path "A/B" below this transform (inactive ones too).</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (var c in children.ToArray())
                foreach (var d in c.SelfAndDescendants(includeInactive)) yield return d;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
    }
}
