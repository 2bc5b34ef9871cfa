// Stand-in for NGUI 3's EventDelegate: a callback, or a (target, method name) pair as the inspector sets it.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public MonoBehaviour target;
    public string methodName;
    public bool oneShot;
    Callback mCallback;

    public EventDelegate(Callback call) { mCallback = call; }
    public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

    // False when the callback's object was destroyed or the method is missing.
    public bool isValid
    {
        get
        {
            if (mCallback != null)
            {
                Object owner = mCallback.Target as Object;
                return !(mCallback.Target is Object) || owner != null;
            }
            return target != null && FindMethod() != null;
        }
    }

    MethodInfo FindMethod()
    {
        if (string.IsNullOrEmpty(methodName)) return null;
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
            if (m != null) return m;
        }
        return null;
    }

    public bool Execute()
    {
        if (!isValid) return false;
        if (mCallback != null) mCallback();
        else FindMethod().Invoke(target, null);
        return true;
    }

    public override bool Equals(object obj)
    {
        if (obj is Callback call) return mCallback != null && mCallback.Equals(call);
        if (obj is EventDelegate ed)
            return mCallback != null ? mCallback.Equals(ed.mCallback) : (ed.mCallback == null && target == ed.target && methodName == ed.methodName);
        return false;
    }

    public override int GetHashCode() { return mCallback != null ? mCallback.GetHashCode() : (methodName ?? "").GetHashCode(); }

    // Runs every delegate of the list; a delegate may change the list while it runs (as NGUI allows).
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count;)
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                // An exception from a delegate leaves this loop, whereas NGUI catches and logs it
                // and goes on.
                del.Execute();
                if (i >= list.Count) break;
                if (list[i] != del) continue;
                if (del.oneShot) { list.RemoveAt(i); continue; }
            }
            ++i;
        }
    }

    /// <summary>
    /// A null list throws here, whereas NGUI logs a warning and returns null.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot = false)
    {
        foreach (EventDelegate ed in list) if (ed != null && ed.Equals(callback)) return ed;
        EventDelegate del = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(del);
        return del;
    }
}
