/*
 * Writes every marker component in the scene to a JSON file tagged "1.2" and reads such a file
 * back, reattaching marker data to scene objects. Save goes through Save_1, which flattens each
 * marker's type and its two Vector2 sizes into plain floats keyed by the owning object's ID. Load
 * reads the version through VersionData, and only a "1.2" file reaches Load_1; any other version
 * leaves the scene untouched. Load_1 matches records against the objects already in
 * SceneObjectsManager, so scene objects must be loaded before markers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace SceneStudio
{
    public class PersistentMarker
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
            string serialized = Encoding.UTF8.GetString(
                Singleton<ReadByte>.Instance.GetBytes(filePath)
                );
            // Only the version field is parsed first, so the switch can pick a reader before the
            // full layout is deserialized; JSON that cannot be parsed makes JsonUtility throw
            // here.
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
        private class MarkersPersistenceData_1
        {
            public string version = string.Empty;

            public List<MarkerPersistenceData_1> markersData = new List<MarkerPersistenceData_1> { };
        }
        [System.Serializable]
        private class MarkerPersistenceData_1
        {
            public string id;
            public string marker_type;
            public float originalSize_x = 0;
            public float originalSize_y = 0;
            public float size_x = 0;
            public float size_y = 0;
        }
        private static void Load_1(string serialized)
        {
            MarkersPersistenceData_1 data = JsonUtility.FromJson<MarkersPersistenceData_1>(serialized);
            Debug.Log("识别物文件版本：" + data.version);
            // Each saved record is compared with every scene object. A record whose ID matches no
            // object is dropped silently, and if several objects share the ID, each one gets its
            // own marker with the same type and sizes.
            data.markersData.ForEach(o =>
                {
                    Singleton<SceneObjectsManager>.Instance.Objects.ToList()
                    .ForEach(h =>
                    {
                        if (h.ID == o.id)
                        {
                            MarkerData marker_data = Singleton<ComponentManager<MarkerData>>.Instance.Add(h.gameObject);
                            marker_data.MarkerType = o.marker_type;
                            marker_data.OriginalSize = new Vector2(o.originalSize_x, o.originalSize_y);
                            marker_data.Size = new Vector2(o.size_x, o.size_y);
                        }
                    });
                }
            );
        }

        private static void Save_1(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            // Each marker's GameObject must also carry ObjectData, because its ID is the key
            // Load_1 matches on; a marker without it makes the ID read in the projection below
            // throw.
            List<MarkerData> markers = Singleton<ComponentManager<MarkerData>>.Instance.SelectAll(true);
            // The version written here must stay among the cases Load accepts, or Load cannot read
            // back the file this produces.
            MarkersPersistenceData_1 markersPersistenceData = new MarkersPersistenceData_1
            {
                version = "1.2",
                markersData = markers.Select(o => new MarkerPersistenceData_1()
                {
                    id = o.GetComponent<ObjectData>().ID,
                    marker_type = o.MarkerType,
                    originalSize_x = o.OriginalSize.x,
                    originalSize_y = o.OriginalSize.y,
                    size_x = o.Size.x,
                    size_y = o.Size.y
                }).ToList()
            };

            File.WriteAllBytes(filePath,
                Encoding.UTF8.GetBytes(JsonUtility.ToJson(markersPersistenceData))
                );
            Debug.Log("识别物文件版本：" + markersPersistenceData.version + "已保存");
        }
    }
}
