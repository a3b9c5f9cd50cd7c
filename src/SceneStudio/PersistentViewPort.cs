/*
 * Saves and restores which scene objects are registered as viewports, storing only their
 * ObjectData IDs in a versioned JSON file. Save records every object returned by the ViewPortData
 * component manager. Load accepts versions "1.0" and "1.2", searches the scene root for objects
 * with matching IDs, and registers each match again with that manager.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace SceneStudio
{
	public class PersistentViewPort
	{
		#region 方法区

		/// <summary>
		/// Serialized with JsonUtility, so only public fields such as version and ViewPortsData go
		/// into the file.
		/// </summary>
		[System.Serializable] class ViewPortsPersistenceData
		{
			public string version;
			public List<ViewPortPersistenceData> ViewPortsData = new List<ViewPortPersistenceData>();
		}

		[System.Serializable] class ViewPortPersistenceData
		{
			public string id;
		}

		/// <summary>
		/// An empty path returns quietly; saving always writes version "1.0".
		/// </summary>
		public static void Save(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				return;
			}
			Save_1(filePath); //1.0版本
		}

		public static void Load(string filePath)
		{
            if (string.IsNullOrEmpty(filePath))
            {
            	return;
            }
            string serialized = Encoding.UTF8.GetString(Singleton<ReadByte>.Instance.GetBytes(filePath));
    		ViewPortsPersistenceData viewPortsData = JsonUtility.FromJson<ViewPortsPersistenceData>(serialized);
    		// Both accepted versions use the same loader, and any other version is ignored.
    		switch (viewPortsData.version)
    		{
    			case "1.0": Load_1(filePath, Singleton<SceneObjectsManager>.Instance.SceneRoot); break; //1.0版本
                case "1.2": Load_1(filePath, Singleton<SceneObjectsManager>.Instance.SceneRoot); break; //1.2版本
                default: return;
    		}
		}

        /// <summary>
        /// 1.0版本保存接口
        /// </summary>
        /// <param name="filePath"></param>
		private static void Save_1(string filePath)
		{
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            // Every returned viewport needs ObjectData on its object, because its ID is the only
            // thing saved.
            List<ViewPortData> allViewPort = Singleton<ComponentManager<ViewPortData>>.Instance.SelectAll(true);
			ViewPortsPersistenceData viewPortsData = new ViewPortsPersistenceData() {
				version = "1.0",
				ViewPortsData = allViewPort.Select(o => new ViewPortPersistenceData() { id = o.GetComponent<ObjectData>().ID }).ToList(),
			};

			File.WriteAllBytes(filePath, Encoding.UTF8.GetBytes(JsonUtility.ToJson(viewPortsData)));
            Debug.Log("视口文件版本：" + viewPortsData.version + "已保存");
        }

        /// <summary>
        /// 1.0版本载入接口
        /// </summary>
        /// <param name="filePath"></param>
        public static void Load_1(string filePath, GameObject parent)
		{
            if (string.IsNullOrEmpty(filePath))
            {
            	return;
            }

            string serialized = Encoding.UTF8.GetString(Singleton<ReadByte>.Instance.GetBytes(filePath));
			ViewPortsPersistenceData viewPortsData = JsonUtility.FromJson<ViewPortsPersistenceData>(serialized);
            Debug.Log("视口文件版本：" + viewPortsData.version);
            viewPortsData.ViewPortsData.ForEach(o =>
            {
                // Searches every ObjectData under parent, inactive ones too, once for each saved
                // ID.
                ObjectData[] objectDatas = parent.GetComponentsInChildren<ObjectData>(true);
                objectDatas.ToList().ForEach(h =>
                {
                    // All objects that share a matching ID are registered, not just the first one.
                    if (h.ID == o.id)
                    {
                        Singleton<ComponentManager<ViewPortData>>.Instance.Add(h.gameObject);

                    }
                });
            });
		}
		#endregion 方法区
	}
}
