// Stand-in for UnityEngine's AndroidJavaClass and AndroidJavaObject: calls go to the C# stand-ins
// of the native plug-in's Java classes (stubs/Unity/Android), registered by their Java class name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>The Java classes that the stand-ins provide, by full Java name ([JavaClass] on each).</summary>
        static readonly Dictionary<string, Type> javaClasses = new Dictionary<string, Type>();
        static AndroidJavaObject()
        {
            foreach (var t in typeof(AndroidJavaObject).Assembly.GetTypes())
                foreach (JavaClassAttribute a in t.GetCustomAttributes(typeof(JavaClassAttribute), false)) javaClasses[a.name] = t;
        }
        internal readonly Type type;
        readonly object instance;

        public AndroidJavaObject(string className, params object[] args)
        {
            if (!javaClasses.TryGetValue(className, out type))
                throw new Exception("java.lang.ClassNotFoundException: " + className);
            if (!(this is AndroidJavaClass)) instance = Activator.CreateInstance(type);
        }

        static object Run(Type type, object target, string method, object[] args)
        {
            var flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            var m = type.GetMethod(method, flags);
            if (m == null) throw new Exception("java.lang.NoSuchMethodError: " + type.Name + "." + method);
            try { return m.Invoke(target, args ?? new object[0]); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        }

        public void Call(string methodName, params object[] args) => Run(type, instance, methodName, args);
        public T Call<T>(string methodName, params object[] args) => (T)Run(type, instance, methodName, args);
        public void CallStatic(string methodName, params object[] args) => Run(type, null, methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => (T)Run(type, null, methodName, args);
        public void Dispose() { }
    }

    /// <summary>Marks a stand-in for a Java class of the native plug-in with its full Java name.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class JavaClassAttribute : Attribute
    {
        public readonly string name;
        public JavaClassAttribute(string name) { this.name = name; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
