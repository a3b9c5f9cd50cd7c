// Stand-in for Unity's instantiate-by-serialization: copies serialized fields of a GameObject hierarchy, remapping inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
        {
            var pairs = new List<(Component, Component)>();
            var clone = CloneObjects(src, map, pairs);
            foreach (var (s, d) in pairs) if (!(s is Transform)) CopyFields(s, d, map, 0);
            return clone;
        }

        static GameObject CloneObjects(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, isStatic = src.isStatic, hideFlags = src.hideFlags };
            go.m_activeSelf = src.m_activeSelf;
            map[src] = go;
            if (src.m_transform is RectTransform) go.ReplaceTransform(new RectTransform());
            go.m_transform.CopyFrom(src.m_transform);
            map[src.m_transform] = go.m_transform;
            foreach (var c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachComponent(nc);
                if (c is Behaviour b) ((Behaviour)nc).SetEnabledSilently(b.enabled);
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var ch in src.m_transform.m_children)
            {
                var cc = CloneObjects(ch.gameObject, map, pairs);
                cc.m_transform.m_parent = go.m_transform;
                go.m_transform.m_children.Add(cc.m_transform);
                cc.m_scene = null;
            }
            return go;
        }

        internal static Object CloneAsset(Object original)
        {
            // Only arrays and generic collections with an interface-taking constructor get new
            // copies; other reference fields, such as a nested serializable object, stay shared
            // with the original, whereas Unity's Instantiate copies them through serialization.
            var o = original.CloneShallow();
            for (var t = o.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(Flags))
                {
                    var v = f.GetValue(o);
                    if (v is Array a) f.SetValue(o, a.Clone());
                    else if (v != null && v.GetType().IsGenericType && v is IEnumerable)
                    {
                        var ctor = v.GetType().GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(v) && c.GetParameters()[0].ParameterType.IsInterface);
                        if (ctor != null) f.SetValue(o, ctor.Invoke(new[] { v }));
                    }
                }
            o.name = original.name + "(Clone)";
            return o;
        }

        static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly && (t.Namespace ?? "").StartsWith("UnityEngine");

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth, bool all = false)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                bool standIn = all || IsStandIn(t);
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(CompilerGeneratedAttribute)) && !standIn) continue;
                    if (!standIn && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    if (!Serializable(f.FieldType, standIn)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth, standIn));
                }
            }
        }

        static bool Serializable(Type t, bool standIn)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t == typeof(IntPtr)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType(), standIn);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], standIn);
            if (t.IsInterface || t.IsAbstract || typeof(IEnumerable).IsAssignableFrom(t)) return false;
            return standIn || Ser(t) || t.IsValueType && t.Namespace == "UnityEngine";
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth, bool standIn)
        {
            // A null field of a [Serializable] class type stays null in the clone; Unity fills
            // such a field with a new default instance instead.
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || v is decimal) return v;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            if (v is Delegate) return null;
            var t = v.GetType();
            if (t.IsValueType && t.Namespace == "UnityEngine" && t.Assembly == typeof(Object).Assembly && !HasRefs(t)) return v;
            if (depth > 10) return null;
            // A plain serializable object reached from two fields is copied once, and both clone
            // fields point to that one copy; Unity's serializer gives each field its own copy.
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1, standIn), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth + 1, standIn));
                return nl;
            }
            if (!standIn && !Ser(t)) return null;
            if (v is IEnumerable) return null;
            object n = t.IsValueType ? v : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType) map[v] = n;
            CopyFields(v, n, map, depth + 1, standIn && !IsStandIn(t) ? false : standIn);
            return n;
        }
#pragma warning disable SYSLIB0050
        static bool Ser(Type t) => t.IsSerializable;
#pragma warning restore SYSLIB0050
        static bool HasRefs(Type t) => t.GetFields(Flags).Any(f => !f.FieldType.IsValueType);
    }
}
