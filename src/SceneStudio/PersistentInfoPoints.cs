/*
 * Saves and restores info points: objects carrying PointData, with a description and lists of
 * image, audio and movie paths. Save_1 writes every PointData as version "1.2" JSON keyed by its
 * ObjectData ID. Load accepts only "1.2", and Load_1 adds PointData back to each scene object
 * whose ID matches and copies the stored text and paths onto it.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;

namespace SceneStudio
{
    public class PersistentInfoPoints
    {
        [Serializable]
        private class VersionData
        {
            public string version = string.Empty;

        }

        [Serializable]
        private class PointsPersistenceData_1
        {
            public string version = string.Empty;
            public List<PointPersistenceData_1> pointsData = new List<PointPersistenceData_1>();
        }

        [Serializable]
        private class PointPersistenceData_1
        {
            /// <summary>
            /// name is written on save but not read back on load; objects are matched by id alone.
            /// </summary>
            public string id = string.Empty;
            public string name = string.Empty;
            public string description = string.Empty;
            public List<string> image_path = new List<string>();
            public List<string> audio_path = new List<string>();
            public List<string> movie_path = new List<string>();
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
            VersionData versionData = JsonUtility.FromJson<VersionData>(serialized);
            switch (versionData.version)
            {
                case "1.2":
                    {
                        Load_1(serialized);
                        break;
                    }
                default:
                    {
                        return;
                    }
            }
        }

        /// <summary>
        /// Takes the JSON text rather than a path, so the caller must read the file first, as Load
        /// does.
        /// </summary>
        public static void Load_1(string serialized)
        {
            PointsPersistenceData_1 data = JsonUtility.FromJson<PointsPersistenceData_1>(serialized);
            Debug.Log("加载 标记点文件 版本：" + data.version);

            data.pointsData.ForEach(o =>
            {
                // Every stored point scans all objects from SceneObjectsManager; each object with
                // the same ID gets a PointData from ComponentManager, and a point whose ID matches
                // none is dropped.
                Singleton<SceneObjectsManager>.Instance.Objects.ToList().ForEach(h =>
                {
                    if (h.ID == o.id)
                    {
                        PointData point = Singleton<ComponentManager<PointData>>.Instance.Add(h.gameObject);
                        point.Description = o.description;
                        // The path lists are assigned, not copied, so the component holds the
                        // lists JsonUtility created.
                        point.ImagePath = o.image_path;
                        point.AudioPath = o.audio_path;
                        point.MoviePath = o.movie_path;
                    }
                });
            });
        }

        public static void Save_1(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return;
            // Each selected PointData's object must also carry ObjectData for its ID to be stored.
            List<PointData> pointDatas = Singleton<ComponentManager<PointData>>.Instance.SelectAll(true);

            PointsPersistenceData_1 data = new PointsPersistenceData_1()
            {
                version = "1.2",
                pointsData = pointDatas.Select(o => new PointPersistenceData_1
                {
                    name = o.gameObject.name,
                    id = o.GetComponent<ObjectData>().ID,
                    description = o.Description,
                    image_path = o.ImagePath,
                    audio_path = o.AudioPath,
                    movie_path = o.MoviePath
                }).ToList()
            };

            System.IO.File.WriteAllBytes(filePath, System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(data)));
            Debug.Log("标记点文件版本：" + data.version + "已保存");
        }
    }
}
