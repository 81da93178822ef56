// Stand-in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass): each Java class is served by a C# replacement
// class of the same simple name in UnityEngine.AndroidReplacements, reached by reflection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        const string ReplacementNamespace = "UnityEngine.AndroidReplacements";
        static readonly Dictionary<string, Type> _replacements = new Dictionary<string, Type>();
        static readonly HashSet<string> _warned = new HashSet<string>();

        readonly string _className;
        readonly Type _type;     // the replacement class, or null when none stands for the Java class
        readonly object _target; // the replacement instance (null for a class proxy)

        public AndroidJavaObject(string className, params object[] args) : this(className, true, args) { }

        // For AndroidJavaClass: the class only, no instance is made.
        internal AndroidJavaObject(string className, bool construct, object[] args)
        {
            _className = className;
            _type = FindReplacement(className);
            // This stub only warns, and later calls give default values. Unity throws an
            // AndroidJavaException when the Java class cannot be found.
            if (_type == null)
            {
                Warn(className, "no replacement for Java class " + className + "; its calls return default values");
                return;
            }
            if (construct) _target = Construct(_type, args ?? new object[0]);
        }

        // Wraps an object a replacement returned, as the bridge wraps a returned Java object.
        internal AndroidJavaObject(object target)
        {
            _target = target;
            _type = target.GetType();
            _className = _type.Name;
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args, false); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Convert<ReturnType>(Invoke(methodName, args, false)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args, true); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Convert<ReturnType>(Invoke(methodName, args, true)); }
        public FieldType Get<FieldType>(string fieldName) { return Convert<FieldType>(Read(fieldName, false)); }
        public FieldType GetStatic<FieldType>(string fieldName) { return Convert<FieldType>(Read(fieldName, true)); }

        /// <summary>
        /// This does nothing in the stub. Unity's Dispose releases the Java reference the proxy
        /// holds.
        /// </summary>
        public void Dispose() { }

        // ---- lookup ----
        static Type FindReplacement(string className)
        {
            string simple = className.Substring(className.LastIndexOf('.') + 1);
            lock (_replacements)
            {
                if (_replacements.TryGetValue(simple, out var known)) return known;
                Type found = null;
                foreach (var asm in new[] { typeof(AndroidJavaObject).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Distinct())
                {
                    found = asm.GetType(ReplacementNamespace + "." + simple, false);
                    if (found != null) break;
                }
                _replacements[simple] = found;
                return found;
            }
        }

        static void Warn(string key, string message)
        {
            lock (_warned)
                if (!_warned.Add(key)) return;
            Debug.LogWarning("[AndroidJavaObject] " + message);
        }

        static object Construct(Type type, object[] args)
        {
            var ctor = Pick(type.GetConstructors(BindingFlags.Public | BindingFlags.Instance), args, out var converted);
            if (ctor == null)
            {
                Warn(type.Name + "..ctor/" + args.Length, "no constructor of " + type.Name + " takes " + args.Length + " argument(s)");
                return null;
            }
            return Run(() => ((ConstructorInfo)ctor).Invoke(converted));
        }

        object Invoke(string methodName, object[] args, bool isStatic)
        {
            if (_type == null) return null;
            args = args ?? new object[0];
            var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            var method = Pick(_type.GetMethods(flags).Where(m => m.Name == methodName), args, out var converted);
            // A missing method gives null here, with one warning per name and argument count.
            // Unity throws an AndroidJavaException instead.
            if (method == null || !isStatic && _target == null)
            {
                Warn(_type.Name + "." + methodName + "/" + args.Length + isStatic,
                    (isStatic ? "no static method " : "no instance method ") + _className + "." + methodName + " taking " + args.Length + " argument(s)");
                return null;
            }
            return Run(() => method.Invoke(isStatic ? null : _target, converted));
        }

        object Read(string fieldName, bool isStatic)
        {
            if (_type == null) return null;
            var flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            object owner = isStatic ? null : _target;
            if (isStatic || _target != null)
            {
                var field = _type.GetField(fieldName, flags);
                if (field != null) return field.GetValue(owner);
                var prop = _type.GetProperty(fieldName, flags);
                if (prop != null && prop.GetIndexParameters().Length == 0) return Run(() => prop.GetValue(owner));
            }
            Warn(_type.Name + ":" + fieldName + isStatic, (isStatic ? "no static field " : "no field ") + _className + "." + fieldName);
            return null;
        }

        // An exception in a replacement is logged, as a Java exception surfaces in Unity's log, and the call gives nothing.
        static object Run(Func<object> call)
        {
            try { return call(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        // ---- arguments and results ----
        static MethodBase Pick(IEnumerable<MethodBase> candidates, object[] args, out object[] converted)
        {
            foreach (var m in candidates)
            {
                var ps = m.GetParameters();
                if (ps.Length != args.Length) continue;
                var values = new object[args.Length];
                bool ok = true;
                for (int i = 0; i < ps.Length && ok; i++) ok = TryArg(args[i], ps[i].ParameterType, out values[i]);
                if (!ok) continue;
                converted = values;
                return m;
            }
            converted = null;
            return null;
        }

        static bool TryArg(object arg, Type type, out object value)
        {
            // A proxy passed as an argument stands for its Java object, so the replacement gets the object itself.
            if (arg is AndroidJavaObject proxy && !typeof(AndroidJavaObject).IsAssignableFrom(type)) arg = proxy._target;
            value = arg;
            if (arg == null) return !type.IsValueType;
            if (type.IsInstanceOfType(arg)) return true;
            if (arg is IConvertible && (type.IsPrimitive || type == typeof(string)))
            {
                try { value = System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture); return true; }
                catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException) { return false; }
            }
            return false;
        }

        static T Convert<T>(object result)
        {
            if (result == null) return default(T);
            if (typeof(T) == typeof(AndroidJavaObject) && !(result is AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(result);
            if (result is T typed) return typed;
            if (typeof(T) == typeof(string)) return (T)(object)result.ToString();
            try { return (T)System.Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture); }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                Debug.LogError("[AndroidJavaObject] cannot convert " + result.GetType().Name + " to " + typeof(T).Name);
                return default(T);
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, false, null) { }
    }
}
