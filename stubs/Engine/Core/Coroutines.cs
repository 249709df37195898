// Stand-in for Unity's coroutines and Invoke scheduling (the engine is not available here): run by EngineLoop.Tick.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // Something a coroutine may yield that finishes later (WWW, AsyncOperation, ...): the scheduler polls IsDone.
    internal interface IEngineWaitable { bool IsDone { get; } }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal Coroutine waiter;      // the coroutine that yielded this one
        internal double resumeAt;
        internal int steppedFrame;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction, IEngineWaitable
    {
        /// <summary>
        /// isDone is the only member here; Unity's AsyncOperation also has progress, priority,
        /// allowSceneActivation and a completed event.
        /// </summary>
        public bool isDone { get; internal set; }
        bool IEngineWaitable.IsDone { get { return isDone; } }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            running.Add(c);
            Step(c);
            return c;
        }

        // Runs the routine up to its next yield and records what it waits for.
        static void Step(Coroutine c)
        {
            c.steppedFrame = Time.frameCount;
            bool more = false;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); }
            if (!more)
            {
                c.done = true;
                // The coroutine waiting for this one goes on in the same frame.
                if (c.waiter != null && c.waiter.waitFor == c && !c.waiter.done) Step(c.waiter);
                return;
            }
            object w = c.routine.Current;
            if (w is IEnumerator) w = Start(c.owner, (IEnumerator)w);
            if (w is Coroutine) ((Coroutine)w).waiter = c;
            if (w is WaitForSeconds) c.resumeAt = EngineLoop.time + ((WaitForSeconds)w).seconds - 1e-5;
            c.waitFor = w;
        }

        static bool Ready(Coroutine c)
        {
            object w = c.waitFor;
            if (w is WaitForEndOfFrame) return false;
            if (c.steppedFrame == Time.frameCount) return false;
            if (w is WaitForSeconds) return EngineLoop.time >= c.resumeAt;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is IEngineWaitable) return ((IEngineWaitable)w).IsDone;
            return true;
        }

        internal static void RunFrame(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done) continue;
                if (Object.IsNull(c.owner)) { c.done = true; continue; }
                if (endOfFrame ? c.waitFor is WaitForEndOfFrame : Ready(c)) Step(c);
            }
            running.RemoveAll(c => c.done);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running) if (ReferenceEquals(c.owner, owner)) c.done = true;
        }

        internal static void Clear() { running.Clear(); }
    }

    internal static class Invokes
    {
        class Entry { public MonoBehaviour owner; public string method; public double due; public float rate; public bool cancelled; }
        static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float time, float rate)
        {
            entries.Add(new Entry { owner = owner, method = method, due = EngineLoop.time + time - 1e-5, rate = rate });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Entry e in entries)
                if (ReferenceEquals(e.owner, owner) && e.method == method) e.cancelled = true;
        }

        internal static void RunFrame()
        {
            foreach (Entry e in entries.ToArray())
            {
                if (e.cancelled || EngineLoop.time < e.due) continue;
                if (Object.IsNull(e.owner)) { e.cancelled = true; continue; }
                if (e.rate > 0f) e.due += e.rate; else e.cancelled = true;
                if (Scene.Has(e.owner, e.method)) Scene.Call(e.owner, e.method);
                else Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
            }
            entries.RemoveAll(e => e.cancelled);
        }

        internal static void Clear() { entries.Clear(); }
    }
}
