// Stand-in for AOT.MonoPInvokeCallbackAttribute: marks a static method that native code calls back (needed under IL2CPP; a plain marker here).
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
