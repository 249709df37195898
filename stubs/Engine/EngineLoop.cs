// Stand-in for Unity's player loop (the engine is not available here): the host and the tests drive the frames.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static int pendingWork;
        static int generation;
        internal static double time;

        public static int PendingWork { get { return Volatile.Read(ref pendingWork); } }
        public static event Action<float> Ticking;
        public static event Action Resetting;

        public static void Tick(float deltaTime)
        {
            time += deltaTime;
            Time.time = (float)time;
            Time.deltaTime = deltaTime;
            Time.frameCount++;
            Input.NextFrame();

            // Objects created by a Start get theirs in the same frame, before any Update (as in Unity).
            while (Scene.pendingStarts.Count > 0)
                foreach (Behaviour b in Scene.pendingStarts.ToArray())
                {
                    Scene.pendingStarts.Remove(b);
                    if (b.started || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    System.Collections.IEnumerator routine = Scene.Call(b, "Start") as System.Collections.IEnumerator;
                    if (routine != null) ((MonoBehaviour)b).StartCoroutine(routine);
                }
            // Tick calls only Start and Update on behaviours and has no FixedUpdate or LateUpdate
            // pass, both of which Unity's player loop also runs.
            foreach (MonoBehaviour b in Scene.behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) Scene.Call(b, "Update");
            Coroutines.RunFrame(false);
            Invokes.RunFrame();
            if (Ticking != null)
                foreach (Action<float> handler in Ticking.GetInvocationList()) Run(() => handler(deltaTime));
            int count = posted.Count;
            Action action;
            for (int i = 0; i < count && posted.TryDequeue(out action); i++) Run(action);
            Coroutines.RunFrame(true);
            Scene.RunDestroys();
        }

        static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public static bool TickUntil(Func<bool> condition, float timeoutSeconds = 30f)
        {
            double end = time + timeoutSeconds;
            while (!condition() && time < end)
            {
                if (PendingWork > 0) Thread.Sleep(10);
                Tick(0.05f);
            }
            return condition();
        }

        public static void Post(Action action) { posted.Enqueue(action); }

        public static void Background<T>(Func<Task<T>> work, Action<T> complete)
        {
            int gen = generation;
            Interlocked.Increment(ref pendingWork);
            Task.Run(work).ContinueWith(t => Post(() =>
            {
                if (gen != generation) return;
                Interlocked.Decrement(ref pendingWork);
                if (t.IsFaulted) Debug.LogException(t.Exception.GetBaseException());
                else complete(t.Result);
            }));
        }

        public static void Reset()
        {
            generation++;
            Scene.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            posted.Clear();
            Volatile.Write(ref pendingWork, 0);
            time = 0;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.frameCount = 0;
            Input.NextFrame();
            Input.NextFrame();
            Application.Reset();
            if (Resetting != null) Resetting();
        }

        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.prefabTemplate = true;
            return go;
        }
    }
}
