/*
 * Process-wide registry of GameObjects keyed by object name, created lazily through Instance and
 * dropped by Exit. Register keeps the first object seen under a name and destroys any later object
 * with the same name. UnRegister removes an entry only when that exact object is stored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObdaZa
{
    public class InstanceManager
    {
        private static readonly object padlock = new object();
        private static InstanceManager g_this;

        private Dictionary<string, object> instances = new Dictionary<string, object>();

        public InstanceManager()
        {

        }

        public static void Exit()
        {
            g_this.Destroy();
            g_this = null;
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <value>The instance.</value>
        public static InstanceManager Instance
        {
            get
            {
                // The registry is built on first access. Exit sets g_this to null, so the next
                // access builds a new registry with an empty dictionary.
                if (g_this == null)
                {
                    lock (padlock)
                    {
                        g_this = new InstanceManager();
                    }
                }
                return g_this;
            }
        }

        private void Destroy()
        {

        }

        public void Register(GameObject data)
        {
            if (instances.ContainsKey(data.name))
            {
                // A name that is already present counts as a duplicate: the newcomer is destroyed
                // immediately and the stored object stays.
                GameObject.DestroyImmediate(data);
                return;
            }
            instances.Add(data.name, data);
        }

        public void UnRegister(GameObject data) {
            if (!instances.ContainsValue(data))
            {
                return;
            }
            instances.Remove(data.name);
        }

        public Dictionary<string, object> getInstances() {
            return this.instances;
        }

    }
}
