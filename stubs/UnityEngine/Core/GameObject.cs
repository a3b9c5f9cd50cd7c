// Stand-in for Unity's GameObject: components, activity, tags, Find, SendMessage by reflection, scene membership.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> s_all = new List<GameObject>();
        internal static int s_deferDepth, s_templateDepth;
        internal static SceneData s_buildScene;
        internal static readonly List<GameObject> s_deferred = new List<GameObject>();
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true, m_template;
        internal SceneData m_scene;
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Array.Empty<Type>()) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_template = s_templateDepth > 0;
            if (!m_template) { m_scene = s_buildScene ?? SceneManager.ActiveSceneData; s_all.Add(this); DeferWake(); }
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t)) || components.Any(NeedsRect);
            m_transform = rect ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            foreach (var t in components) if (!(t == typeof(Transform) || t == typeof(RectTransform))) AddComponent(t);
        }
        static bool NeedsRect(Type t) => t.GetCustomAttributes<RequireComponent>(true).Any(r => r.m_Type0 == typeof(RectTransform));

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is stored as the tag here, and null is stored as Untagged; Unity throws a
        /// UnityException for a tag that is not defined in the project.
        /// </summary>
        public string tag { get => m_tag; set => m_tag = value ?? "Untagged"; }
        /// <summary>
        /// The layer is stored without a range check; Unity accepts only 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        /// <summary>
        /// Compares the strings only; Unity logs an error when the tag is not defined in the
        /// project.
        /// </summary>
        public bool CompareTag(string t) => m_tag == t;
        public Scene scene { get { var r = m_transform.root.gameObject; return r.m_scene == null ? default : new Scene(r.m_scene); } }

        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && !m_destroyed && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            // A destroyed object silently ignores SetActive here; in Unity, accessing a destroyed
            // GameObject throws MissingReferenceException.
            if (m_destroyed || m_activeSelf == value) return;
            m_activeSelf = value;
            RefreshState();
        }

        internal bool CanWake => !m_template && s_deferDepth == 0;
        internal static void EndDefer()
        {
            if (--s_deferDepth > 0) return;
            var list = s_deferred.ToArray();
            s_deferred.Clear();
            foreach (var g in list) g.RefreshState();
        }
        internal void DeferWake() { if (!m_template && s_deferDepth > 0 && !s_deferred.Contains(this)) s_deferred.Add(this); }
        internal void RefreshState()
        {
            if (!CanWake) { DeferWake(); return; }
            bool act = activeInHierarchy;
            foreach (var c in m_components.ToArray())
            {
                if (m_destroyed) return;
                if (c is Behaviour b && !b.m_destroyed) b.RefreshState(act);
            }
            foreach (var t in m_transform.m_children.ToArray()) t.gameObject.RefreshState();
        }

        internal void MoveToScene(SceneData s) { var r = m_transform.root.gameObject; r.m_scene = s; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            // Returns null for a destroyed object, where Unity throws MissingReferenceException.
            if (m_destroyed) return null;
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (type == typeof(RectTransform) && !(m_transform is RectTransform)) ReplaceTransform(new RectTransform());
                return m_transform;
            }
            if (type.IsAbstract) { Debug.LogError("Cannot add component of abstract type " + type.Name); return null; }
            foreach (var rc in type.GetCustomAttributes<RequireComponent>(true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is MonoBehaviour) SerializedDefaults(c);
            AttachComponent(c);
            if (c is Behaviour b) b.RefreshState(activeInHierarchy);
            return c;
        }
        // As Unity's serializer does: null serialized strings, arrays, lists, events and [Serializable] classes start empty.
        static void SerializedDefaults(Component c)
        {
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.GetValue(c) != null) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) || typeof(Events.UnityEventBase).IsAssignableFrom(ft)
                        || ft.IsClass && !ft.IsAbstract && !ft.IsGenericType && ft.Assembly != typeof(object).Assembly && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(c, Activator.CreateInstance(ft));
                }
        }

        internal void AttachComponent(Component c) { c.m_gameObject = this; m_components.Add(c); }

        internal void ReplaceTransform(Transform nt)
        {
            var old = m_transform;
            nt.m_gameObject = this;
            nt.CopyFrom(old);
            nt.m_parent = old.m_parent;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = nt;
            nt.m_children.AddRange(old.m_children);
            foreach (var ch in nt.m_children) ch.m_parent = nt;
            old.m_children.Clear();
            old.m_destroyed = true;
            m_components[0] = nt;
            m_transform = nt;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c));
        public Component GetComponent(string type) => m_components.FirstOrDefault(c => !c.m_destroyed && TypeMatches(c.GetType(), type));
        static bool TypeMatches(Type t, string name) { for (; t != null; t = t.BaseType) if (t.Name == name || t.FullName == name) return true; return false; }
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            Collect(this, type, includeInactive, list);
            return list.ToArray();
        }
        static void Collect(GameObject go, Type type, bool inactive, List<Component> list)
        {
            if (!inactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents(type));
            foreach (var ch in go.m_transform.m_children.ToArray()) Collect(ch.gameObject, type, inactive, list);
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type) => GetComponentsInParent(type, false).FirstOrDefault();
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            for (var t = m_transform; t != null; t = t.m_parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents(type));
            return list.ToArray();
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var parts = name.TrimStart('/').Split('/');
            bool rooted = name.StartsWith("/");
            foreach (var go in s_all.ToArray())
            {
                if (go.m_destroyed || !go.activeInHierarchy || go.name != parts[0]) continue;
                if (rooted && go.m_transform.m_parent != null) continue;
                if (parts.Length == 1) return go;
                var t = go.m_transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }


        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = false;
            foreach (var go in GetComponentsInChildren<Transform>().Select(t => t.gameObject)) any |= go.Deliver(methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        internal bool Deliver(string methodName, object value)
        {
            bool any = false;
            foreach (var c in m_components.ToArray())
            {
                if (c.m_destroyed || !(c is MonoBehaviour)) continue;
                var m = Lifecycle.FindMessage(c.GetType(), methodName, value);
                if (m == null) continue;
                any = true;
                var ps = m.GetParameters();
                Lifecycle.Invoke(c, m, ps.Length == 0 ? null : new[] { value });
            }
            return any;
        }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            var all = m_transform.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
            foreach (var g in all) foreach (var c in g.m_components.ToArray()) if (c is Behaviour b) b.Disable();
            foreach (var g in all) foreach (var c in g.m_components.ToArray()) if (c is Behaviour b) b.CallDestroy();
            if (m_transform.m_parent != null) { m_transform.m_parent.m_children.Remove(m_transform); m_transform.m_parent = null; }
            foreach (var g in all)
            {
                g.m_destroyed = true;
                foreach (var c in g.m_components) c.m_destroyed = true;
                s_all.Remove(g);
            }
        }
    }
}
