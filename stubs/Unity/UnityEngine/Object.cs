// Stand-in for UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour:
// destroyed objects compare equal to null, components get Unity's messages in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value ?? ""; }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : (o == null && IsNull(this));
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0) UnityLoop.Schedule(t, () => Destroy(obj));
            else UnityLoop.QueueDestroy(obj);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }
        internal virtual void DestroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // Marks the target's whole root hierarchy. Unity applies this only to root objects,
            // and for a child it warns and does nothing.
            go.transform.root.gameObject.sceneHandle = Scene.DontDestroyOnLoadHandle;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);
        /// <summary>
        /// worldPositionStays is ignored here, so both values act alike. In Unity, false keeps the
        /// original's local position, rotation and scale under the new parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var c = (T)Cloner.Clone(original, null);
            var t = Cloner.TransformOf(c); if (t != null) { t.position = position; t.rotation = rotation; }
            return c;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var c = (T)Cloner.Clone(original, parent);
            var t = Cloner.TransformOf(c); if (t != null) { t.position = position; t.rotation = rotation; }
            return c;
        }
        public static Object Instantiate(Object original) => Cloner.Clone(original, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in GameObject.all.ToArray())
            {
                if (IsNull(go) || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.components)
                    if (!IsNull(c) && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal int sceneHandle;
        /// <summary>Built by a scene or a prefab: absent built-in UI components are supplied on request.</summary>
        internal bool builtByScene;
        RectTransform rectTransform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneHandle = SceneManager.HandleForNewObject();
            all.Add(this);
            // Every object gets a RectTransform here. In Unity, a plain GameObject has a
            // Transform, and only UI objects have a RectTransform.
            rectTransform = new RectTransform();
            Attach(rectTransform);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => rectTransform;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Scene scene => new Scene(transform.root.gameObject.sceneHandle);
        public bool CompareTag(string t) => tag == t;

        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool before = activeInHierarchy;
            activeSelfValue = value;
            bool after = activeInHierarchy;
            if (before != after) Lifecycle.ActivationChanged(this, after);
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        /// <summary>
        /// DisallowMultipleComponent is not checked, so a second such component is added; Unity
        /// refuses it.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return rectTransform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Lifecycle.Added(c);
            return c;
        }

        static bool Suppliable(Type t) => !t.IsAbstract && typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(GameObject).Assembly
            && (t.Namespace == "UnityEngine.UI" || t == typeof(CanvasGroup) || t == typeof(Canvas));

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!IsNull(c) && type.IsInstanceOfType(c)) return c;
            // Unity's GetComponent returns null for an absent component. Here, an object built by
            // a scene or prefab instead gets a missing UI component, CanvasGroup or Canvas added
            // and returned.
            if (builtByScene && !destroyed && Suppliable(type)) return AddComponent(type);
            return null;
        }
        public T[] GetComponents<T>() => components.Where(c => !IsNull(c)).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in transform.SelfAndDescendants(includeInactive))
                foreach (var c in go.components) if (!IsNull(c) && c is T t) return t;
            if (builtByScene && !destroyed && Suppliable(typeof(T))) return (T)(object)GetComponent(typeof(T));   // its own, or supplied there
            return default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (var go in transform.SelfAndDescendants(includeInactive))
                foreach (var c in go.components) if (!IsNull(c) && c is T t) list.Add(t);
            return list.ToArray();
        }
        /// <summary>
        /// Inactive objects are searched too. Unity's GetComponentInParent without includeInactive
        /// returns only components on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.components) if (!IsNull(c) && c is T r) return r;
            return default;
        }

        /// <summary>Finds an active object by name, or by a path "A/B/C".</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (var go in all.ToArray())
            {
                if (IsNull(go) || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                var t = go.transform; bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t != null && t.name == parts[i]; }
                if (ok && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            bool wasActive = activeInHierarchy;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (var c in components.ToArray()) Lifecycle.Destroying(c, wasActive);
            foreach (var c in components) c.destroyed = true;
            transform.DetachFromParent();
            destroyed = true;
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started;
        public GameObject gameObject { get => go; internal set => go = value; }
        public Transform transform => go?.transform;
        public RectTransform rectTransform => go?.transform as RectTransform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.CompareTag(t);

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform destroys its whole object here; Unity does not permit
            // destroying a Transform and logs an error.
            if (this is Transform) { go.DestroyNow(); return; }
            Lifecycle.Destroying(this, go.activeInHierarchy);
            destroyed = true;
            go.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (go != null && go.activeInHierarchy && Lifecycle.IsAwake(this))
                    Lifecycle.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabledValue && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => UnityLoop.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Lifecycle.Call(this, methodName));
        public void StopCoroutine(Coroutine routine) => UnityLoop.StopCoroutine(routine);
        public void StopCoroutine(IEnumerator routine) => UnityLoop.StopCoroutine(this, routine);
        public void StopAllCoroutines() => UnityLoop.StopAllCoroutines(this);

        public void Invoke(string methodName, float time) => UnityLoop.Invoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => UnityLoop.Invoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => UnityLoop.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => UnityLoop.CancelInvoke(this, methodName);
        public bool IsInvoking(string methodName) => UnityLoop.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
