// Stand-in for Unity's UnityEngine.Events.UnityEvent family: Invoke really calls the listeners added,
// and first the persistent calls that a view gives (Unity's serialized listeners).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        // Listeners added in code are not serialized, so a clone of the object starts without them
        // (the stand-in's Instantiate copies no delegate field). A delegate is immutable, so listeners
        // added or removed while the event runs take effect on the next Invoke.
        protected Delegate listeners;

        protected void Add(Delegate listener)
        {
            listeners = Delegate.Combine(listeners, listener);
        }

        public void RemoveAllListeners()
        {
            listeners = null;
        }

        // A view's listener: {"target": {"ref": "."}, "method": "ActivateLink", "argument": "PLAY_VIEW"}. Without an
        // argument, the method gets the event's own arguments (a dynamic call), or none.
        [Serializable]
        public class PersistentCall
        {
            public Object target;
            public string method;
            public string argument;
        }

        public List<PersistentCall> calls = new List<PersistentCall>();

        protected void InvokePersistent(params object[] args)
        {
            foreach (var call in calls)
            {
                if (call.target == null) continue;
                // A GameObject target stands for the component of its that has the method.
                var targets = call.target is GameObject go ? (IEnumerable<Object>)go.GetComponents<Component>() : new[] { call.target };
                foreach (var target in targets)
                    if (Call(target, call, args)) break;
            }
        }

        static bool Call(Object target, PersistentCall call, object[] args)
        {
            foreach (var m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                var ps = m.GetParameters();
                bool fixedArgument = !string.IsNullOrEmpty(call.argument);
                bool dynamic = !fixedArgument && ps.Length > 0 && ps.Length == args.Length &&
                    ps.Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(fits => fits);
                if (m.Name != call.method || ps.Length != (fixedArgument ? 1 : 0) && !dynamic) continue;
                m.Invoke(target, dynamic ? args : ps.Length == 0 ? null : new[] { Convert.ChangeType(call.argument, ps[0].ParameterType) });
                return true;
            }
            return false;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void Invoke()
        {
            InvokePersistent();
            ((UnityAction)listeners)?.Invoke();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            ((UnityAction<T0>)listeners)?.Invoke(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(arg0, arg1);
            ((UnityAction<T0, T1>)listeners)?.Invoke(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            InvokePersistent(arg0, arg1, arg2);
            ((UnityAction<T0, T1, T2>)listeners)?.Invoke(arg0, arg1, arg2);
        }
    }
}
