/*
 * Hands out one cached instance per type, so repeated requests for the same type, by name, Type or
 * generic argument, return the same object. All three overloads share one static dictionary, so
 * even separate factory instances share their objects.
 */
namespace ObdaZa
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class SingletonObjectFactory : IObjectFactory
    {
        /// <summary>
        /// Created on first use inside the lock and shared across every SingletonObjectFactory.
        /// </summary>
        private static Dictionary<Type, object> _cachedObjects = null;
        private Dictionary<Type, object> CachedObjects
        {
            get
            {
                lock (_lock)
                {
                    if (_cachedObjects == null)
                    {
                        _cachedObjects = new Dictionary<Type, object>();
                    }

                    return _cachedObjects;
                }
            }
        }

        public object AcquireObject(string className)
        {
            // The name is turned into a Type first, so it shares its cache entry with
            // AcquireObject(Type).
            return AcquireObject(TypeFinder.ResolveType(className));
        }

        public object AcquireObject(Type type)
        {
            if (CachedObjects.ContainsKey(type) == true)
            {
                return CachedObjects[type];
            }

            lock (_lock)
            {
                // Activator.CreateInstance with nonPublic false needs a public parameterless
                // constructor on the type.
                CachedObjects.Add(type, Activator.CreateInstance(type, false));
                return CachedObjects[type];
            }
        }

        public object AcquireObject<TInstance>() 
            where TInstance : class, new()
        {
            // Keyed by the same Type as the other overloads, so AcquireObject<Foo>() and
            // AcquireObject(typeof(Foo)) return one object.
            Type type = typeof(TInstance);

            if (CachedObjects.ContainsKey(type) == true)
            {
                return CachedObjects[type];
            }

            lock (_lock)
            {
                TInstance tmpInstance = new TInstance();
                CachedObjects.Add(type, tmpInstance);
                return CachedObjects[type];
            }
        }

        private static readonly object _lock = new object();
        /// <summary>
        /// Has an empty body, so cached objects stay in the dictionary.
        /// </summary>
        public void ReleaseObject(object obj)
        {
        }
    }
}
