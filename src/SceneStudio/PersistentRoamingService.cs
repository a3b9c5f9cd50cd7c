/*
 * Persists which scene objects carry a RoamingServiceData component, storing only their IDs in a
 * JSON file tagged "1.2", and adds the component again on load. Load reads the version through
 * VersionData and passes only "1.2" files to Load_1; "1.1" and every other version are ignored.
 * Unlike the other persistence classes here, Load_1 and Save_1 are public, so calling them
 * directly skips Load's version check.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace SceneStudio
{
    public class PersistentRoamingService
    {

        public static void Save(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            Save_1(filePath);
        }

        public static void Load(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            string serialized = Encoding.UTF8.GetString
                (Singleton<ReadByte>.Instance.GetBytes(filePath));
            VersionData versionData = JsonUtility.FromJson<VersionData>(serialized);
            switch (versionData.version)
            {
                case "1.2":
                    Load_1(serialized);
                    break;
                case "1.1":
                    break;
                default:
                    break;
            }
        }

        [System.Serializable]
        private class VersionData
        {
            public string version = string.Empty;
        }
        [System.Serializable]
        private class RoamingServicesPersistenceData_1
        {
            public string version;

            public List<RoamingServicePersistenceData_1> RoamingServicesData = new List<RoamingServicePersistenceData_1> { };
        }
        [System.Serializable]
        private class RoamingServicePersistenceData_1
        {
            public string id;
        }
        public static void Load_1(string serialized)
        {
            RoamingServicesPersistenceData_1 data = JsonUtility.FromJson<RoamingServicesPersistenceData_1>(serialized);
            Debug.Log("加载 识别物文件 版本：" + data.version);
            // For each stored ID, every scene object is scanned, and each matching object gets a
            // fresh RoamingServiceData through ComponentManager. Nothing else is stored, so
            // nothing else is set. IDs with no matching object are skipped, so scene objects must
            // already be loaded.
            data.RoamingServicesData.ForEach(o =>
                {
                    Singleton<SceneObjectsManager>.Instance.Objects.ToList()
                    .ForEach(h =>
                    {
                        if (h.ID == o.id)
                        {
                            Singleton<ComponentManager<RoamingServiceData>>.Instance.Add(h.gameObject);
                        }
                    });
                }
            );
        }

        public static void Save_1(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            // Each component's GameObject needs ObjectData to supply the ID that Load_1 later
            // matches on; without it the projection below throws.
            List<RoamingServiceData> roamingServiceData = Singleton<ComponentManager<RoamingServiceData>>.Instance.SelectAll(true);
            RoamingServicesPersistenceData_1 roamingservicesPersistenceData = new RoamingServicesPersistenceData_1
            {
                version = "1.2",
                RoamingServicesData = roamingServiceData.Select(o => new RoamingServicePersistenceData_1()
                {
                    id = o.GetComponent<ObjectData>().ID
                }).ToList()
            };

            // When no objects carry the component, the file still records the version along with
            // an empty RoamingServicesData array.
            File.WriteAllBytes(filePath,
                Encoding.UTF8.GetBytes(JsonUtility.ToJson(roamingservicesPersistenceData))
                );
            Debug.Log("漫游物体文件版本：" + roamingservicesPersistenceData.version + "已保存");
        }
    }
}
