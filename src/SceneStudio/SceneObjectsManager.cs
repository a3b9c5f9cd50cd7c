/*
 * Gives scene objects string IDs and keeps a registry from ID to ObjectData. An ObjectData
 * registers in Awake when it already has a serialized ID, or else on the first read of ID, which
 * generates a GUID; it unregisters in OnDestroy. Regenerating or overwriting an ID unregisters the
 * object under its old key before registering it under the new one. SceneObjectsManager also
 * creates empty children under its scene root, renames objects, clears the root, and raises static
 * Added and Removed events on every register and unregister call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SceneStudio
{
    public class ObjectData : MonoBehaviour
    {
        [SerializeField]
        protected string id;

        /// <summary>
        /// 每一个ObjectData对象都有一个唯一ID
        /// </summary>
        public virtual string ID
        {
            get
            {
                // Lazy: the first read of an empty ID generates one and registers the object.
                if(string.IsNullOrEmpty(id))
                {
                    GenerateObjectID();
                }
                return id;
            }
        }

        /// <summary>
        /// 创建物体ID
        /// </summary>
        public virtual void GenerateObjectID()
        {
            // Unregistering happens while id still holds the old value, so the old key leaves the
            // registry.
            if (!string.IsNullOrEmpty(id))
            {
                SceneObjectsManager.Instance.UnregisterObject(this);
            }

            // Guid.NewGuid().ToString() yields the 36-character hyphenated form.
            id = Guid.NewGuid().ToString();

            SceneObjectsManager.Instance.RegisterObject(this);
        }

        public virtual void OverwriteObjectID(string id)
        {
            if (!string.IsNullOrEmpty(this.id))
            {
                SceneObjectsManager.Instance.UnregisterObject(this);
            }
            this.id = id;
            // A null or empty id leaves the object unregistered, and the next read of ID then
            // generates a new GUID.
            if (!string.IsNullOrEmpty(this.id))
            {
                SceneObjectsManager.Instance.RegisterObject(this);
            }
        }

        protected virtual void Awake()
        {
            // An object without an ID is not registered until its ID is first read.
            if (!string.IsNullOrEmpty(id))
            {
                SceneObjectsManager.Instance.RegisterObject(this);
            }
        }

        protected virtual void OnDestroy()
        {
            // Does nothing when the object has no ID or when no manager instance exists.
            if (!string.IsNullOrEmpty(id) && SceneObjectsManager.Instance != null)
            {
                SceneObjectsManager.Instance.UnregisterObject(this);
            }
        }
    }

    /// <summary>
    /// 场景物体管理
    /// </summary>
    public class SceneObjectsManager : Singleton<SceneObjectsManager>
    {
        public delegate void ObjectDataEvent(ObjectData obj);

        public static event ObjectDataEvent ObjectDataAdded;
        public static event ObjectDataEvent ObjectDataTransformChange;
        public static event ObjectDataEvent ObjectDataRemoved;

        [SerializeField]
        private GameObject sceneRoot;

        /// <summary>
        /// Keyed by ID; Objects returns a new array of the values on each call.
        /// </summary>
        private Dictionary<string, ObjectData> objects = new Dictionary<string, ObjectData>();

        public GameObject SceneRoot { get { return sceneRoot; } }
        public ObjectData[] Objects { get { return objects.Values.ToArray(); } }

        /// <summary>
        /// 输出空物体
        /// </summary>
        public GameObject CreateEmpty()
        {
            return CreateEmpty(sceneRoot);
        }

        /// <summary>
        /// 输出空物体
        /// </summary>
        public GameObject CreateEmpty(GameObject parent)
        {
            // The new object sits at the parent's origin with identity rotation and unit scale.
            GameObject gameObject = new GameObject("New GameObject");
            gameObject.transform.parent = parent.transform;
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localRotation = Quaternion.identity;
            gameObject.transform.localScale = Vector3.one;
            return gameObject;
        }

        /// <summary>
        /// 设置物体名称
        /// </summary>
        public void SetName(GameObject gameObject, string name)
        {
            // Null or empty names are ignored.
            if (string.IsNullOrEmpty(name))
                return;
            gameObject.name = name;
        }

        /// <summary>
        /// 清空节点
        /// </summary>
        public void Clear()
        {
            if (SceneRoot != null)
            {
                // Always takes the first child. Detaching it and destroying it immediately lowers
                // childCount on each pass, so the loop ends.
                while (SceneRoot.transform.childCount > 0)
                {
                    Transform transform = SceneRoot.transform.GetChild(0);
                    transform.parent = null;
                    UnityEngine.Object.DestroyImmediate(transform.gameObject);
                }
            }
        }

        /// <summary>
        /// 获取物体
        /// </summary>
        public ObjectData GetObject(string id)
        {
            if (objects.ContainsKey(id))
            {
                return objects[id];
            }

            return null;
        }

        public void RegisterObject(ObjectData obj)
        {
            if (obj == null)
            {
                return;
            }

            // For a duplicate ID the first registered object is kept, but ObjectDataAdded still
            // fires.
            if (!objects.ContainsKey(obj.ID))
            {
                objects[obj.ID] = obj;
            }

            if (ObjectDataAdded != null)
            {
                ObjectDataAdded(obj);
            }
        }

        public void UnregisterObject(ObjectData obj)
        {
            if (obj == null)
            {
                return;
            }

            // Removes the entry only when it belongs to this same instance, so unregistering a
            // duplicate does not evict the original; ObjectDataRemoved fires either way.
            if (objects.ContainsKey(obj.ID) && ReferenceEquals(objects[obj.ID], obj))
            {
                objects.Remove(obj.ID);
            }

            if (ObjectDataRemoved != null)
            {
                ObjectDataRemoved(obj);
            }
        }
    }
}
