// A plain stand-in for Unity's Android bridge (there is no Java side here): a Java class is a handler
// that the host registers under the class's name, standing for the Android wallpaper service.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal Action<string, object[]> handler;

        public void Call(string methodName, params object[] args) { handler(methodName, args); }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        static readonly Dictionary<string, Action<string, object[]>> classes = new Dictionary<string, Action<string, object[]>>();

        /// <summary>Host side: the Java class of that name; each call on it, or on its static objects, reaches the handler with the method's name and arguments.</summary>
        public static void Register(string className, Action<string, object[]> handler) { classes[className] = handler; }

        public AndroidJavaClass(string className)
        {
            if (!classes.TryGetValue(className, out handler))
                throw new Exception("java.lang.ClassNotFoundException: " + className);
        }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new()
        {
            return new T { handler = handler };
        }
    }
}
