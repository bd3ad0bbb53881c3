// The player's side of the device: what the user sees (screen) and does (tap, type, call, dialog),
// on the objects of the loaded scenes. Used by the player's commands and by the tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Pointer = UnityEngine.EventSystems.Pointer;

namespace Player
{
    public static class Device
    {
        static Dictionary<FieldInfo, object> appStatics;

        /// <summary>Starts the app as the device does: LaunchScene from the scene table. A second start in the
        /// same process first ends the running app and puts the app's static fields back as they were.</summary>
        public static void StartApp()
        {
            var fields = typeof(LaunchSceneManager).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly);
            if (appStatics == null) appStatics = fields.ToDictionary(f => f, f => f.GetValue(null));
            else
            {
                UnityLoop.Reset();
                foreach (var kv in appStatics) kv.Key.SetValue(null, kv.Value);
            }
            // objects made by static initializers (run by reading the statics) or by the ended app's OnDestroy handlers
            // (a singleton asked for while being torn down) are not the new app's
            UnityLoop.Reset();
            SceneManager.table = new SceneTable();
            SceneManager.Load("LaunchScene", LoadSceneMode.Single);
        }

        public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        static IEnumerable<GameObject> Roots()
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
                foreach (var r in SceneManager.GetSceneAt(i).GetRootGameObjects()) yield return r;
            foreach (var r in Object.FindObjectsOfType<Transform>().Select(t => t.root.gameObject).Distinct())
                if (r.scene.name == "DontDestroyOnLoad") yield return r;
        }

        static IEnumerable<GameObject> Active(GameObject go)
        {
            if (!go.activeInHierarchy) yield break;
            yield return go;
            foreach (Transform c in go.transform) foreach (var d in Active(c.gameObject)) yield return d;
        }

        /// <summary>The active object whose path is PATH or ends with "/PATH"; "PATH[n]" is the n-th such object (from 1),
        /// for the clones of a list that share one path.</summary>
        public static GameObject Find(string path)
        {
            path = path.Trim('/');
            int nth = 1;
            var m = System.Text.RegularExpressions.Regex.Match(path, @"^(.*)\[(\d+)\]$");
            if (m.Success) { path = m.Groups[1].Value; nth = int.Parse(m.Groups[2].Value); }
            foreach (var root in Roots().ToList())
                foreach (var go in Active(root))
                {
                    var p = PathOf(go.transform);
                    if ((p == path || p.EndsWith("/" + path)) && --nth == 0) return go;
                }
            return null;
        }

        static bool Hidden(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>()) if (g.alpha <= 0.01f) return true;
                if (t.parent != null && Clipped(go.transform, t.parent)) return true;
                if (SlidOut(t)) return true;
            }
            return false;
        }

        /// <summary>Slid wholly past the top edge it is anchored to (a top bar moved away).</summary>
        static bool SlidOut(Transform t) => t is RectTransform r && r.anchorMin.y == 1 && r.anchorMax.y == 1 && r.anchoredPosition.y - r.pivot.y * r.sizeDelta.y >= 0;

        /// <summary>Outside the viewport of a scroll view whose content is laid out (a list, a date wheel): its mask clips it.</summary>
        static bool Clipped(Transform item, Transform view)
        {
            foreach (var s in view.gameObject.GetComponents<ScrollRect>())
                if (s.content != null && item != s.content && item.IsChildOf(s.content) && s.content.gameObject.GetComponents<VerticalLayoutGroup>().Length > 0)
                    return Mathf.Abs(item.position.y - view.position.y) > ((RectTransform)view).sizeDelta.y / 2;
            return false;
        }

        static string Describe(GameObject go)
        {
            var parts = new List<string>();
            foreach (var c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case InputField f: parts.Add("[input] \"" + f.text + "\"" + (f.IsInteractable() ? "" : " (disabled)")); break;
                    case Toggle t: parts.Add("[toggle " + (t.isOn ? "on" : "off") + "]"); break;
                    case Dropdown d: parts.Add("[dropdown] " + (d.options.Count > d.value ? "\"" + d.options[d.value].text + "\"" : "") + " of " + d.options.Count); break;
                    case Slider s: parts.Add("[slider " + s.value.ToString(CultureInfo.InvariantCulture) + "]"); break;
                    case Button b: parts.Add("[button]" + (b.IsInteractable() ? "" : " (disabled)")); break;
                    case Text t when t.text.Length > 0 && go.GetComponentInParent<InputField>() == null: parts.Add("\"" + Plain(t.text) + "\""); break;
                }
                var textProperty = c.GetType().Namespace == "TMPro" ? c.GetType().GetProperty("text") : null;
                if (textProperty != null && textProperty.GetValue(c) is string s2 && s2.Length > 0) parts.Add("\"" + Plain(s2) + "\"");
                if (c is UniWebView w) parts.Add(w.isShowing ? "[web view] \"" + PageText(w) + "\"" : "[web view, hidden]");
            }
            return string.Join(" ", parts);
        }

        /// <summary>A text as the user reads it: rich-text tags left out, one line.</summary>
        static string Plain(string text) => System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", "").Replace("\n", "\\n");

        /// <summary>The active objects of the loaded scenes that show something, with their paths, and the open dialog.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < SceneManager.sceneCount; i++) sb.Append(i == 0 ? "scenes: " : ", ").Append(SceneManager.GetSceneAt(i).name);
            sb.AppendLine();
            foreach (var root in Roots().ToList())
                foreach (var go in Active(root))
                {
                    if (Hidden(go)) continue;
                    var d = Describe(go);
                    if (d.Length > 0) sb.Append(PathOf(go.transform)).Append("  ").AppendLine(d);
                }
            foreach (var line in OpenDialogs()) sb.AppendLine(line);
            return sb.ToString();
        }

        /// <summary>The text of the page a web view shows, as the user reads it (scripts and styles left out).</summary>
        static string PageText(UniWebView view)
        {
            var html = Regex.Replace(view.currentHTML, "<(script|style|title)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            var text = Regex.Replace(System.Net.WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", " ")), "\\s+", " ").Trim();
            return text.Length > 400 ? text.Substring(0, 400) + "..." : text;
        }

        /// <summary>Follows the link of the shown web page whose text or address contains TEXT, as a tap on it would.</summary>
        public static string Link(string text)
        {
            var view = UniWebView.Current;
            if (view == null) return "no web view is shown";
            foreach (Match m in Regex.Matches(view.currentHTML, "<a\\s[^>]*href\\s*=\\s*[\"']([^\"']*)[\"'][^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                if (m.Groups[1].Value.Contains(text) || Plain(m.Groups[2].Value).Contains(text))
                {
                    view.FollowLink(m.Groups[1].Value);
                    return "followed " + m.Groups[1].Value;
                }
            return "no link with " + text + " on the page";
        }

        /// <summary>The native alerts that wait for an answer (from the native plug-in stand-in).</summary>
        static IEnumerable<string> OpenDialogs() => AndroidPlugin.Dialog.Open.Select(d => "dialog: " + d);

        public static string Tap(string path)
        {
            var go = Find(path);
            if (go == null) return "no active object at " + path;
            return Pointer.Tap(go) ? "tapped " + PathOf(go.transform) : "nothing to tap at " + PathOf(go.transform);
        }

        public static string Type(string path, string text)
        {
            var go = Find(path);
            var field = go == null ? null : go.GetComponentsInChildren<InputField>().FirstOrDefault();
            if (field == null) return "no input at " + path;
            if (!field.IsInteractable()) return "the input at " + path + " is disabled";
            field.Type(text);
            return "typed into " + PathOf(field.transform);
        }

        /// <summary>Drags the object at PATH by (dx, dy), as a finger would (a scroll list, a wheel, a page).</summary>
        public static string Drag(string path, float dx, float dy)
        {
            var go = Find(path);
            if (go == null) return "no active object at " + path;
            Pointer.Drag(go, new Vector2(dx, dy));
            return "dragged " + PathOf(go.transform);
        }

        /// <summary>Raises a handler that the finished scene wires in the Inspector: Component.method with one optional argument.</summary>
        public static string Call(string path, string target, string arg)
        {
            var go = Find(path);
            if (go == null) return "no active object at " + path;
            int dot = target.LastIndexOf('.');
            if (dot < 0) return "say Component.method";
            string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
            var comp = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == typeName);
            if (comp == null) return "no " + typeName + " on " + PathOf(go.transform);
            var methods = new List<MethodInfo>();
            for (var t = comp.GetType(); t != null; t = t.BaseType)
                methods.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == methodName));
            var method = methods.FirstOrDefault(m => m.GetParameters().Length == (arg == null ? 0 : 1))
                ?? methods.FirstOrDefault(m => m.GetParameters().All(p => p.HasDefaultValue));
            if (method == null) return "no method " + methodName + " on " + typeName;
            var ps = method.GetParameters();
            var args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++) args[i] = i == 0 && arg != null ? Convert(arg, ps[0].ParameterType) : ps[i].DefaultValue;
            try { method.Invoke(comp, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return "called " + typeName + "." + methodName;
        }

        static object Convert(string arg, System.Type type)
        {
            if (type == typeof(string)) return arg;
            if (type == typeof(bool)) return arg == "true" || arg == "1";
            if (type.IsEnum) return Enum.Parse(type, arg, true);
            if (type.IsPrimitive) return System.Convert.ChangeType(double.Parse(arg, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            var go = Find(arg);
            if (go == null) return null;
            if (type == typeof(GameObject)) return go;
            return go.GetComponent(type);
        }

        public static string Dialog(string button) => AndroidPlugin.Dialog.Answer(button) ? "pressed " + button : "no open dialog has " + button;
    }
}
