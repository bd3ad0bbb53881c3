// Stand-in for UnityEngine.JsonUtility: Unity's JSON serializer of plain [Serializable] objects, by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Writes and reads JSON by Unity's serialization rules: the fields written are the instance fields that are
    /// public or carry [SerializeField], and are not static, const, readonly or [NonSerialized]; properties are not.
    /// A field is written when its type is a primitive, a string, an enum (as its number), a [Serializable] class or
    /// struct (the top-level object need not be marked), or an array or List&lt;T&gt; of those (not of arrays or lists).
    /// Fields of other types (dictionaries, UnityEngine.Object references, DateTime, nullable types, interfaces...)
    /// are skipped. Inherited fields come first. A null string is written as "", a null array or list as [], and a
    /// null nested object as a default instance. Nesting of objects stops at depth 10, as Unity's does.
    /// Reading creates the object with its constructor (so absent keys keep the field initializers), overwrites the
    /// fields whose keys are present, and ignores unknown keys and values of the wrong kind.
    /// </summary>
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        /// <summary>The public and [SerializeField] fields of obj as compact JSON; "" for null.</summary>
        public static string ToJson(object obj)
        {
            // Unity also offers ToJson(obj, prettyPrint) for indented output; this stub writes
            // only the compact form.
            if (obj == null) return "";
            Type type = obj.GetType();
            var sb = new StringBuilder();
            if (!CanBeRoot(type)) return "{}";
            WriteObject(sb, type, obj, 0);
            return sb.ToString();
        }

        /// <summary>A new T filled from the JSON object text; default(T) for null or blank text.</summary>
        /// <exception cref="ArgumentException">The text is not JSON, is not a JSON object, or T cannot be created from JSON.</exception>
        public static T FromJson<T>(string json)
        {
            // Unity also offers FromJson(string, Type) and FromJsonOverwrite, which fills an
            // object that already exists; this stub has neither.
            if (string.IsNullOrWhiteSpace(json)) return default(T);
            Type type = typeof(T);
            if (IsUnityObject(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (!CanBeRoot(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var members = new JSONObject(json).Plain(text => new Number(text)) as Dictionary<string, object>;
            if (members == null) throw new ArgumentException("JSON must represent an object type.");
            object target = CreateInstance(type);
            Populate(target, type, members, 0);
            return (T)target;
        }

        // ---- which types and fields ----

        enum Shape { Unsupported, Scalar, Custom, Array, List }

        static bool CanBeRoot(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsArray || type.IsPointer) return false;
            if (type.IsInterface || type.IsAbstract) return false;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return false;
            return true;
        }

        static bool IsUnityObject(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (t.FullName == "UnityEngine.Object") return true;
            return false;
        }

        static bool IsScalar(Type type)
        {
            return type.IsEnum || type == typeof(string) || type == typeof(bool) || type == typeof(char)
                || type == typeof(byte) || type == typeof(sbyte) || type == typeof(short) || type == typeof(ushort)
                || type == typeof(int) || type == typeof(uint) || type == typeof(long) || type == typeof(ulong)
                || type == typeof(float) || type == typeof(double);
        }

        static bool IsCustom(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type.IsArray || type.IsPointer || type.IsInterface || type.IsAbstract) return false;
            if (type.ContainsGenericParameters) return false;
            if (IsUnityObject(type)) return false;
            if (typeof(Delegate).IsAssignableFrom(type)) return false;
            if (type.Assembly == typeof(object).Assembly) return false; // DateTime, Guid, decimal, Nullable<T>, collections...
            string ns = type.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal)) return false;
            if (type.IsValueType && ns == "UnityEngine") return true; // the engine's own structs: Vector3, Color, Rect...
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        static Shape ShapeOf(Type type, out Type elementType)
        {
            elementType = null;
            if (IsScalar(type)) return Shape.Scalar;
            if (type.IsArray)
            {
                if (type.GetArrayRank() != 1) return Shape.Unsupported;
                elementType = type.GetElementType();
                return IsScalar(elementType) || IsCustom(elementType) ? Shape.Array : Shape.Unsupported;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                elementType = type.GetGenericArguments()[0];
                return IsScalar(elementType) || IsCustom(elementType) ? Shape.List : Shape.Unsupported;
            }
            if (IsCustom(type)) return Shape.Custom;
            return Shape.Unsupported;
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        /// <summary>The serialized fields of a type, base class fields first, in declaration order.</summary>
        static List<FieldInfo> SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                List<FieldInfo> cached;
                if (fieldCache.TryGetValue(type, out cached)) return cached;
            }
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                // The engine's own base classes (Object, Component, MonoBehaviour...) hold no user data.
                if (t.Namespace == "UnityEngine" && IsUnityObject(t)) break;
                chain.Add(t);
            }
            chain.Reverse();
            var fields = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    Type elementType;
                    if (ShapeOf(f.FieldType, out elementType) == Shape.Unsupported) continue;
                    fields.Add(f);
                }
            }
            lock (fieldCache) fieldCache[type] = fields;
            return fields;
        }

        static object CreateInstance(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                try { return ctor.Invoke(null); }
                catch (TargetInvocationException e) when (e.InnerException != null) { throw e.InnerException; }
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        // ---- writing ----

        static void WriteObject(StringBuilder sb, Type type, object obj, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in SerializedFields(type))
            {
                Type elementType;
                Shape shape = ShapeOf(f.FieldType, out elementType);
                bool holdsObjects = shape == Shape.Custom || ((shape == Shape.Array || shape == Shape.List) && IsCustom(elementType));
                if (holdsObjects && depth + 1 > MaxDepth) continue;
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, f.Name);
                sb.Append(':');
                WriteValue(sb, f.FieldType, f.GetValue(obj), depth);
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, Type type, object value, int depth)
        {
            Type elementType;
            switch (ShapeOf(type, out elementType))
            {
                case Shape.Scalar:
                    WriteScalar(sb, type, value);
                    break;
                case Shape.Custom:
                    WriteObject(sb, type, value ?? CreateInstance(type), depth + 1);
                    break;
                case Shape.Array:
                case Shape.List:
                    sb.Append('[');
                    if (value != null)
                    {
                        bool first = true;
                        foreach (object item in (IEnumerable)value)
                        {
                            if (!first) sb.Append(',');
                            first = false;
                            WriteValue(sb, elementType, item, depth);
                        }
                    }
                    sb.Append(']');
                    break;
            }
        }

        static void WriteScalar(StringBuilder sb, Type type, object value)
        {
            if (type == typeof(string)) { WriteString(sb, (string)value ?? ""); return; }
            if (type == typeof(bool)) { sb.Append((bool)value ? "true" : "false"); return; }
            if (type == typeof(float)) { sb.Append(FormatReal((float)value, ((float)value).ToString("R", CultureInfo.InvariantCulture))); return; }
            if (type == typeof(double)) { sb.Append(FormatReal((double)value, ((double)value).ToString("R", CultureInfo.InvariantCulture))); return; }
            if (type == typeof(char)) { sb.Append(((int)(char)value).ToString(CultureInfo.InvariantCulture)); return; }
            if (type.IsEnum)
            {
                Type underlying = Enum.GetUnderlyingType(type);
                object number = Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
                sb.Append(Convert.ToString(number, CultureInfo.InvariantCulture));
                return;
            }
            sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        static string FormatReal(double value, string formatted)
        {
            if (double.IsNaN(value)) return "NaN";
            if (double.IsPositiveInfinity(value)) return "Infinity";
            if (double.IsNegativeInfinity(value)) return "-Infinity";
            return formatted;
        }

        static void WriteString(StringBuilder sb, string s) => JSONObject.WriteString(sb, s);

        // ---- reading ----

        static void Populate(object target, Type type, Dictionary<string, object> members, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                object json;
                if (!members.TryGetValue(f.Name, out json)) continue;
                object result;
                if (TryConvert(f.FieldType, json, f.GetValue(target), depth, out result))
                    f.SetValue(target, result);
            }
        }

        /// <summary>The JSON value as a value of that type; false (keep the field as it is) when it does not fit.</summary>
        static bool TryConvert(Type type, object json, object existing, int depth, out object result)
        {
            result = null;
            Type elementType;
            switch (ShapeOf(type, out elementType))
            {
                case Shape.Scalar:
                    return TryConvertScalar(type, json, out result);
                case Shape.Custom:
                {
                    var members = json as Dictionary<string, object>;
                    if (members == null || depth + 1 > MaxDepth) return false;
                    object instance = existing ?? CreateInstance(type);
                    Populate(instance, type, members, depth + 1);
                    result = instance;
                    return true;
                }
                case Shape.Array:
                case Shape.List:
                {
                    var items = json as List<object>;
                    if (items == null) return false;
                    bool objects = IsCustom(elementType);
                    if (objects && depth + 1 > MaxDepth) return false;
                    IList collection = type.IsArray
                        ? (IList)Array.CreateInstance(elementType, items.Count)
                        : (IList)Activator.CreateInstance(type);
                    for (int k = 0; k < items.Count; k++)
                    {
                        object element;
                        if (!TryConvert(elementType, items[k], null, depth, out element))
                            element = objects ? CreateInstance(elementType) : DefaultOf(elementType);
                        if (type.IsArray) collection[k] = element;
                        else collection.Add(element);
                    }
                    result = collection;
                    return true;
                }
                default:
                    return false;
            }
        }

        static object DefaultOf(Type type)
        {
            if (type == typeof(string)) return "";
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        static bool TryConvertScalar(Type type, object json, out object result)
        {
            result = null;
            if (json == null) return false;
            if (type == typeof(string))
            {
                if (json is string) { result = json; return true; }
                if (json is Number) { result = ((Number)json).Text; return true; }
                if (json is bool) { result = (bool)json ? "true" : "false"; return true; }
                return false;
            }
            if (type == typeof(bool))
            {
                if (json is bool) { result = json; return true; }
                if (json is Number) { result = ((Number)json).Value != 0; return true; }
                return false;
            }
            var number = json as Number;
            if (number == null)
            {
                if (json is bool) number = new Number((bool)json ? "1" : "0");
                else return false;
            }
            try
            {
                if (type == typeof(float)) { result = (float)number.Value; return true; }
                if (type == typeof(double)) { result = number.Value; return true; }
                Type integral = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
                object whole;
                if (integral == typeof(ulong))
                {
                    ulong u;
                    whole = ulong.TryParse(number.Text, NumberStyles.None, CultureInfo.InvariantCulture, out u) ? u : checked((ulong)Math.Truncate(number.Value));
                }
                else
                {
                    long l;
                    long value = long.TryParse(number.Text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l) ? l : checked((long)Math.Truncate(number.Value));
                    whole = value;
                }
                if (integral == typeof(char)) { result = checked((char)Convert.ToInt64(whole)); return true; }
                object converted = Convert.ChangeType(whole, integral, CultureInfo.InvariantCulture);
                result = type.IsEnum ? Enum.ToObject(type, converted) : converted;
                return true;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        /// <summary>A JSON number, kept as written so that whole numbers keep every digit.</summary>
        sealed class Number
        {
            public readonly string Text;
            public readonly double Value;

            public Number(string text)
            {
                Text = text;
                switch (text)
                {
                    case "NaN": Value = double.NaN; break;
                    case "Infinity": Value = double.PositiveInfinity; break;
                    case "-Infinity": Value = double.NegativeInfinity; break;
                    default: Value = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture); break;
                }
            }
        }
    }
}
