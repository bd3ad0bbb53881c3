// Stand-in for Unity's scene loader and Instantiate: builds objects as a finished scene holds
// them (serialized fields filled), and clones object trees with references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    /// <summary>What the player's scene table uses to build scenes and prefabs.</summary>
    public static class SceneBuilder
    {
        static readonly Assembly engine = typeof(Object).Assembly;

        static readonly List<GameObject> named = new List<GameObject>();
        static readonly List<GameObject> pendingFill = new List<GameObject>();

        /// <summary>Creates a scene object carrying the given components. Its serialized fields are filled once
        /// the whole scene is built (at once outside a scene build), so references can find the objects the table names.</summary>
        public static GameObject Create(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name) { builtByScene = true };
            if (parent != null) go.transform.SetParent(parent, false);
            named.RemoveAll(g => g.destroyed);
            named.Add(go);
            Lifecycle.suspended++;
            try { foreach (var t in components) go.AddComponent(t); }
            finally { Lifecycle.suspended--; }
            pendingFill.Add(go);
            if (!SceneManager.IsBuilding) { FillPending(); Lifecycle.WakeTree(go.transform.root.gameObject); }
            return go;
        }

        internal static void FillPending()
        {
            Lifecycle.suspended++;
            try
            {
                while (pendingFill.Count > 0)
                {
                    var go = pendingFill[0];
                    pendingFill.RemoveAt(0);
                    foreach (var c in go.components.ToArray()) Fill(c, 0);
                }
            }
            finally { Lifecycle.suspended--; }
        }

        static Component Existing(Type type, Component owner)
        {
            for (var t = owner.transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.components) if (c.GetType() == type) return c;
            var scene = owner.gameObject.scene;
            var found = named.Where(g => !g.destroyed).SelectMany(g => g.components).Where(c => c.GetType() == type).ToList();
            return found.FirstOrDefault(c => c.gameObject.scene == scene) ?? found.FirstOrDefault();
        }

        /// <summary>A prefab: an object tree that is in no scene, is never woken, and serves Instantiate.</summary>
        public static GameObject Prefab(string name, params Type[] components) => Create(name, AssetRoot, components);

        static GameObject assetRoot;
        /// <summary>The inactive holder of prefabs, kept across scene loads.</summary>
        static Transform AssetRoot
        {
            get
            {
                if (Object.IsNull(assetRoot))
                {
                    assetRoot = new GameObject("[assets]");
                    assetRoot.activeSelfValue = false;
                    assetRoot.sceneHandle = Scene.DontDestroyOnLoadHandle;
                }
                return assetRoot.transform;
            }
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
        }

        static bool IsSerializableClass(Type t) => t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        /// <summary>Fills what the Inspector would hold: no null strings, lists, arrays or serializable classes; object references get a fresh child carrying them.</summary>
        public static void Fill(Component c, int depth)
        {
            foreach (var f in SerializedFields(c.GetType()))
            {
                if (f.DeclaringType.Assembly == engine && !f.IsPublic) continue;
                var v = f.GetValue(c);
                if (v is Object o ? !Object.IsNull(o) : v != null)
                {
                    if (IsSerializableClass(f.FieldType)) FillPlain(v, c, depth + 1);
                    continue;
                }
                var made = Make(f.FieldType, f.Name, c, depth);
                if (made != null) f.SetValue(c, made);
            }
        }

        static void FillPlain(object obj, Component owner, int depth)
        {
            if (depth > 6) return;
            foreach (var f in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                var v = f.GetValue(obj);
                if (v is Object o ? !Object.IsNull(o) : v != null) continue;
                var made = Make(f.FieldType, f.Name, owner, depth);
                if (made != null) f.SetValue(obj, made);
            }
        }

        static object Make(Type type, string fieldName, Component owner, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (IsSerializableClass(type))
            {
                var obj = Activator.CreateInstance(type, true);
                FillPlain(obj, owner, depth + 1);
                return obj;
            }
            if (!typeof(Object).IsAssignableFrom(type) || depth > 6) return null;
            if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            // When a scene loads in Unity, a reference left unassigned in the Inspector stays
            // null. In this stub, such a field gets a newly made object instead. For one of the
            // app's own component types, it may instead get an existing object found by Existing.
            if (type == typeof(GameObject)) return Create(fieldName, owner.transform);
            if (type == typeof(Transform) || type == typeof(RectTransform)) return Create(fieldName, owner.transform).transform;
            if (typeof(Component).IsAssignableFrom(type))
            {
                // an abstract engine type gets the component a finished scene most often holds there
                if (type == typeof(UI.Graphic) || type == typeof(UI.MaskableGraphic)) type = typeof(UI.Image);
                else if (type == typeof(Behaviour) || type == typeof(Component) || type == typeof(MonoBehaviour)) return null;
                if (type.IsAbstract) return null;
                // the app's own types: an object of that type above it or named by the scene table (a manager, a panel, a prefab)
                if (type.Assembly != engine) { var existing = Existing(type, owner); if (existing != null) return existing; }
                var child = new GameObject(fieldName) { builtByScene = true };
                child.transform.SetParent(owner.transform, false);
                var comp = child.AddComponent(type);
                foreach (var cc in child.components.ToArray()) Fill(cc, depth + 1);
                return comp;
            }
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type.IsAbstract) return null;
            if (type == typeof(Texture2D)) return new Texture2D(1, 1) { name = fieldName };
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = fieldName;
            return asset;
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SceneManagement;

    /// <summary>Instantiate: clones an object tree, copying serialized state and remapping references inside the clone.</summary>
    internal static class Cloner
    {
        internal static Transform TransformOf(Object o) => (o as GameObject)?.transform ?? (o as Component)?.transform;

        internal static Object Clone(Object original, Transform parent)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // An Object that is neither a GameObject nor a component, such as a ScriptableObject
            // or a texture, comes back as the same object here. Unity's Instantiate makes a new
            // copy of it instead.
            if (source == null) return original;
            var map = new Dictionary<Object, Object>();
            Lifecycle.suspended++;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
                copy.name = source.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, false);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            finally { Lifecycle.suspended--; }
            Lifecycle.WakeTree(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { builtByScene = source.builtByScene, activeSelfValue = source.activeSelfValue, tag = source.tag };
            map[source] = copy;
            var st = (RectTransform)source.transform; var ct = (RectTransform)copy.transform;
            ct.localPosition = st.localPosition; ct.localScale = st.localScale; ct.localRotation = st.localRotation;
            ct.sizeDelta = st.sizeDelta; ct.anchorMin = st.anchorMin; ct.anchorMax = st.anchorMax; ct.pivot = st.pivot;
            map[st] = ct;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = copy;
                copy.components.Add(nc);
                if (c is Behaviour b) ((Behaviour)nc).enabledValue = b.enabledValue;
                map[c] = nc;
            }
            foreach (Transform child in source.transform.children.ToArray())
                CloneTree(child.gameObject, map).transform.SetParent(ct, false);
            return copy;
        }

        static IEnumerable<FieldInfo> CopiedFields(Type type)
        {
            var engine = typeof(Object).Assembly;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.IsInitOnly && t.Assembly != engine) continue;
                    // the engine's own components keep all their state; the app's keep what Unity serializes
                    if (t.Assembly == engine ? !f.IsNotSerialized : (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))) yield return f;
                }
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (var f in CopiedFields(from.GetType()))
            {
                if (f.IsInitOnly) continue;
                f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
            }
        }

        /// <summary>A listener wired in the Inspector calls the clone's own objects: its target, or the objects a lambda captured, remapped.</summary>
        static Delegate Rebind(Delegate d, Dictionary<Object, Object> map)
        {
            object target = d.Target;
            if (target is Object o) target = map.TryGetValue(o, out var m) ? m : o;
            else if (target != null && target.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
            {
                target = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(d.Target.GetType());
                foreach (var f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(target, f.GetValue(d.Target) is Object fo && map.TryGetValue(fo, out var fm) ? fm : f.GetValue(d.Target));
            }
            return target == d.Target ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Delegate _: return null;
                case Events.UnityEventBase e: return e.CopyWith(d => Rebind(d, map));
            }
            var type = v.GetType();
            if (type.IsValueType || depth > 8) return v;
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var obj = Activator.CreateInstance(type, true);
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized) f.SetValue(obj, CopyValue(f.GetValue(v), map, depth + 1));
                return obj;
            }
            return v;
        }
    }
}
