// Stand-in for Unity's Android Java bridge and the SDK's Java-side classes (cn.prinevik.engine).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;

namespace UnityEngine
{
    // The Java classes are the stand-ins of this assembly, found by their full names.
    public class AndroidJavaObject : IDisposable
    {
        readonly Type type;
        readonly object obj;

        public AndroidJavaObject(string className, params object[] args) : this(className)
        {
            obj = Activator.CreateInstance(type, args);
        }

        private protected AndroidJavaObject(string className)
        {
            type = typeof(AndroidJavaObject).Assembly.GetType(className, true);
        }

        object Run(object target, string methodName, object[] args)
        {
            return type.GetMethods().First(m => m.Name == methodName && m.GetParameters().Length == args.Length).Invoke(target, args);
        }

        public void CallStatic(string methodName, params object[] args) => Run(null, methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => (T)Run(null, methodName, args);
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    // Java calls the interface it stands for; Invoke calls the proxy's own method of that name.
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m.Invoke(this, args) as AndroidJavaObject;
        }
    }
}

namespace cn.prinevik.engine
{
    public class VideoCapture
    {
        public static string getDirectoryDCIM()
        {
            return Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "DCIM")).FullName + "/";
        }
    }

    // Keeps the callback proxy and hands the native library a function that reaches proxy.call.
    public class PrineVikEngine
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void NativeCallBack(int command, string message);

        static AndroidJavaProxy proxy;
        static NativeCallBack native;

        [DllImport("PrineVik-Plugin")]
        static extern void _setCallBack(IntPtr fn);

        public static void setCallBack(AndroidJavaProxy callBack)
        {
            proxy = callBack;
            native = (command, message) => proxy.Invoke("call", new object[] { command, message });
            _setCallBack(Marshal.GetFunctionPointerForDelegate(native));
        }
    }
}
