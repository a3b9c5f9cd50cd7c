/*
 * Test component that loads a project file, shows its scenes as on-screen buttons and loads the
 * scene a button names. LoadIV unloads any current project and builds a ProjectResource from
 * projectPath. Once that load succeeds, it fills scenes with the node names under the "studio"
 * then "scenes" resources. A button click passes its name to LoadScenes, which finds the matching
 * SceneResource, loads it against the project's resources and stores it as CurrentScene on
 * success.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

namespace BraraRo.IV.Test
{
    public class ProjectEditor : MonoBehaviour
    {
        public ResourceTree.ProjectResource CurrentProject { get; set; }

        private ResourceTree.SceneResource currentscene;

        public ResourceTree.SceneResource CurrentScene
        {
            get
            {
                // Returns null until the stored scene reports Initialized, so callers can read
                // null as not ready.
                if (this.currentscene != null && this.currentscene.Initialized)
                    return currentscene;

                return null;
            }
            set
            {
                this.currentscene = value;
            }
        }

        public string projectPath = string.Empty;

        public string[] scenes;

        [ContextMenu("加载IV工程")]
        public void LoadIV()
        {
            // Runs before the file check, so a missing file still leaves no project loaded.
            UnloadCuurentProject();
            if (File.Exists(projectPath))
            {
                LoadIV(this.projectPath);
            }
            else
            {
                print("Not Exist Project File");
            }
        }

        private void UnloadCuurentProject()
        {
            if (CurrentProject != null)
            {
                CurrentProject.Unload();
                CurrentProject = null;
            }
        }

        private void LoadIV(string filePath)
        {
            // new Uri needs an absolute path or URI; a relative projectPath throws
            // UriFormatException.
            CurrentProject = new ResourceTree.ProjectResource{ Uri = new Uri(filePath) };
            CurrentProject.Load();
            CurrentProject.WaitResource(result => 
            {
                if(result.success)
                {
                    scenes = GetSceneNames(CurrentProject);
                }
            });
        }

        public void LoadScenes(string scene)
        {
            if (String.IsNullOrEmpty(scene)) return;
            else
            {
                if (CurrentProject == null)
                    return;
                else
                {
                    var temp = CurrentProject.Resources["studio"]["scenes"].FindNodeByName<ResourceTree.SceneResource>(scene);
                    temp.Load(CurrentProject.Resources);
                    temp.WaitResource(result =>
                    {
                        if (result.success)
                        {
                            CurrentScene = temp;
                        }
                    });
                }
            }
        }

        void OnGUI()
        {
            if (scenes != null && scenes.Length > 0)
            {
                for (int i = 0; i < scenes.Length; i++)
                {
                    // Buttons are 250 by 50 pixels and stacked downward, so scene i sits at y = i
                    // * 50; for example, the third button sits at y = 100.
                    if(GUI.Button(new Rect(0, i * 50, 250, 50), scenes[i]))
                    {
                        LoadScenes(scenes[i]);
                    }
                }
            }
        }

        private string[] GetSceneNames(ResourceTree.ProjectResource projectResource)
        {
            try
            {
                // Any exception while walking the node path is printed and gives null, which
                // leaves OnGUI drawing no buttons.
                return CurrentProject.Resources["studio"]["scenes"].Nodes.Select(o => o.Name).ToArray();
            }
            catch (Exception e)
            {
                print(e.ToString());
                return null;
            }
        }
    }
}
