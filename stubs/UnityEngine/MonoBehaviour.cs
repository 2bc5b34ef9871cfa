// Stand-in for Unity 4's MonoBehaviour: the messages (Awake, OnEnable, Start, Update, ...) found by name on the class
// or its bases, any visibility, most derived first; coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;

        internal override void EngineAwake() { Messages.Send0(this, "Awake"); }
        internal override void EngineEnable() { Messages.Send0(this, "OnEnable"); }
        internal override void EngineDisable() { Messages.Send0(this, "OnDisable"); }
        internal override void EngineDestroy() { Messages.Send0(this, "OnDestroy"); }
        // Unity stops the coroutines of a deactivated object (not of a disabled behaviour).
        internal override void EngineDeactivated() { Scheduler.StopCoroutines(this, null); }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException("routine");
            return Scheduler.Start(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName)
        {
            // A name with no parameterless method throws here, because Invoke gets a null
            // MethodInfo; Unity instead logs that the coroutine couldn't be started.
            return Scheduler.Start(this, (IEnumerator)Messages.Invoke(Messages.Find(GetType(), methodName, 0), this, null), methodName);
        }
        // As Unity: only coroutines started by name are stopped by name.
        public void StopCoroutine(string methodName) { Scheduler.StopCoroutines(this, co => co.m_MethodName == methodName); }

        // ---- Invoke (scaled time; keeps running while the object is inactive, stops when it is destroyed) ----
        public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.AddInvoke(this, methodName, time, repeatRate); }
    }

    // Finds and calls script methods by name; exceptions thrown by them propagate unchanged.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

        // The methods of that name with 0 or 1 parameter, declared on the most derived class that has any.
        internal static MethodInfo[] FindAll(Type type, string name)
        {
            MethodInfo[] found;
            if (s_Cache.TryGetValue((type, name), out found)) return found;
            found = new MethodInfo[0];
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                List<MethodInfo> list = new List<MethodInfo>();
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
                if (list.Count > 0) { found = list.ToArray(); break; }
            }
            s_Cache[(type, name)] = found;
            return found;
        }

        // arity 0 or 1; -1: any.
        internal static MethodInfo Find(Type type, string name, int arity)
        {
            foreach (MethodInfo m in FindAll(type, name))
                if (arity < 0 || m.GetParameters().Length == arity) return m;
            return null;
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        // A life-cycle message (no parameter). An IEnumerator result runs as a coroutine (Start may be one).
        internal static bool Send0(MonoBehaviour mb, string name)
        {
            MethodInfo m = Find(mb.GetType(), name, 0);
            if (m == null) return false;
            Run(mb, m, null);
            return true;
        }

        // SendMessage: a method taking the value if it fits, else one taking nothing.
        internal static bool Send(MonoBehaviour mb, string name, object value, bool hasValue)
        {
            MethodInfo zero = null, one = null;
            foreach (MethodInfo m in FindAll(mb.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (zero == null) zero = m; }
                else if (one == null && Fits(ps[0].ParameterType, value)) one = m;
            }
            if (value != null && one != null) Run(mb, one, new[] { value });
            else if (zero != null) Run(mb, zero, null);
            else if (one != null) Run(mb, one, new[] { value ?? Default(one.GetParameters()[0].ParameterType) });
            else return false;
            return true;
        }

        static bool Fits(Type t, object value)
        {
            if (value == null) return true;
            return t.IsInstanceOfType(value);
        }
        static object Default(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : null; }

        static void Run(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            object r = Invoke(m, mb, args);
            IEnumerator routine = r as IEnumerator;
            if (routine != null && !mb.m_Destroyed) Scheduler.Start(mb, routine, null);
        }

        // An animation event: the parameter is chosen by the receiving method's parameter type, as in Unity.
        internal static void SendAnimationEvent(GameObject go, AnimationEvent evt)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                MethodInfo[] ms = FindAll(mb.GetType(), evt.functionName);
                if (ms.Length == 0) continue;
                MethodInfo m = ms[0];
                ParameterInfo[] ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    Type pt = ps[0].ParameterType;
                    object arg;
                    if (pt == typeof(AnimationEvent)) arg = evt;
                    else if (pt == typeof(string)) arg = evt.stringParameter;
                    else if (pt == typeof(float)) arg = evt.floatParameter;
                    else if (pt == typeof(int)) arg = evt.intParameter;
                    else if (pt.IsEnum) arg = Enum.ToObject(pt, evt.intParameter);
                    else if (typeof(Object).IsAssignableFrom(pt)) arg = evt.objectReferenceParameter;
                    else arg = Default(pt);
                    args = new[] { arg };
                }
                Run(mb, m, args);
                received = true;
            }
            if (!received && evt.messageOptions == SendMessageOptions.RequireReceiver)
                Debug.LogError("AnimationEvent '" + evt.functionName + "' on object '" + go.name + "' has no receiver!");
        }
    }
}
