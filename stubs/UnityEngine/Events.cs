// Stand-in for Unity's UnityEvent/UnityAction (UnityEngine.Events).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Persistent calls are the ones a view wires (target component + method, like the Inspector); they survive Instantiate,
    // re-pointed (with object arguments) to the copy. Runtime listeners (AddListener) are not copied, as in Unity.
    public abstract class UnityEventBase
    {
        internal class PersistentCall { public Object target; public MethodInfo method; public object[] args; }
        internal List<PersistentCall> persistent = new List<PersistentCall>();

        // args == null: a one-parameter method receives the event's value; otherwise args are passed as given.
        public void AddPersistentListener(Object target, MethodInfo method, object[] args)
        {
            persistent.Add(new PersistentCall { target = target, method = method, args = args });
        }

        protected void InvokePersistent(object value, bool hasValue)
        {
            foreach (PersistentCall p in persistent.ToArray())
            {
                if (p.target == null) continue;
                object[] a = p.args ?? (p.method.GetParameters().Length == 1 && hasValue ? new[] { value } : null);
                try { p.method.Invoke(p.target, a); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            UnityEventBase e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (PersistentCall p in persistent)
                e.persistent.Add(new PersistentCall { target = p.target != null && map.TryGetValue(p.target, out Object m) ? m : p.target, method = p.method,
                    args = p.args == null ? null : Array.ConvertAll(p.args, a => a is Object o && map.TryGetValue(o, out Object n) ? n : a) });
            return e;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke()
        {
            InvokePersistent(null, false);
            foreach (UnityAction c in calls.ToArray()) c();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0, true);
            foreach (UnityAction<T0> c in calls.ToArray()) c(arg0);
        }
    }
}
