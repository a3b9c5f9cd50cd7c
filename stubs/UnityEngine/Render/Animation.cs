// Stand-in for Unity's animation: AnimationCurve evaluated for real (Hermite), clips keep curves and sample them onto objects, legacy Animation keeps states on the game clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    public class AnimationCurve
    {
        List<Keyframe> m_Keys = new List<Keyframe>();
        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;
        public Keyframe[] keys { get => m_Keys.ToArray(); set => m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToList(); }
        public int length => m_Keys.Count;

        public int AddKey(Keyframe key)
        {
            if (m_Keys.Any(k => k.time == key.time)) return -1;
            int i = m_Keys.FindIndex(k => k.time > key.time); if (i < 0) i = m_Keys.Count;
            m_Keys.Insert(i, key); return i;
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (n == 1) return m_Keys[0].value;
            float t0 = m_Keys[0].time, t1 = m_Keys[n - 1].time, len = t1 - t0;
            if (time < t0 || time > t1)
            {
                var mode = time < t0 ? preWrapMode : postWrapMode;
                if (len > 0f && mode == WrapMode.Loop) time = t0 + Mathf.Repeat(time - t0, len);
                else if (len > 0f && mode == WrapMode.PingPong) time = t0 + Mathf.PingPong(time - t0, len);
                else return time < t0 ? m_Keys[0].value : m_Keys[n - 1].value;
            }
            int i = 0;
            while (i < n - 2 && time >= m_Keys[i + 1].time) i++;
            Keyframe a = m_Keys[i], b = m_Keys[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return time >= b.time ? b.value : a.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t, m0 = a.outTangent * dt, m1 = b.inTangent * dt;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * m1;
        }
    }

    public class AnimationClip : Object
    {
        class Binding { public string path; public Type type; public string property; public AnimationCurve curve; }
        readonly List<Binding> m_Bindings = new List<Binding>();
        public bool legacy { get; set; }
        public float length => m_Bindings.Count == 0 ? 0f : m_Bindings.Max(b => b.curve.length > 0 ? b.curve.keys[b.curve.length - 1].time : 0f);

        /// <summary>
        /// This stub applies the curve whatever legacy is set to. Unity applies SetCurve at runtime
        /// only to legacy clips.
        /// </summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            m_Bindings.RemoveAll(b => b.path == relativePath && b.type == type && b.property == propertyName);
            if (curve != null) m_Bindings.Add(new Binding { path = relativePath ?? "", type = type, property = propertyName, curve = curve });
        }
        public void ClearCurves() => m_Bindings.Clear();

        // Flips the sign of rotation keys whose quaternion points away from the previous key's.
        public void EnsureQuaternionContinuity()
        {
            foreach (var g in m_Bindings.Where(b => b.property.StartsWith("m_LocalRotation.") || b.property.StartsWith("localRotation.")).GroupBy(b => (b.path, b.type)))
            {
                var c = new Dictionary<string, Binding>();
                foreach (var b in g) c[b.property.Substring(b.property.Length - 1)] = b;
                if (!new[] { "x", "y", "z", "w" }.All(c.ContainsKey)) continue;
                var ks = new[] { c["x"].curve.keys, c["y"].curve.keys, c["z"].curve.keys, c["w"].curve.keys };
                int n = ks.Min(k => k.Length);
                for (int i = 1; i < n; i++)
                {
                    float dot = 0f; for (int j = 0; j < 4; j++) dot += ks[j][i - 1].value * ks[j][i].value;
                    if (dot < 0f) for (int j = 0; j < 4; j++) { ks[j][i].value = -ks[j][i].value; ks[j][i].inTangent = -ks[j][i].inTangent; ks[j][i].outTangent = -ks[j][i].outTangent; }
                }
                c["x"].curve.keys = ks[0]; c["y"].curve.keys = ks[1]; c["z"].curve.keys = ks[2]; c["w"].curve.keys = ks[3];
            }
        }

        public void SampleAnimation(GameObject go, float time)
        {
            if (go == null) return;
            foreach (var b in m_Bindings)
            {
                var t = string.IsNullOrEmpty(b.path) ? go.transform : go.transform.Find(b.path);
                if (t != null) Apply(t, b.type, b.property, b.curve.Evaluate(time));
            }
        }

        static void Apply(Transform t, Type type, string prop, float v)
        {
            int dot = prop.LastIndexOf('.');
            string head = dot < 0 ? prop : prop.Substring(0, dot), comp = dot < 0 ? null : prop.Substring(dot + 1);
            if (type == typeof(Transform))
            {
                switch (head)
                {
                    case "m_LocalPosition": case "localPosition": t.localPosition = Set(t.localPosition, comp, v); break;
                    case "m_LocalScale": case "localScale": t.localScale = Set(t.localScale, comp, v); break;
                    case "localEulerAngles": case "localEulerAnglesRaw": case "localEulerAnglesBaked": t.localEulerAngles = Set(t.localEulerAngles, comp, v); break;
                    case "m_LocalRotation": case "localRotation": var q = t.localRotation; q[IndexOf(comp)] = v; t.localRotation = q; break;
                }
                return;
            }
            if (type == typeof(GameObject)) { if (head == "m_IsActive") t.gameObject.SetActive(v > 0.5f); return; }
            var c = type == null ? null : t.GetComponent(type);
            if (c == null) return;
            if (head == "m_Enabled")
            {
                bool on = v > 0.5f;
                if (c is Behaviour be) be.enabled = on; else if (c is Renderer r) r.enabled = on; else if (c is Collider co) co.enabled = on;
                return;
            }
            if (c is Renderer rend && prop.StartsWith("material."))
            {
                var parts = prop.Split('.'); var mats = rend.sharedMaterials; var m = mats.Length > 0 ? mats[0] : null;
                if (m == null) return;
                if (parts.Length == 2) m.SetFloat(parts[1], v);
                else { var col = m.GetColor(parts[1]); col[IndexOf(parts[2])] = v; m.SetColor(parts[1], col); }
                return;
            }
            SetMember(c, head, comp, v);
        }

        static int IndexOf(string comp) => comp == "x" || comp == "r" ? 0 : comp == "y" || comp == "g" ? 1 : comp == "z" || comp == "b" ? 2 : 3;
        static Vector3 Set(Vector3 o, string comp, float v) { o[Math.Min(IndexOf(comp), 2)] = v; return o; }

        // Any other property: a public or serialized float/int/bool member, or one component of a vector/colour member.
        static void SetMember(object target, string name, string comp, float v)
        {
            const BindingFlags F = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var type = target.GetType();
            var p = type.GetProperty(name, F); var f = p == null ? type.GetField(name, F) : null;
            if (p == null && f == null && name.StartsWith("m_") && name.Length > 2) { string n2 = char.ToLowerInvariant(name[2]) + name.Substring(3); p = type.GetProperty(n2, F); f = p == null ? type.GetField(n2, F) : null; }
            var mt = p?.PropertyType ?? f?.FieldType; if (mt == null) return;
            object val;
            if (mt == typeof(bool)) val = v > 0.5f;
            else if (mt == typeof(float) || mt == typeof(int)) val = Convert.ChangeType(v, mt);
            else
            {
                var idx = comp == null ? null : mt.GetProperty("Item", new[] { typeof(int) }); if (idx == null) return;
                val = p != null ? p.GetValue(target) : f.GetValue(target);
                idx.SetValue(val, v, new object[] { IndexOf(comp) });
            }
            if (p != null && p.CanWrite) p.SetValue(target, val); else f?.SetValue(target, val);
        }
    }

    /// <summary>
    /// This state has no wrapMode, so it counts as active only until its clip's length, or until it
    /// runs back to zero at negative speed. Unity's AnimationState can loop or ping-pong by its
    /// wrapMode.
    /// </summary>
    public class AnimationState
    {
        float m_Time, m_Stamp, m_Speed = 1f; bool m_Running;
        internal string m_Name;
        public AnimationClip clip { get; internal set; }
        internal bool running { get => m_Running; set { m_Time = time; m_Stamp = Time.time; m_Running = value; } }
        public float time { get => m_Running ? m_Time + (Time.time - m_Stamp) * m_Speed : m_Time; set { m_Time = value; m_Stamp = Time.time; } }
        public float speed { get => m_Speed; set { m_Time = time; m_Stamp = Time.time; m_Speed = value; } }
        internal bool Active => m_Running && (m_Speed >= 0f ? time < clip.length : time > 0f);
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public bool isPlaying => m_States.Any(s => s.Active);
        public AnimationState this[string name] => m_States.Find(s => s.m_Name == name);
        public IEnumerator GetEnumerator() => m_States.ToList().GetEnumerator();

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            m_States.RemoveAll(s => s.m_Name == newName);
            m_States.Add(new AnimationState { m_Name = newName, clip = clip });
        }

        public bool Play()
        {
            if (clip == null) return false;
            var s = m_States.Find(x => x.clip == clip);
            if (s == null) { AddClip(clip, clip.name); s = m_States[m_States.Count - 1]; }
            return Play(s.m_Name);
        }
        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (var o in m_States) if (o != s) { o.running = false; o.time = 0f; }
            if (!s.running) { if (s.time >= s.clip.length) s.time = 0f; s.running = true; }
            return true;
        }
        public void Stop() { foreach (var s in m_States) { s.running = false; s.time = 0f; } }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public bool IsName(string name) => m_Name != null && (m_Name == name || m_Name.EndsWith("." + name));
    }

    public class Animator : Behaviour
    {
        AnimatorStateInfo m_State;
        /// <summary>
        /// This stub accepts and records any name. Unity's Animator logs a warning when no state of
        /// that name exists.
        /// </summary>
        public void Play(string stateName) => m_State = new AnimatorStateInfo { m_Name = stateName };
        /// <summary>
        /// layerIndex is ignored, and the info holds only the last name given to Play. Unity's
        /// AnimatorStateInfo also carries per-layer times, length and hashes, none of which exist
        /// here.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => m_State;
    }
}
