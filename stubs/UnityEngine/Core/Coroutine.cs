// Stand-in for Unity's coroutine types and yield instructions, stepped by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        internal string m_methodName;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        object m_wait;
        double m_until;
        internal bool m_done;
        internal int m_lastFrame = -1;
        List<Coroutine> m_waiters;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_root = routine; m_stack.Push(routine); }
        internal bool WaitsEndOfFrame => m_wait is WaitForEndOfFrame;
        internal void Stop() { m_done = true; m_stack.Clear(); }

        internal bool Ready()
        {
            switch (m_wait)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= m_until;
                case AsyncOperation op: return op.isDone;
                case Coroutine co: return co.m_done;
                // Any other yielded value resumes in the next frame's coroutine pass after Update;
                // this includes WaitForFixedUpdate, which Unity resumes after the next
                // FixedUpdate.
                default: return true;
            }
        }

        internal void Step()
        {
            if (m_done) return;
            m_wait = null; m_lastFrame = Time.frameCount;
            while (m_stack.Count > 0)
            {
                if (m_owner == null || m_done) { Stop(); return; }
                var e = m_stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Stop(); return; }
                if (m_done) return;
                if (!more) { m_stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator nested) { m_stack.Push(nested); continue; }
                if (y is WaitForSeconds ws) m_until = Time.time + ws.m_Seconds;
                m_wait = y;
                if (y is Coroutine co && !co.m_done) (co.m_waiters ??= new List<Coroutine>()).Add(this);
                return;
            }
            m_done = true;
            if (m_waiters != null) foreach (var w in m_waiters) if (w.m_wait == (object)this) w.Step();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_pred;
        public WaitUntil(Func<bool> predicate) { m_pred = predicate; }
        public override bool keepWaiting => !m_pred();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_pred;
        public WaitWhile(Func<bool> predicate) { m_pred = predicate; }
        public override bool keepWaiting => m_pred();
    }

    public class AsyncOperation : YieldInstruction
    {
        volatile bool m_done;
        float m_progress;
        Action<AsyncOperation> m_completed;
        public bool isDone => m_done;
        public float progress => m_done ? 1f : m_progress;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (m_done) value?.Invoke(this); else m_completed += value; }
            remove { m_completed -= value; }
        }
        protected internal void SetProgress(float p) { m_progress = p; }
        protected internal void Complete()
        {
            if (!EngineLoop.IsMainThread) { EngineLoop.Post(Complete); return; }
            if (m_done) return;
            m_progress = 1f; m_done = true;
            var c = m_completed; m_completed = null;
            try { c?.Invoke(this); } catch (Exception ex) { Debug.LogException(ex); }
        }
    }
}
