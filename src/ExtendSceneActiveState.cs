/*
 * Active state of the extend scene. It additively loads the content scene named in target.curScene
 * and unloads the asset bundle cached under "fid&scene". It then merges everything into the active
 * scene and activates it, either at once or after Vuforia's camera has started. Leaving the state
 * turns off Vuforia and the video background and destroys the StandardCube made during activation.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using ObdaZa;
using Ubiquity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;

public class ExtendSceneActiveState : FSMStateBase
{
    /// <summary>
    /// 场景
    /// </summary>
    public ExtendSceneController target;
    /// <summary>
    /// Instance of the StandardCube prefab, created in ActiveScene and destroyed in
    /// DoBeforeLeaving.
    /// </summary>
    private GameObject StandardCube;
    private GameObject obj;
    private GameObject ARCamera;
    private bool isfree;
    private Coroutine mergeSceneCor;

    public ExtendSceneActiveState(ExtendSceneController ctrl)
    {
        this.target = ctrl;
        this.stateID = StateID.extendscene_active;
    }

    public override void DoEnter()
    {
        // The coroutine runs on the controller, so DoEnter returns before the scene has loaded.
        mergeSceneCor = target.StartCoroutine(_MergeSceneAsync(target.curScene));
    }

    /// <summary>
    /// 退出当前场景
    /// </summary>
    public override void DoBeforeLeaving()
    {
        // All steps share one try block, so a failure skips the remaining steps but is only logged
        // as a warning.
        try
        {
            if (!VuforiaManager.Instance.ARCameraTransform.gameObject.activeSelf)
            {
                VuforiaManager.Instance.ARCameraTransform.gameObject.SetActive(true);
            }
            VuforiaBehaviour.Instance.enabled = false;
            VideoBackgroundManager.Instance.SetVideoBackgroundEnabled(false);
            GameObject.Destroy(StandardCube);
        }
        catch (Exception e)
        {
            Debug.LogWarning(e);
        }
    }

    public override void CopyStateData(FSMStateBase state)
    {
    }

    public override void Reason()
    {
    }

    public override void Act()
    {
    }
    /// <summary>
    /// 场景加载协程
    /// </summary>
    IEnumerator _MergeSceneAsync(SceneBean scenebean)
    {
        AsyncOperation inao = SceneManager.LoadSceneAsync(scenebean.name, LoadSceneMode.Additive);
        // Waits until the additive load has finished.
        yield return inao;
        DataBase data = new DataBase(scenebean.fid + "&scene");
        (data.Value as AssetBundle).Unload(false);
        // Unload(false) frees the bundle's data but keeps assets already loaded from it, so the
        // loaded scene stays intact. The cache entry is then set to null.
        data.Value = null;
        // Both ExtendScene and the new content scene are merged into the active scene, so
        // ActiveScene finds the content's root objects through GetActiveScene.
        SceneManager.MergeScenes(SceneManager.GetSceneByName("ExtendScene"), SceneManager.GetActiveScene());
        SceneManager.MergeScenes(SceneManager.GetSceneByName(scenebean.name), SceneManager.GetActiveScene());
        yield return null;
        //暂时规定_free结尾的即为不需要ar的场景
        if (scenebean.fid.Contains("_free"))
        {
            ActiveScene(scenebean);
            yield break;
        }
        // InitVuforia is tried once. If Vuforia is still not initialised, the coroutine logs an
        // error and stops, leaving the scene merged but never activated.
        if (!VuforiaRuntime.Instance.HasInitialized)
        {
            Debug.LogWarning("InitVuforia");
            VuforiaRuntime.Instance.InitVuforia();
        }
        if (!VuforiaRuntime.Instance.HasInitialized)
        {
            Debug.LogError("____at _MergeSceneAsync function VuforiaRuntime Instance error_____");
            yield break;
        }
        Action callback = null;
        // callback is declared before it is assigned so the lambda can unregister itself. As a
        // result, activation runs only on the first Vuforia start after registration.
        callback = () =>
        {
            VideoBackgroundManager.Instance.SetVideoBackgroundEnabled(true);
            ActiveScene(scenebean);
            VuforiaARController.Instance.UnregisterVuforiaStartedCallback(callback);
        };
        VuforiaARController.Instance.RegisterVuforiaStartedCallback(callback);
        // One frame passes between registering the started callback and starting the camera.
        yield return null;
        Action openCamera = () =>
        {
            VuforiaBehaviour.Instance.enabled = true;
            CameraDevice.Instance.Start();
        };
        // Scene activation happens in the registered callback, once Vuforia reports that it has
        // started, not here.
        openCamera();
    }
    /// <summary>
    /// 加载/切换场景时
    /// </summary>
    void ActiveScene(SceneBean scenebean)
    {
        GameObject storyboard = GameObject.Find("Main Storyboard");
        // When a "Main Storyboard" object exists, its player component's Path property is set by
        // reflection to the cache path of the package id.
        if (storyboard)
        {
            //更新信任路径(微模型)
            Component com = GameObject.Find("Main Storyboard").GetComponent("EzStoryboard.Player.EzStoryboardPlayer");
            var property = Type.GetType("EzStoryboard.Player.EzStoryboardPlayer").GetProperty("Path");
            // The package id is the part of fid before the first '@', so "pkg01@main" gives
            // "pkg01". With no '@', the whole fid is used.
            string openappid = scenebean.fid.Split('@')[0];
            Debug.Log("Config.appidToPath(openappid) = " + Config.packetidToCachePath(openappid));
            property.SetValue(com, Config.packetidToCachePath(openappid), null);
        }
        GameObject[] gos = SceneManager.GetActiveScene().GetRootGameObjects();
        // Only the first root object whose name contains "MainController" is activated.
        for (int j = 0; j < gos.Length; j++)
        {
            if (gos[j].name.Contains("MainController"))
            {
                gos[j].SetActive(true);
                break;
            }
        }
        // The spawned cube is kept in StandardCube so DoBeforeLeaving can destroy it.
        GameObject origin_point = StandardCube = GameObject.Instantiate(Resources.Load("Prefabs/controllers/model/StandardCube")) as GameObject;
        target.SendMsg(new MessageBase(MsgID.extendscene_change_change_lightmanager));
    }
}
