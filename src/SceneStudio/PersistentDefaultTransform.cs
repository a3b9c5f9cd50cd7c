/*
 * Persists which scene objects carry a DefaultTransformData component, storing only their
 * ObjectData IDs and no transform values. Save writes every such component's ID as version "1.0"
 * JSON. Load accepts versions "1.0" and "1.2" and has Load_1 add the component back to each object
 * under the scene root whose ID matches.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;

namespace SceneStudio
{
    public class PersistentDefaultTransform
    {

        [Serializable]
        private class DefaultTransformsPersistenceData
        {
            public string version;
            public List<DefaultTransformPersistenceData> DefaultTransformsData = new List<DefaultTransformPersistenceData>();
        }

        [Serializable]
        private class DefaultTransformPersistenceData
        {
            public string id;
        }

        public static void Save(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return;
            Save_1(filePath);
        }

        public static void Load(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return;

            string serialized = System.Text.Encoding.UTF8.GetString(Singleton<ReadByte>.Instance.GetBytes(filePath));

            DefaultTransformsPersistenceData data = JsonUtility.FromJson<DefaultTransformsPersistenceData>(serialized);

            // The version is read with the full data class; for an accepted version Load_1 reads
            // and parses the file again from its path, and other versions leave the scene
            // unchanged.
            switch (data.version)
            {
                case "1.0":
                    {
                        Load_1(filePath, Singleton<SceneObjectsManager>.Instance.SceneRoot);
                        break;
                    }
                case "1.2":
                    {
                        Load_1(filePath, Singleton<SceneObjectsManager>.Instance.SceneRoot);
                        break;
                    }
                default:
                    {
                        return;
                    }
            }
        }

        public static void Save_1(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return;
            // Each selected component's object must also carry ObjectData, whose ID is what gets
            // stored.
            List<DefaultTransformData> defaultTransformDatas = Singleton<ComponentManager<DefaultTransformData>>.Instance.SelectAll(true);
            DefaultTransformsPersistenceData data = new DefaultTransformsPersistenceData()
            {
                version = "1.0",
                DefaultTransformsData = defaultTransformDatas.Select(o => new DefaultTransformPersistenceData { id = o.GetComponent<ObjectData>().ID }).ToList()
            };
            File.WriteAllBytes(filePath, System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(data)));
            Debug.Log("预设位置版本：" + data.version + "已保存");
        }

        public static void Load_1(string filePath, GameObject parent)
        {
            if (string.IsNullOrEmpty(filePath))
                return;

            string serialized = System.Text.Encoding.UTF8.GetString(Singleton<ReadByte>.Instance.GetBytes(filePath));

            DefaultTransformsPersistenceData data = JsonUtility.FromJson<DefaultTransformsPersistenceData>(serialized);
            Debug.Log("预设位置版本：" + data.version);
            // For every stored ID the whole hierarchy under parent, inactive objects included, is
            // searched again; each object with that ID gets the component, so duplicate IDs each
            // receive one, and IDs with no match are skipped.
            data.DefaultTransformsData.ForEach(o =>
            {
                parent.GetComponentsInChildren<ObjectData>(true).ToList().ForEach(h =>
                {
                    if (h.ID == o.id)
                    {
                        Singleton<ComponentManager<DefaultTransformData>>.Instance.Add(h.gameObject);
                    }
                });
            });
        }
    }
}
