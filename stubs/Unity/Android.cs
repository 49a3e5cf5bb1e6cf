// Stand-in for the Unity engine (UnityEngine): AndroidJavaObject / AndroidJavaClass, dispatched to objects the host registers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message)
            : base(message)
        {
        }

        public AndroidJavaException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        private readonly object _target;
        private readonly string _className;

        internal AndroidJavaObject(string className, object target)
        {
            _className = className;
            _target = target;
        }

        /// <summary>
        /// Unity calls a static Java method here. This stub instead invokes the first public static
        /// or instance method of the registered .NET object whose name and argument count match and
        /// whose parameters accept the converted arguments.
        /// </summary>
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Convert<ReturnType>(Dispatch(methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Dispatch(methodName, args);
        }

        /// <summary>
        /// This does nothing in this stub, whereas Unity's Dispose releases the Java object
        /// reference that the wrapper holds.
        /// </summary>
        public void Dispose()
        {
        }

        private object Dispatch(string methodName, object[] args)
        {
            object target = _target;
            args = args ?? new object[0];
            foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (method.Name != methodName || parameters.Length != args.Length || method.IsGenericMethodDefinition)
                {
                    continue;
                }
                object[] converted = new object[args.Length];
                bool fits = true;
                for (int i = 0; i < args.Length && fits; i++)
                {
                    fits = TryConvert(args[i], parameters[i].ParameterType, out converted[i]);
                }
                if (!fits)
                {
                    continue;
                }
                try
                {
                    return method.Invoke(method.IsStatic ? null : target, converted);
                }
                catch (TargetInvocationException e)
                {
                    throw new AndroidJavaException((e.InnerException ?? e).GetType().FullName + ": " + (e.InnerException ?? e).Message, e.InnerException ?? e);
                }
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: no static method " + methodName + " with " + args.Length + " arguments in " + _className);
        }

        private static bool TryConvert(object value, Type type, out object result)
        {
            result = null;
            if (value == null)
            {
                return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            }
            if (type.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            try
            {
                Type plain = Nullable.GetUnderlyingType(type) ?? type;
                if (plain.IsEnum)
                {
                    result = Enum.ToObject(plain, value);
                    return true;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(plain))
                {
                    result = System.Convert.ChangeType(value, plain, System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        private static T Convert<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }
            if (value is T direct)
            {
                return direct;
            }
            object converted;
            if (TryConvert(value, typeof(T), out converted))
            {
                return (T)converted;
            }
            throw new AndroidJavaException("cannot convert " + value.GetType().FullName + " to " + typeof(T).FullName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        private static readonly Dictionary<string, object> Registry = new Dictionary<string, object>();

        /// <summary>
        /// The class is looked up in the host registry, not in the Java VM as Unity does. An
        /// unregistered name throws an AndroidJavaException that reads as a ClassNotFoundException.
        /// </summary>
        public AndroidJavaClass(string className)
            : base(className, LookupOrThrow(className))
        {
        }

        /// <summary>For the host: the object that answers the calls made to the Java class of that name.</summary>
        public static void Register(string javaClassName, object target)
        {
            lock (Registry)
            {
                Registry[javaClassName] = target;
            }
        }

        internal static object LookupOrThrow(string className)
        {
            lock (Registry)
            {
                object target;
                if (className != null && Registry.TryGetValue(className, out target) && target != null)
                {
                    return target;
                }
            }
            throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
        }

        internal static void ClearRegistry()
        {
            lock (Registry)
            {
                Registry.Clear();
            }
        }
    }
}
