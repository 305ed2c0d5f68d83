// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy, AndroidJavaRunnable): every call goes to the device stand-in in AndroidSdk.cs.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        internal readonly string className;
        internal readonly object[] ctorArgs;
        /// <summary>
        /// The constructor only stores the class name and arguments and creates no Java object,
        /// whereas Unity's AndroidJavaObject constructs a real one through JNI.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { this.className = className; ctorArgs = args ?? new object[0]; }

        public void Call(string methodName, params object[] args) { AndroidDevice.Call(this, methodName, args ?? new object[0]); }
        public T Call<T>(string methodName, params object[] args) { return (T)AndroidDevice.Call(this, methodName, args ?? new object[0]); }
        public void CallStatic(string methodName, params object[] args) { AndroidDevice.CallStatic(className, methodName, args ?? new object[0]); }
        public T CallStatic<T>(string methodName, params object[] args) { return (T)AndroidDevice.CallStatic(className, methodName, args ?? new object[0]); }
        public T GetStatic<T>(string fieldName) { return (T)AndroidDevice.GetStatic(className, fieldName); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>A C# object the Java side calls back: Invoke runs the C# method of the same name and arity.</summary>
    public class AndroidJavaProxy
    {
        public readonly AndroidJavaClass javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = new AndroidJavaClass(javaInterface); }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            MethodInfo m = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null) throw new MissingMethodException("No such proxy method: " + javaInterface.className + "." + methodName);
            try { return m.Invoke(this, args) as AndroidJavaObject; }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }
    }
}
