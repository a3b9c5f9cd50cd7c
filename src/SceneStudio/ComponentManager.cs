/*
 * Generic singleton that adds, removes and queries components of type T under the scene root or a
 * given parent. Add and Remove act on one GameObject, and repeating either call changes nothing
 * further. RemoveAll destroys every T found beneath a parent. The Select methods return the T
 * components, or their ObjectData, skipping any whose GameObject or an ancestor carries a
 * DestroyedMark.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SceneStudio
{
    public class ComponentManager<T> : Singleton<ComponentManager<T>> where T : Component
    {
        /// <summary>
        /// 添加一个T
        /// </summary>
        public virtual T Add(GameObject target)
        {
            // Returns the existing T if there is one, so a second Add never attaches a second
            // component.
            T component = target.GetComponent<T>();
            if (component == null)
            {
                return target.AddComponent<T>();
            }
            
            return component;
        }
        
        /// <summary>
        /// 移除一个T
        /// </summary>
        public virtual void Remove(GameObject target)
        {
            T component = target.GetComponent<T>();
            if (component != null)
            {
                // DestroyImmediate removes the component right away rather than at the end of the
                // frame.
                Object.DestroyImmediate(component);
            }
        }

        /// <summary>
        /// 移除当前场景中所有T
        /// </summary>
        /// <param name="includeInactive">是否包含非激活物体</param>
        public virtual void RemoveAll(bool includeInactive = false)
        {
            RemoveAll(SceneObjectsManager.Instance.SceneRoot, includeInactive);
        }

        /// <summary>
        /// 移除parent物体下所有T
        /// </summary>
        /// <param name="includeInactive">是否包含非激活物体</param>
        public virtual void RemoveAll(GameObject parent, bool includeInactive = false)
        {
            // A missing parent is ignored.
            if (parent == null)
            {
                return;
            }

            // GetComponentsInChildren includes parent itself and skips inactive objects unless
            // includeInactive is true. Unlike Select, this path does not check for DestroyedMark.
            T[] components = parent.GetComponentsInChildren<T>(includeInactive);
            if (components == null || components.Length <= 0)
            {
                return;
            }

            // Destroys from a snapshot array, so destroying components does not shift the loop's
            // bounds.
            for (int i = components.Length - 1; i >= 0; i--)
            {
                Object.DestroyImmediate(components[i]);
            }
        }

        /// <summary>
        /// 选择当前场景中所有T
        /// </summary>
        public virtual List<T> SelectAll(bool includeInactive = false)
        {
            return SelectAll(SceneObjectsManager.Instance.SceneRoot, includeInactive);
        }

        /// <summary>
        /// 选择parent孩子物体节点下所有T
        /// </summary>
        public virtual List<T> SelectAll(GameObject parent, bool includeInactive = false)
        {
            return Select(parent, includeInactive).ToList();
        }

        /// <summary>
        /// 选择当前场景中所有T
        /// </summary>
        public virtual List<ObjectData> SelectAllObjectData<T0>(bool includeInactive = false)
        {
            return SelectAllObjectData(SceneObjectsManager.Instance.SceneRoot, includeInactive);
        }

        /// <summary>
        /// 选择parent孩子物体节点下所有T
        /// </summary>
        public virtual List<ObjectData> SelectAllObjectData(GameObject parent, bool includeInactive = false)
        {
            // An entry is null for any T whose GameObject has no ObjectData.
            return Select(parent, includeInactive).Select(o=>o.GetComponent<ObjectData>()).ToList();
        }

        private IEnumerable<T> Select(GameObject parent, bool includeInactive = false)
        {
            List<T> components = new List<T>();
            parent.GetComponentsInChildren(includeInactive, components);

            return components.Where(o =>
            {
                // GetComponentInParent checks the component's own GameObject and its ancestors, so
                // a DestroyedMark anywhere up the chain hides the component. The Where is lazy,
                // and callers here materialize it with ToList.
                DestroyedMark destroyedMark = o.GetComponentInParent<DestroyedMark>();
                if (destroyedMark)
                    return false;
                else return true;
            });
        }
    }
}
