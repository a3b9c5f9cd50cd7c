/*
 * Owns one LuaEnv and a cache of Lua script assets keyed by asset name without its extension, and
 * messages fill and change that cache. Require messages add scripts from an array or from the
 * xlua.bundle entry of a finished load order. RegisterClass runs a behaviour's script inside its
 * own table, UnRegisterClass drops a cached script by name, and ClearScene empties the cache.
 * Update ticks the LuaEnv at most about once per GCInterval second.
 */
using ObdaZa;
using System;
using System.Collections.Generic;
using UnityEngine;
using XLua;

public class XluaHotfixCtrl : HotfixControllerBase
{
    /// <summary>
    /// Created in Awake and not disposed anywhere in this class; Dispose here only empties the
    /// script cache.
    /// </summary>
    internal LuaEnv luaEnv;
    internal const float GCInterval = 1;
    /// <summary>
    /// Static, so all instances share it; Update compares Time.time with it.
    /// </summary>
    internal static float lastGCTime = 0;

    /// <summary>
    /// Keys are asset names cut at the last '.', so an asset named "main.lua" is stored under
    /// "main". A later script with the same key replaces the earlier one.
    /// </summary>
    public Dictionary<string, TextAsset> luaScripts = new Dictionary<string, TextAsset>();

    void Awake()
    {
        luaEnv = new LuaEnv();
        // Prints the Lua search path once at startup.
        luaEnv.DoString("print(package.path)");
        msgids = new ushort[]{
            MsgIDUtils.XluaHotfixCtrl_InitScript,//初始化luaEnv
            MsgIDUtils.XluaHotfixCtrl_ClearScene,//manager.lua 中调用
            MsgIDUtils.XluaHotfixCtrl_Require,//X.lua
            MsgIDUtils.XluaHotfixCtrl_RegisterClass,//XLuaBehaviour，lua脚本注册
            MsgIDUtils.XluaHotfixCtrl_UnRegisterClass,//XLuaBehaviour
            MsgIDUtils.XluaHotfixCtrl_Require_assetbundle,//xlua.bundle 加载完成
        };
        RegisterSelf(this, msgids);
        ConvertInstance();
    }
    /// <summary>
    /// 消息处理
    /// </summary>
    /// <param name="msg"></param>
    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            // InitScript is accepted but does nothing; the LuaEnv already exists from Awake.
            case MsgIDUtils.XluaHotfixCtrl_InitScript:
                break;
            case MsgIDUtils.XluaHotfixCtrl_ClearScene:
                Dispose();
                break;
            case MsgIDUtils.XluaHotfixCtrl_Require:
                {
                    ObjectMessage omes = msg as ObjectMessage;
                    TextAsset[] scripts = omes.value as TextAsset[];
                    Require(scripts);
                    break;
                }
            // The xlua.bundle load order, finished: its scripts are required from the bundle.
            case MsgIDUtils.XluaHotfixCtrl_Require_assetbundle:
                {
                    ObjectMessage omes = msg as ObjectMessage;
                    OrderBase order = omes.value as OrderBase;
                    List<InfoBase> infos = order.needhandleRes;
                    TextAsset[] scripts = null;
                    // Every entry up to the match must be an XluaLoadInfo, since a failed cast
                    // leaves info null. If no entry is an ABInfo named xlua.bundle, scripts is
                    // still null when Require is called.
                    for (int i = 0; i < infos.Count; i++)
                    {
                        XluaLoadInfo info = infos[i] as XluaLoadInfo;
                        if (info.resname == "xlua.bundle" && info.type == InfoType.ABInfo)
                        {
                            scripts = info.load();
                            break;
                        }
                    }


                    Require(scripts);
                    break;
                }
            case MsgIDUtils.XluaHotfixCtrl_RegisterClass:
                {
                    ObjectMessage omes = msg as ObjectMessage;
                    XLuaBehaviour behaviour = omes.value as XLuaBehaviour;
                    RegisterScript(behaviour);
                    break;
                }
            case MsgIDUtils.XluaHotfixCtrl_UnRegisterClass:
                {
                    ObjectMessage omes = msg as ObjectMessage;
                    XLuaBehaviour behaviour = omes.value as XLuaBehaviour;
                    UnRegisterScript(behaviour);
                    break;
                }
            default:
                break;
        }
        return true;

    }

    /// <summary>
    /// 加载脚本
    /// </summary>
    /// <param name="scripts"></param>
    public void Require(TextAsset[] scripts)
    {
        for (int i = 0; i < scripts.Length; i++)
        {
            // Each name must contain a '.'. Otherwise LastIndexOf returns -1 and Substring(0, -1)
            // throws.
            string name = scripts[i].name.Substring(0, scripts[i].name.LastIndexOf('.'));
            luaScripts[name] = scripts[i];
        }
    }
    /// <summary>
    /// Removing by name affects every behaviour that shares the script: the next RegisterScript for
    /// that name caches the asset it carries.
    /// </summary>
    public void UnRegisterScript(XLuaBehaviour behaviour)
    {
        string name = behaviour.luaScript.name.Substring(0, behaviour.luaScript.name.LastIndexOf('.'));
        if (luaScripts.ContainsKey(name))
        {
            luaScripts.Remove(name);
        }
    }
    /// <summary>
    /// 脚本注册，加载脚本与脚本中映射成员函数
    /// </summary>
    /// <param name="behaviour"></param>
    public void RegisterScript(XLuaBehaviour behaviour)
    {
        if (behaviour.luaScript == null)
        {
            Debug.LogError("luaScript is null ,invaild xluaBehaviour");
            return;
        }
        LuaTable scriptEnv = luaEnv.NewTable();

        // 为每个脚本设置一个独立的环境，可一定程度上防止脚本间全局变量、函数冲突


        LuaTable meta = luaEnv.NewTable();
        // Names the script does not define itself are looked up in the Lua globals through
        // __index, while names it assigns stay in scriptEnv.
        meta.Set("__index", luaEnv.Global);
        scriptEnv.SetMetaTable(meta);
        // Only the C# handle is released here; scriptEnv keeps the metatable on the Lua side.
        meta.Dispose();
        // Scripts see their behaviour as self and this controller as _Global.
        scriptEnv.Set("self", behaviour);
        scriptEnv.Set("_Global", this);

        //映射表
        behaviour.scriptEnv = scriptEnv;
        // Same name rule as Require: the name must contain a '.'.
        string name = behaviour.luaScript.name.Substring(0, behaviour.luaScript.name.LastIndexOf('.'));
        if (luaScripts.ContainsKey(name))
        {
            //在一个界面里的相同脚本 用一个实例
            behaviour.luaScript = luaScripts[name];
        }
        else
        {
            //记录脚本，以后用
            luaScripts[name] = behaviour.luaScript;
        }
        // The text runs with chunk name "LuaBehaviour" and scriptEnv as its environment, so each
        // behaviour sharing one script asset gets its own state.
        luaEnv.DoString(behaviour.luaScript.text, "LuaBehaviour", scriptEnv);
    }

    /// <summary>
    /// Empties the script cache; the LuaEnv and the tables given to behaviours stay as they are.
    /// </summary>
    public void Dispose()
    {
        List<TextAsset> ls = new List<TextAsset>();
        foreach (KeyValuePair<string, TextAsset> kvp in luaScripts)
        {
            ls.Add(kvp.Value);
        }
        luaScripts.Clear();
        for (int i = 0; i < ls.Count; i++)
        {
            ls[i] = null;
        }
        ls = null;
    }
    void Update()
    {
        // Example: with lastGCTime at 3.0, a frame at 4.05 passes the > 1 test, ticks and stores
        // 4.05; frames up to 5.05 skip.
        if (Time.time - lastGCTime > GCInterval)
        {
            luaEnv.Tick();
            lastGCTime = Time.time;
        }
    }

}
