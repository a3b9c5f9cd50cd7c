/*
 * Saves the page manager's page, model, marker, sorting and cover names to a JSON settings file
 * and restores them. Load reads the version first. Files tagged "1.0" and "1.2" both go to Load_1,
 * which copies the names back into PageManager and registers the marker name with
 * ProjectFilesManager. Load_1 sets the cover name only when the file is not "1.0". Other versions
 * change nothing.
 */
using System.IO;
using System.Text;
using UnityEngine;

namespace SceneStudio
{
    public class PersistentPage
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
            string serialized = Encoding.UTF8.GetString(Singleton<ReadByte>.Instance.GetBytes(filePath));
            VersionData versionData = JsonUtility.FromJson<VersionData>(serialized);
            switch (versionData.version)
            {
                case "1.0":
                    Load_1(serialized);
                    break;
                case "1.2":
                    Load_1(serialized);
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
        private class PagePersistenceData_1
        {
            public string version;
            public string pageName;
            public string modelName;
            public string markerName;
            public string sortingName;
            public string coverName;
        }
        private static void Load_1(string serialized)
        {
            PagePersistenceData_1 data = JsonUtility.FromJson<PagePersistenceData_1>(serialized);
            Debug.Log("加载 页面信息配置文件 版本：" + data.version);

            Singleton<PageManager>.Instance.PageName = data.pageName;
            Singleton<PageManager>.Instance.ModelName = data.modelName;
            Singleton<PageManager>.Instance.MarkerName = data.markerName;
            Singleton<PageManager>.Instance.SortingName = data.sortingName;

            // Loading page settings also records the page's marker file name with
            // ProjectFilesManager; Save_1 does nothing comparable.
            Singleton<ProjectFilesManager>.Instance.RegisterFile(data.markerName);

            // A "1.0" file carries no cover field, so its coverName would come back null. Skipping
            // it lets PageManager keep whatever cover name it already had.
            if (data.version != "1.0")
            {
                Singleton<PageManager>.Instance.CoverName = data.coverName;
            }
        }

        private static void Save_1(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            // Save always writes "1.2", so a loaded "1.0" file is rewritten in the newer layout
            // with the current cover name included.
            PagePersistenceData_1 pageSetting = new PagePersistenceData_1
            {
                version = "1.2",
                pageName = Singleton<PageManager>.Instance.PageName,
                modelName = Singleton<PageManager>.Instance.ModelName,
                markerName = Singleton<PageManager>.Instance.MarkerName,
                sortingName = Singleton<PageManager>.Instance.SortingName,
                coverName = Singleton<PageManager>.Instance.CoverName,
            };
            File.WriteAllBytes(filePath,
                Encoding.UTF8.GetBytes(JsonUtility.ToJson(pageSetting))
            );
            Debug.Log("页面信息配置文件版本：" + pageSetting.version + "已保存");
        }
    }
}
