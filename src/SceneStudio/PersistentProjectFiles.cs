/*
 * Stores the project's list of file names in a JSON file and restores it into ProjectFilesManager.
 * Save_1 writes the list with project "3.0" and version "1.0". Load chooses a reader by the
 * version field alone, so only "1.0" files are read, and the project field is written but never
 * checked.
 */
using System.IO;
using System.Text;
using UnityEngine;

namespace SceneStudio
{
    public sealed class PersistentProjectFiles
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
            // A file whose version is anything other than "1.0" falls to the default branch and
            // leaves the manager's list unchanged.
            VersionData versionData = JsonUtility.FromJson<VersionData>(serialized);
            switch (versionData.version)
            {
                case "1.0":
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
        private class ProjectData_1
        {
            public string project;
            public string version;
            public string[] files;
        }

        private static void Save_1(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            ProjectData_1 project = new ProjectData_1
            {
                project = "3.0",
                version = "1.0",
                files = Singleton<ProjectFilesManager>.Instance.ProjectFiles
            };
            File.WriteAllBytes(filePath,
                Encoding.UTF8.GetBytes(JsonUtility.ToJson(project))
            );
        }
        private static void Load_1(string serialized)
        {
            ProjectData_1 project = JsonUtility.FromJson<ProjectData_1>(serialized);
            // The whole array from the file is assigned in one step; no entries are merged here.
            Singleton<ProjectFilesManager>.Instance.ProjectFiles = project.files;
        }
    }
}
