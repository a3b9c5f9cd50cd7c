/*
 * Runs a Lua script as a component: on Awake it sends a register message, expects scriptEnv to be
 * filled by then, copies the inspector injections into it, and picks out the Lua lifecycle
 * functions. Unity's callbacks then forward to those functions, and OnDestroy sends an unregister
 * message.
 */
using System;
using XLua;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Pairs a name with a GameObject so that Awake can expose the object to Lua under that name.
/// </summary>
[Serializable]
public class InjectionParam
{
    public string name;
    public GameObject value;
}

[LuaCallCSharp(GenFlag.No)]
public class XLuaBehaviour : ObdaZa.HotfixControllerBase 
{
    public TextAsset luaScript;
    public InjectionParam[] injections;
    private Action luaStart;
    private Action luaUpdate;
    private Action luaOnDestroy;
    private Action luaOnEnable;
    private Action luaOnDisable;

    public LuaTable scriptEnv;
    
    void Awake()
    {
        RegisterScript();
        // scriptEnv is read straight after the register message, so it must be assigned while that
        // message is handled; if it is not, no hooks are bound and every callback does nothing.
        if (scriptEnv == null)
        {
            Debug.Log("RegisterScript error: " + name);
            return;
        }
        foreach (var injection in injections) //將客製參數丟推來
        {
            //此處猜測理應是要register其控件...等等參數進到lua中
            scriptEnv.Set(injection.name, injection.value);
        }

        // Each function is looked up by its lowercase name, and a missing one leaves its delegate
        // null, so the matching callback does nothing.
        Action awake = scriptEnv.Get<Action>("awake");
        scriptEnv.Get("start", out luaStart);
        scriptEnv.Get("update", out luaUpdate);
        scriptEnv.Get("ondestroy", out luaOnDestroy);
        scriptEnv.Get("onenable", out luaOnEnable);
        scriptEnv.Get("ondisable", out luaOnDisable);

        //呼叫lua script的awake
        if (awake != null)
            awake();
    }

    public void RegisterScript()
    {
        SendMsg(new ObdaZa.ObjectMessage((int)IDDefine.LuaController_Register, this));
    }

    void OnEnable()
    {
        if (luaOnEnable != null)
            luaOnEnable();
    }

    void OnDisable()
    {
        if (luaOnDisable != null)
            luaOnDisable();
    }

    void Start()
    {
        if (luaStart != null)
            luaStart();
    }

    void Update()
    {
        if (luaUpdate != null)
            luaUpdate();
    }

    void OnDestroy()
    {
        if (luaOnDestroy != null)
            luaOnDestroy();

        // Clearing these after the final Lua call drops the references to the Lua functions before
        // the component goes away.
        luaOnDestroy = null;
        luaUpdate = null;
        luaStart = null;
        injections = null;

        SendMsg(new ObdaZa.ObjectMessage((int)IDDefine.LuaController_Unregister, this));
    }
}
