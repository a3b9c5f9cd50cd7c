// Stand-in for Unity's player loop: runs frames (Start, Update, coroutines, Invoke, LateUpdate, destroy queue) on a fixed clock.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class InvokeEntry { public MonoBehaviour owner; public string method; public double at; public float repeat; }
        class TimerEntry { public double at; public Action action; }
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly List<TimerEntry> s_timers = new List<TimerEntry>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();
        static int s_mainThread = Thread.CurrentThread.ManagedThreadId;

        public static float FrameTime { get; set; } = 1f / 30f;
        public static bool QuitRequested { get; internal set; }
        public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == s_mainThread;

        public static void Post(Action action) { if (action != null) s_posted.Enqueue(action); }

        internal static void Register(MonoBehaviour b) { if (!s_behaviours.Contains(b)) s_behaviours.Add(b); }
        internal static void AddCoroutine(Coroutine c) => s_coroutines.Add(c);
        internal static void StopCoroutines(Func<Coroutine, bool> match) { foreach (var c in s_coroutines.ToArray()) if (match(c)) c.Stop(); }
        internal static void AddTimer(float t, Action a) => s_timers.Add(new TimerEntry { at = Time.s_time + t, action = a });
        internal static void QueueDestroy(Object o) { if (!s_destroyQueue.Contains(o)) s_destroyQueue.Add(o); }
        internal static void AddInvoke(MonoBehaviour b, string m, float t, float repeat) => s_invokes.Add(new InvokeEntry { owner = b, method = m, at = Time.s_time + t, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour b, string m) => s_invokes.RemoveAll(e => e.owner == (object)b && (m == null || e.method == m));
        internal static bool IsInvoking(MonoBehaviour b, string m) => s_invokes.Any(e => e.owner == (object)b && (m == null || e.method == m));

        public static void RunFrame()
        {
            s_mainThread = Thread.CurrentThread.ManagedThreadId;
            // Each frame advances the clocks by exactly FrameTime (multiplied by timeScale for
            // scaled time), so deltaTime and realtimeSinceStartup follow this fixed step and not
            // the wall clock that Unity measures.
            Time.Advance(FrameTime);
            while (s_posted.TryDequeue(out var a)) Safe(a);
            SceneManagement.SceneManager.Tick();
            s_behaviours.RemoveAll(b => b.m_destroyed);
            var bs = s_behaviours.ToArray();
            // FixedUpdate runs exactly once per frame, and for a behaviour registered since the
            // last frame it runs before that behaviour's Start; Unity calls Start first and runs
            // FixedUpdate zero or more times a frame to keep a fixed timestep.
            foreach (var b in bs) if (Live(b)) Call(b, "FixedUpdate");
            foreach (var b in bs) if (Live(b) && !b.m_started) { b.m_started = true; Call(b, "Start"); }
            foreach (var b in bs) if (Live(b) && b.m_started) Call(b, "Update");
            foreach (var c in s_coroutines.ToArray()) if (!c.m_done && !c.WaitsEndOfFrame && c.m_lastFrame != Time.frameCount && c.Ready()) c.Step();
            RunInvokes();
            bs = s_behaviours.ToArray();
            foreach (var b in bs) if (Live(b) && b.m_started) Call(b, "LateUpdate");
            // OnGUI is called once per frame with no event, whereas Unity calls it once for each
            // GUI event, usually several times a frame.
            foreach (var b in bs) if (Live(b) && b.m_started) Call(b, "OnGUI");
            foreach (var c in s_coroutines.ToArray()) if (!c.m_done && c.WaitsEndOfFrame) c.Step();
            s_coroutines.RemoveAll(c => c.m_done);
            FlushDestroyQueue();
            Input.EndFrame();
        }
        static bool Live(MonoBehaviour b) => !b.m_destroyed && b.m_enabledCalled;
        static void Call(MonoBehaviour b, string name) { var m = Lifecycle.Find(b.GetType(), name); if (m != null) Lifecycle.Invoke(b, m, null); }
        static void Safe(Action a) { try { a(); } catch (Exception ex) { Debug.LogException(ex); } }

        static void RunInvokes()
        {
            foreach (var t in s_timers.Where(t => t.at <= Time.s_time).ToArray()) { s_timers.Remove(t); Safe(t.action); }
            foreach (var e in s_invokes.Where(e => e.at <= Time.s_time).ToArray())
            {
                if (!s_invokes.Contains(e)) continue;
                if (e.owner == null) { s_invokes.Remove(e); continue; }
                if (e.repeat > 0) e.at += e.repeat; else s_invokes.Remove(e);
                var m = Lifecycle.Find(e.owner.GetType(), e.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else Lifecycle.Invoke(e.owner, m, null);
            }
        }

        internal static void FlushDestroyQueue()
        {
            while (s_destroyQueue.Count > 0)
            {
                var o = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                if (o) { try { o.DestroyNow(); } catch (Exception ex) { Debug.LogException(ex); } }
            }
        }

        public static bool RunUntil(Func<bool> cond, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++) { if (cond()) return true; RunFrame(); }
            return cond();
        }

        public static void Reset()
        {
            s_mainThread = Thread.CurrentThread.ManagedThreadId;
            while (s_posted.TryDequeue(out _)) { }
            foreach (var go in GameObject.s_all.ToArray()) { go.m_destroyed = true; foreach (var c in go.m_components) c.m_destroyed = true; }
            GameObject.s_all.Clear();
            GameObject.s_deferDepth = GameObject.s_templateDepth = 0; GameObject.s_buildScene = null; GameObject.s_deferred.Clear();
            s_behaviours.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_timers.Clear(); s_destroyQueue.Clear();
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            SceneManagement.SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Screen.Reset();
            Debug.unityLogger.logEnabled = true;
        }
    }

    public static class Time
    {
        internal static double s_time, s_unscaled;
        static float s_dt, s_udt, s_scale = 1f;
        public static float deltaTime => s_dt;
        public static float unscaledDeltaTime => s_udt;
        public static float time => (float)s_time;
        public static float realtimeSinceStartup => (float)s_unscaled;
        public static float timeScale { get => s_scale; set => s_scale = Math.Max(0f, value); }
        public static int frameCount { get; private set; }
        internal static void Advance(float dt) { frameCount++; s_udt = dt; s_dt = dt * s_scale; s_time += s_dt; s_unscaled += dt; }
        internal static void Reset() { s_time = s_unscaled = 0; s_dt = s_udt = 0; s_scale = 1f; frameCount = 0; }
    }
}
