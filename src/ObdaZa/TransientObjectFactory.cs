/*
 * Creates a new object on every call, by Type, by class name or by generic argument, and keeps no
 * reference to it.
 */
namespace ObdaZa
{
    using System;

    public class TransientObjectFactory
    {
        public object AcquireObject(Type type)
        {
            // Needs a public parameterless constructor, since nonPublic is false.
            return Activator.CreateInstance(type, false);
        }

        public object AcquireObject(string className)
        {
            return AcquireObject(TypeFinder.ResolveType(className));
        }

        public object AcquireObject<TInstance>() 
            where TInstance : class, new()
        {
            return new TInstance();
        }

        /// <summary>
        /// Has an empty body, since nothing is held.
        /// </summary>
        public void ReleaseObject(object obj)
        {
        }
    }
}
