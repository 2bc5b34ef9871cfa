// Stand-in for Unity 4's coroutines and Invoke: yield null (next frame), WaitForSeconds (scaled time),
// WaitForEndOfFrame, AsyncOperation, a Coroutine (waits for it) or a nested IEnumerator.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal object m_Wait;
        internal int m_WaitFrame;
        internal float m_WaitUntil;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Progress; } }
        /// <summary>
        /// Stored but never read in this stub, so setting it false does not hold the operation
        /// back. In Unity, false keeps a scene load from completing, with progress stopping at 0.9
        /// and isDone staying false, until it is set true again.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
    }

    internal static class Scheduler
    {
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string name;
            public float time;
            public float rate;   // < 0: once
        }

        internal static void Reset() { s_Coroutines.Clear(); s_Invokes.Clear(); }

        static bool Alive(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_GameObject != null && !mb.m_GameObject.isAsset && mb.m_GameObject.activeInHierarchy;
        }

        // Runs the routine at once up to its first yield, as Unity does.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!Alive(owner))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch { Finish(co); throw; }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { co.m_Stack.Push((IEnumerator)y); continue; }
                if (y is Coroutine && ((Coroutine)y).m_Done) continue;
                co.m_Wait = y;
                co.m_WaitFrame = Time.frameCount;
                if (y is WaitForSeconds) co.m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
                return;
            }
        }

        // A finished coroutine resumes those waiting for it at once.
        static void Finish(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            co.m_Wait = null;
            Transform.RemoveRef(s_Coroutines, co);
            foreach (Coroutine w in s_Coroutines.ToArray())
            {
                if (w.m_Done || !ReferenceEquals(w.m_Wait, co)) continue;
                if (Alive(w.m_Owner)) Advance(w); else Finish(w);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (ReferenceEquals(co.m_Owner, owner) && (match == null || match(co))) Finish(co);
        }

        // After Update: everything but WaitForEndOfFrame.
        internal static void ResumeFrame()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (!Alive(co.m_Owner)) { Finish(co); continue; }
                if (Ready(co)) Advance(co);
            }
        }

        static bool Ready(Coroutine co)
        {
            object w = co.m_Wait;
            bool later = Time.frameCount > co.m_WaitFrame;
            if (w is WaitForEndOfFrame) return false;
            if (w is WaitForSeconds) return later && Time.time >= co.m_WaitUntil;
            if (w is Coroutine) return ((Coroutine)w).m_Done;
            if (w is AsyncOperation) return later && ((AsyncOperation)w).isDone;
            return later;
        }

        // At the end of the frame: those that waited for it before this point.
        internal static void ResumeEndOfFrame()
        {
            List<Coroutine> waiting = s_Coroutines.FindAll(co => !co.m_Done && co.m_Wait is WaitForEndOfFrame);
            foreach (Coroutine co in waiting)
            {
                if (co.m_Done) continue;
                if (!Alive(co.m_Owner)) { Finish(co); continue; }
                Advance(co);
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string name, float delay, float rate)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, name = name, time = Time.time + delay, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string name)
        {
            s_Invokes.RemoveAll(e => ReferenceEquals(e.owner, owner) && (name == null || e.name == name));
        }

        internal static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (Time.time < e.time || !s_Invokes.Contains(e)) continue;
                if (e.rate > 0f) e.time += e.rate; else s_Invokes.Remove(e);
                if (!Messages.Send0(e.owner, e.name))
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
            }
        }

        internal static void OwnerDestroyed(MonoBehaviour owner)
        {
            StopCoroutines(owner, null);
            CancelInvokes(owner, null);
        }
    }
}
