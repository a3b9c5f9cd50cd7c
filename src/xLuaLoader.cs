/*
 * Boots a Lua environment from one entry file and keeps a shared store of named values. Instance
 * finds or creates the single loader, and Path builds the entry file's full path from a root
 * choice and a relative path. require creates the LuaEnv, adds a loader that reads cached
 * TextAssets, extends package.path with the entry file's folder, exposes this object to Lua as
 * loader and requires the entry module. loadfinish raises initSuccess and require raises
 * initFailed on failure; Update ticks the LuaEnv each frame and OnDestroy disposes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XLua;
using ObdaZa;
using System.IO;
using System;

public class XLuaLoader : MonoBehaviour
{
    private static XLuaLoader instance = null;
    private static readonly object obj = new object();//不都不用new 说明程序一启动就初始话
    /// <summary>
    /// The first call looks for a scene object named XLuaLoader and takes its component. If there
    /// is none, it instantiates the prefab at Resources path Prefabs/controllers/hotfix/XluaLoader.
    /// Later calls return the stored instance.
    /// </summary>
    public static XLuaLoader Instance
    {
        get
        {
            if (null == instance)
            {
                lock (obj)
                {
                    GameObject tgo = GameObject.Find("XLuaLoader");
                    if (tgo)
                    {
                        instance = tgo.GetComponent<XLuaLoader>();
                    }

                    if (!instance)
                    {
                        instance = (Instantiate(Resources.Load<XLuaLoader>("Prefabs/controllers/hotfix/XluaLoader")));
                    }
                }
            }
            return instance;
        }
    }
    

    /// <summary>
    /// 根目录类型
    /// </summary>
    protected enum RootPath
    {
        DataPath,
        StreamingAssetsPath,
        PersistentDataPath,
        TemporaryCachePath,
        Custom
    }

    /// <summary>
    /// 成功回调
    /// </summary>
    public UnityEngine.Events.UnityEvent initSuccess;
    /// <summary>
    /// 错误回调
    /// </summary>
    public UnityEngine.Events.UnityEvent initFailed;
    internal LuaEnv luaEnv;
    public bool initialized;
   

    /// <summary>
    /// Read by the custom Lua loader; keys must match the names passed to require exactly.
    /// </summary>
    public Dictionary<string, TextAsset> luaScripts = new Dictionary<string, TextAsset>();
    /// <summary>
    /// 全局环境变量的集合
    /// </summary>
    private Dictionary<string, System.Object> GlobalDatas = new Dictionary<string, System.Object>();
    [SerializeField]//序列化字段，面板的改变的字段
    protected RootPath rootPath = RootPath.Custom;

    /// <summary>
    /// Serialized default; with rootPath Custom, Path returns ".xml" as it is.
    /// </summary>
    [SerializeField]protected string path = ".xml"; 

    

    internal static float lastGCTime = 0;


    void Awake()
    {

    }
    void Start()
    {
    }
    /// <summary>
    /// Example: rootPath StreamingAssetsPath and path "lua/main.lua" give
    /// Application.streamingAssetsPath + "/lua/main.lua". The setter switches rootPath to Custom,
    /// so the value it gets is used as the full path.
    /// </summary>
    public string Path
    {
        get
        {
            string fullPath = string.Empty;
            switch (rootPath)
            {
                case RootPath.DataPath:
                    fullPath = Application.dataPath + "/" + path;
                    break;
                case RootPath.StreamingAssetsPath:
                    fullPath = Application.streamingAssetsPath + "/" + path;
                    break;
                case RootPath.PersistentDataPath:
                    fullPath = Application.persistentDataPath + "/" + path;
                    break;
                case RootPath.TemporaryCachePath:
                    fullPath = Application.temporaryCachePath + "/" + path;
                    break;
                case RootPath.Custom:
                    fullPath = path;
                    break;
            }
            return fullPath;
        }
        set
        {
            rootPath = RootPath.Custom;
            path = value;
        }
    }
    public void require()
    {
        // One LuaEnv per loader; only Dispose (at OnDestroy) clears luaEnv, so a second call on a
        // live loader reports failure.
        if (luaEnv != null)
        {
            Debug.LogWarning("Xlua库未被释放，不能重新加载");
            initFailed.Invoke();

            return;
        }
        try
        {
            luaEnv = new LuaEnv();
            luaEnv.AddLoader(tt);

            // Path must contain '/': with the default ".xml", LastIndexOf returns -1 and Substring
            // throws an ArgumentOutOfRangeException, which the LuaException catch does not handle.
            // For ".../lua/main.lua", ".../lua/?.lua" is added to package.path and module "main"
            // is required.
            String path1 = Path.Substring(0, Path.LastIndexOf('/'));
            luaEnv.DoString("package.path=package.path ..';" + path1+ "/?.lua'");

            // Set before the require so the entry script can reach this object and its public
            // methods.
            luaEnv.Global.Set("loader", this);
            luaEnv.DoString("require '" + System.IO.Path.GetFileNameWithoutExtension(Path) + "'");

        }
        catch (LuaException e)
        {

            // Only LuaException is caught here; it raises initFailed, and initSuccess is not
            // raised.
            Debug.LogWarning(e.StackTrace);
            Debug.LogWarning("Xlua库初始化失败");
            initFailed.Invoke();

        }
    }


    
    /// <summary>
    /// initSuccess is raised only here; require never raises it itself.
    /// </summary>
    public void loadfinish()
    {
        initSuccess.Invoke();
    }
    /// <summary>
    /// Registered with AddLoader. It returns the cached asset's bytes when the key matches exactly
    /// and null otherwise, which leaves the name to xLua's other loaders, including the
    /// package.path search.
    /// </summary>
    private byte[] tt(ref string filename)
    {
        if (luaScripts.ContainsKey(filename))
            return luaScripts[filename].bytes;
        return null;
    }
    public void Dispose()
    {
        List<TextAsset> ls = new List<TextAsset>();
        foreach (KeyValuePair<string, TextAsset> kvp in luaScripts)
        {
            ls.Add(kvp.Value);
        }
        // luaScripts becomes null here, not an empty dictionary.
        luaScripts = null;
        for (int i = 0; i < ls.Count; i++)
        {
            ls[i] = null;
        }
        ls = null;
        if (luaEnv != null)
        {
            luaEnv.Dispose();
            luaEnv = null;
        }
    }

    /// <summary>
    /// 设置全局环境变量的值
    /// </summary>
    /// <param name="id"></param>
    /// <param name="value"></param>
    public void SetData(string id, System.Object value)
    {
        // Adds the id, or overwrites its value if the id exists.
        if (GlobalDatas.ContainsKey(id))
        {
            GlobalDatas[id] = value;
        }
        else
        {
            GlobalDatas.Add(id, value);
        }
    }
    /// <summary>
    /// 读取全局环境变量的值
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public System.Object GetData(string id)
    {
        // A missing id logs an error and returns null, the same result as an id stored with a null
        // value.
        if (GlobalDatas.ContainsKey(id))
        {
            return GlobalDatas[id];
        }
        else
        {
            Debug.LogError("GlobalDatas not have this id   " + id);
            return null;
        }

    }
    /// <summary>
    /// 清除全局环境变量的值
    /// </summary>
    /// <param name="id"></param>
    public void ReleseData(string id)
    {
        // A missing id only logs an error.
        if (GlobalDatas.ContainsKey(id))
        {
            GlobalDatas[id] = null;
            GlobalDatas.Remove(id);
        }
        else
        {
            Debug.LogError("GlobalDatas not have this id   " + id);
        }
    }
    /// <summary>
    /// 默认的返回方法
    /// </summary>
    public void Back()
    {
        StartCoroutine(_back());
    }
    IEnumerator _back()
    {
        // The target is the built-in BrowserSceneugui scene with forced screen orientation, handed
        // to ApplicationManager as an UnloadSceneOrder.
        SceneBean scene = new SceneBean("BrowserSceneugui", SceneType.inbulid);
        scene.forceScreenOrientation = true;
        try
        {
            // If no object named "free" exists, Find returns null and .transform throws; the catch
            // then sends the unload order at once, without the half-second wait. Otherwise
            // ARCamera, when found, moves up one level beside "free" before the wait.
            Transform ARroot = GameObject.Find("free").transform.Find("ARCamera");
            if (ARroot != null)
            {
                ARroot.parent = GameObject.Find("free").transform.parent;
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning(e);

            Singleton<ApplicationManager>.Instance.SendMsg(new ObjectMessage(MsgIDUtils.UnloadSceneOrder, scene));
            yield break;
        }
        yield return new WaitForSeconds(0.5f);
        Singleton<ApplicationManager>.Instance.SendMsg(new ObjectMessage(MsgIDUtils.UnloadSceneOrder, scene));
    }

    void Update()
    {
        // Tick runs every frame while luaEnv exists, with no interval check.
        if (luaEnv != null)
            luaEnv.Tick();
    }
    /// <summary>
    /// Disposing on destroy releases the LuaEnv and the script cache along with the object.
    /// </summary>
    void OnDestroy()
    {
        Dispose();
    }
}
