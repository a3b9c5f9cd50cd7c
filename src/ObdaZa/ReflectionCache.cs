/*
 * Keeps one shared instance per Type that holds the public members from GetMembers, so lookups by
 * name do not repeat reflection. Get creates the instance on first request and returns the stored
 * one afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ObdaZa
{
    public class ReflectionCache
    {
        public Type Type;
        public MemberInfo[] Members;

        static Dictionary<Type, ReflectionCache> Cache = new Dictionary<Type, ReflectionCache>();

        public ReflectionCache(Type t)
        {
            Type = t;
            Members = t.GetMembers().ToArray();
        }

        public MemberInfo GetMember(string name)
        {
            // Returns the first member with an exactly equal name, or null if none has it. For
            // overloaded methods, which share a name, only the first in the array is found.
            return Members.FirstOrDefault(o => o.Name == name);
        }

        public static ReflectionCache Get<T>()
        {
            return Get(typeof(T));
        }

        public static ReflectionCache Get(Type type)
        {
            if (Cache.ContainsKey(type))
                return Cache[type];

            Cache.Add(type, new ReflectionCache(type));
            return Cache[type];
        }
    }
}
