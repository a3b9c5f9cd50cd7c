/*
 * Singleton that loads a project from a path and then scenes from that project, signalling each
 * completed load through an event. LoadIVFromMobile creates the project resource and starts its
 * load; on success it logs the scenes under studio/scenes before raising OnProjectLoaded.
 * LoadScene needs that project in place. It looks up the scene by id among those scenes and loads
 * it against the project's resources. On success it raises OnSceneResourceLoaded and logs any
 * "page-info" entry of the scene's CustomData.
 */
using EzComponents;
using BraraRo.IV.Common;
using BraraRo.IV.ResourceTree;
using System;
using UnityEngine;

namespace BraraRo.IV
{

    public class StudioDataManager : BraraRo.IV.Common.Singleton<StudioDataManager>
    {
        [SerializeField]
        string projectPath;//当前项目文件

        SceneResource currentScene;//当前是加载的场景
        UnityEvent onProjectLoaded = new UnityEvent();//项目加载完成触发回调
        UnityEvent onSceneResourceLoaded = new UnityEvent();//场景加载完成触发回调
        string[] scenes;//当前了项目下的场景资源

        public UnityEvent OnProjectLoaded => onProjectLoaded;
        public UnityEvent OnSceneResourceLoaded => onSceneResourceLoaded;
        public void OnAnimationLoaded() => Debug.Log("Animations loaded");
        public string ProjectPath {
            set => projectPath = value; 
            get => projectPath; 
        }
        public ProjectResource CurrentProject { set; get; } 
        public SceneResource CurrentScene { get => currentScene; set => currentScene = value; }


        /// <summary>
        /// 读取项目文件
        /// </summary>
        public void LoadIVFromMobile()
        {
            // The parameterless form unloads the current project first; the overload replaces
            // CurrentProject without calling Unload.
            UnloadCuurentProject();
            LoadIVFromMobile(projectPath);

        }
        public void LoadIVFromMobile(string projectPath)
        {
            // The path is turned into a Uri, which must be absolute; a relative path throws
            // UriFormatException.
            Debug.Log("ProjectPath is " + projectPath);
            //加载项目信息
            CurrentProject = new ProjectResource { Uri = new Uri(projectPath) };
            CurrentProject.Load(null);
            //加载完成后获取一级目录的资源
            CurrentProject.WaitResource(state =>
            {
                if (state.success)
                {
                    INode[] node = CurrentProject.Resources["studio"]["scenes"].Nodes.ToArray();
                    Debug.Log("All " + node.Length + " scenes found!");

                    foreach (var i in node)
                    {
                        Debug.Log(i.Name + ">>>" + i.Guid.ToString());
                    }
                    onProjectLoaded.Invoke();
                }
                else
                {
                    Debug.LogError("Project load failed!");
                }
            });
        }
        /// <summary>
        /// 加载场景资源
        /// </summary>
        public void LoadScene(string sceneGuid)
        {
            // Guid.Parse throws FormatException on a malformed string. The empty id and a missing
            // project both return without doing anything.
            if (Guid.Parse(sceneGuid) == Guid.Empty)
                return;

            Guid id = Guid.Parse(sceneGuid);
            if (CurrentProject == null)
                return;
            var sceneResource = CurrentProject.Resources["studio"]["scenes"].FindNodeByID<SceneResource>(id, true);
            sceneResource.Load(CurrentProject.Resources);
            // CurrentScene is set before loading finishes, so code reading it before
            // OnSceneResourceLoaded sees a scene that is still loading.
            CurrentScene = sceneResource;

            sceneResource.WaitResource(state =>
            {
                if (state.success)
                {

                    onSceneResourceLoaded.Invoke();
                    foreach (var customdata in CurrentScene.SceneData.CustomDataList)
                    {
                        Debug.Log("CustomData Name : " + customdata.Name);

                        // This block expects the page-info entry to hold page-name, model-name,
                        // sort-name and cover fields, with cover holding a FileResource;
                        // GetCustomField returns null for a missing name.
                        if (customdata.Name.Equals("page-info"))
                        {
                            Debug.Log(customdata.GetCustomField("page-name").Name);
                            Debug.Log(customdata.GetCustomField("model-name").Value);
                            Debug.Log(customdata.GetCustomField("sort-name").Value);
                            FileResource file = customdata.GetCustomField("cover").Value as FileResource;
                            Debug.Log(file.Uri);
                        }

                    }
                }
                else
                {
                    Debug.LogError("Scene load failed!");
                }
            });
        }
        /// <summary>
        /// 卸载当前项目
        /// </summary>
        public void UnloadCuurentProject()
        {
            // Does nothing when no project is loaded. Otherwise it unloads and clears
            // CurrentProject, so LoadScene returns early until a new project is loaded.
            if (CurrentProject != null)
            {
                CurrentProject.Unload();
                CurrentProject = null;
            }
        }
    }
}
