// ObdaZa's helpers: id generator, worker threads with a main-thread queue, coroutine host, binding base.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace ObdaZa
{
    /// <summary>Snowflake-style ids: milliseconds since 2017 &lt;&lt; 12 | sequence; unique across instances.</summary>
    public class IdWorker
    {
        private static readonly object locker = new object();
        /// <summary>
        /// Ticks are 100 ns, so dividing by 10000 gives milliseconds; the same division is applied
        /// to UtcNow below.
        /// </summary>
        private static readonly long epoch = new DateTime(2017, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks / 10000;
        /// <summary>
        /// Static, so every IdWorker instance shares one clock and sequence under one lock, which
        /// keeps ids unique across instances.
        /// </summary>
        private static long lastTimestamp = -1;
        private static long sequence;

        public long nextId()
        {
            lock (locker)
            {
                long ts = DateTime.UtcNow.Ticks / 10000 - epoch;
                // If the clock goes back, the last timestamp is reused, so ids never decrease.
                if (ts < lastTimestamp) ts = lastTimestamp;
                if (ts == lastTimestamp)
                {
                    // The sequence has 12 bits (0-4095) per millisecond; the 4097th id in one
                    // millisecond wraps it to 0.
                    sequence = (sequence + 1) & 0xFFF;
                    // Example: lastTimestamp 1000 and sequence 4095 give ts 1001 and sequence 0; a
                    // later call while the clock still reads 1000 is lifted to 1001 by the check
                    // above.
                    if (sequence == 0) ts = ++lastTimestamp; // borrow the next millisecond
                }
                else sequence = 0;
                lastTimestamp = ts;
                // Example: ts 5 and sequence 3 give (5 << 12) | 3 = 20483.
                return (ts << 12) | sequence;
            }
        }
    }

    /// <summary>Named worker threads; work queued for the main thread runs when Update() is called.</summary>
    public static class ThreadsHelper
    {
        /// <summary>
        /// Keyed by name; starting a thread under a taken name replaces the entry.
        /// </summary>
        private static readonly Dictionary<string, Thread> threads = new Dictionary<string, Thread>();
        private static readonly List<Action> queue = new List<Action>();

        public static void StartThread(string name, Action action, bool isBackground, bool join)
        {
            Run(name, new Thread(() => Body(name, action)), isBackground, join);
        }

        public static void StartThread(string name, Action<object> action, object param, bool isBackground, bool join)
        {
            Run(name, new Thread(() => Body(name, () => action(param))), isBackground, join);
        }

        private static void Run(string name, Thread t, bool isBackground, bool join)
        {
            t.IsBackground = isBackground;
            t.Name = name;
            // Registered before Start, so the entry exists before the action can end.
            lock (threads) threads[name] = t;
            t.Start();
            if (join) t.Join();
        }

        private static void Body(string name, Action action)
        {
            // An interrupt ends the thread quietly; other exceptions are logged and not rethrown.
            try { action(); }
            catch (ThreadInterruptedException) { }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                lock (threads)
                {
                    Thread t;
                    // Removes the entry only while it still refers to this thread, so a newer
                    // thread started under the same name keeps its entry.
                    if (threads.TryGetValue(name, out t) && t == Thread.CurrentThread) threads.Remove(name);
                }
            }
        }

        public static void DestroyThread(string name)
        {
            Thread t;
            lock (threads)
            {
                if (!threads.TryGetValue(name, out t)) return;
                // The name is freed at once; Interrupt only takes effect when the thread blocks in
                // Sleep, Wait or Join, so a thread that never blocks runs on.
                threads.Remove(name);
            }
            if (t != Thread.CurrentThread) t.Interrupt();
        }

        public static void QueueOnMainThread(Action action)
        {
            // Callable from any thread; actions run in queue order on whichever thread calls
            // Update.
            lock (queue) queue.Add(action);
        }

        /// <summary>Runs, on the calling (main) thread, everything queued so far.</summary>
        public static void Update()
        {
            Action[] todo;
            lock (queue)
            {
                if (queue.Count == 0) return;
                // Copied and cleared under the lock and run outside it, so an action may queue
                // more work, which waits for the next Update.
                todo = queue.ToArray();
                queue.Clear();
            }
            // An exception here stops the rest of this batch, which has already left the queue.
            for (int i = 0; i < todo.Length; i++) todo[i]();
        }
    }

    /// <summary>Coroutine host for code that is not a MonoBehaviour; made on first use.</summary>
    public class SenseBehaviourHandler : MonoBehaviour
    {
        private static SenseBehaviourHandler instance;

        public static SenseBehaviourHandler Instance
        {
            get
            {
                // Unity's null check also treats a destroyed component as null, so a new host is
                // made after the old one is destroyed.
                if (instance == null)
                {
                    var go = new GameObject("SenseBehaviourHandler");
                    // Kept across scene loads, so coroutines running on it are not stopped by a
                    // scene change.
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<SenseBehaviourHandler>();
                }
                return instance;
            }
        }

        /// <summary>
        /// A host placed in a scene becomes the instance only if none exists yet.
        /// </summary>
        private void Awake() { if (instance == null) instance = this; }

        public Coroutine QuickStartCoroutine(IEnumerator routine) { return StartCoroutine(routine); }

        public void QuickCloseCoroutine(IEnumerator routine) { StopCoroutine(routine); }

        public Coroutine delaySec(float seconds, Action action) { return StartCoroutine(_delay(seconds, action)); }

        private IEnumerator _delay(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            if (action != null) action();
        }
    }

    /// <summary>Base of message listeners and of bindable models: NotifyProperty tells the binders a member changed.</summary>
    public class ObservableBehaviour : MonoBehaviour, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyProperty(string memberName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(memberName));
        }
    }

    /// <summary>Holds the model that binders in its children read and write; a change the model notifies reaches them.</summary>
    public class BindingContext : MonoBehaviour
    {
        private object data;
        internal readonly List<BindingBase> binders = new List<BindingBase>();

        public object DataInstance
        {
            get { return data; }
            set
            {
                // The old model is unsubscribed before the swap, so it no longer refreshes these
                // binders.
                Watch(false);
                data = value;
                Watch(true);
                // ToArray lets a binder's Action enable or disable binders, changing the list,
                // during the loop.
                foreach (var b in binders.ToArray()) b.Refresh(null);
            }
        }

        private void Watch(bool on)
        {
            var n = data as INotifyPropertyChanged;
            if (n == null) return;
            if (on) n.PropertyChanged += Changed; else n.PropertyChanged -= Changed;
        }

        private void Changed(object sender, PropertyChangedEventArgs e)
        {
            // Only bindings whose MemberName equals the changed property name are refreshed.
            foreach (var b in binders.ToArray()) b.Refresh(e.PropertyName);
        }

        private void OnDestroy() { Watch(false); }
    }

    /// <summary>Base of the UI binders: reads and writes members of the nearest BindingContext's model.</summary>
    public abstract class BindingBase : MonoBehaviour
    {
        public enum BindingFilter { Commands, Properties }

        [Serializable]
        public class BindingInfo
        {
            public string BindingName;
            public BindingFilter Filters;
            public Type[] FilterTypes;
            public string MemberName;
            public Action<object> Action { get; set; }
            public Func<bool> ShouldShow { get; set; }
        }

        private BindingContext context;
        public BindingContext Context
        {
            // Cached after the first found context; a null result is not cached, so later calls
            // search the parents again.
            get { return context != null ? context : (context = GetComponentInParent<BindingContext>()); }
        }

        public abstract void Init();

        private void OnEnable()
        {
            // A binder with no context above it is never registered and never refreshed.
            if (Context == null) return;
            Context.binders.Add(this);
            Refresh(null);
        }

        private void OnDisable()
        {
            if (Context != null) Context.binders.Remove(this);
        }

        /// <summary>Shows the model's value on each bound property binding (all, or those bound to member).</summary>
        internal void Refresh(string member)
        {
            // Read by reflection on each refresh: only public instance fields whose type is
            // exactly BindingInfo count.
            foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                var b = f.FieldType == typeof(BindingInfo) ? (BindingInfo)f.GetValue(this) : null;
                if (b == null || b.Action == null || b.Filters != BindingFilter.Properties || string.IsNullOrEmpty(b.MemberName)) continue;
                // member null refreshes all property bindings; a binding whose member is neither a
                // property nor a field of the model is skipped.
                if ((member == null || member == b.MemberName) && Member(b.MemberName) != null) b.Action(GetValue(b.MemberName));
            }
        }

        /// <summary>Calls the model's method of that name (a command) or writes its property or field.</summary>
        protected void SetValue(string member, object arg)
        {
            object model = Context == null ? null : Context.DataInstance;
            if (model == null || string.IsNullOrEmpty(member)) return;
            Type t = model.GetType();
            // A public method of the name wins over a property, then a field; GetMethod throws
            // AmbiguousMatchException when several public methods share the name.
            MethodInfo m = t.GetMethod(member);
            // A parameterless method is called without arg; any other gets arg as its only
            // argument, so a command method must take zero or one parameter.
            if (m != null) { m.Invoke(model, m.GetParameters().Length == 0 ? null : new[] { arg }); return; }
            PropertyInfo p = t.GetProperty(member);
            if (p != null) { p.SetValue(model, arg); return; }
            FieldInfo f = t.GetField(member);
            if (f != null) f.SetValue(model, arg);
        }

        /// <summary>The model's property or field of that name (null without one).</summary>
        private MemberInfo Member(string member)
        {
            object model = Context == null ? null : Context.DataInstance;
            if (model == null || string.IsNullOrEmpty(member)) return null;
            return (MemberInfo)model.GetType().GetProperty(member) ?? model.GetType().GetField(member);
        }

        protected object GetValue(string member)
        {
            MemberInfo m = Member(member);
            if (m is PropertyInfo) return ((PropertyInfo)m).GetValue(Context.DataInstance);
            return m == null ? null : ((FieldInfo)m).GetValue(Context.DataInstance);
        }
    }
}
