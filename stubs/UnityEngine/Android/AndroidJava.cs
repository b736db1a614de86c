// Stand-in for Unity's Android Java bridge (AndroidJavaClass, AndroidJavaObject, AndroidJavaProxy): this is not an Android player, so reaching Java throws.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected AndroidJavaObject() { }

        public T CallStatic<T>(string methodName, params object[] args) => throw NoJava();
        public T GetStatic<T>(string fieldName) => throw NoJava();
        public void Dispose() { }

        internal static Exception NoJava() => new PlatformNotSupportedException("AndroidJavaObject: Java is only reachable on an Android player.");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) => throw NoJava();
    }

    public class AndroidJavaProxy
    {
        public readonly string javaInterfaceName;
        public AndroidJavaProxy(string javaInterface) { javaInterfaceName = javaInterface; }
    }
}
