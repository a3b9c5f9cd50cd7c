/*
 * Lets Lua code wait on a Unity yield instruction or an IEnumerator and then run a callback, and
 * lists WaitForSeconds and WWW for XLua to expose to Lua.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using XLua;

/// <summary>
/// lua中调用一些异步方法时，使用CS.Coroutine_Runner.YieldAndCallback(yieldInstruction, cb) 替代yield return
/// </summary>
[LuaCallCSharp(GenFlag.No)]
public class Coroutine_Runner : MonoBehaviour
{
    public void YieldAndCallback(object to_yield, Action callback)
    {
        StartCoroutine(CoBody(to_yield, callback));
    }

    private IEnumerator CoBody(object to_yield, Action callback)
    {
        // An IEnumerator is run as its own nested coroutine, so the callback waits until that
        // whole sequence ends; anything else, such as WaitForSeconds, is yielded directly to
        // Unity.
        if (to_yield is IEnumerator)
        {
            yield return StartCoroutine(to_yield as IEnumerator);
        }
        else
        {
            yield return to_yield;
        }
        if (callback != null)
        {
            callback();
        }
    }
}


public static class CoroutineConfig
{
    [LuaCallCSharp(GenFlag.No)]
    public static List<Type> LuaCallCSharp
    {
        get
        {
            return new List<Type>()
            {
                typeof(UnityEngine.WaitForSeconds),
                typeof(UnityEngine.WWW)
            };
        }
    }
}
