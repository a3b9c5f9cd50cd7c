using System.Collections.Generic;

namespace SceneStudio
{
    /// <summary>
    /// The list of files that make up the project, each registered once.
    /// </summary>
    public class ProjectFilesManager : Singleton<ProjectFilesManager>
    {
        private List<string> files = new List<string>();

        public string[] ProjectFiles
        {
            get { return files.ToArray(); }
            set { files = value == null ? new List<string>() : new List<string>(value); }
        }

        public void RegisterFile(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName) && !files.Contains(fileName))
                files.Add(fileName);
        }
    }
}
