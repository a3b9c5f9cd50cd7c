/*
 * Active state of the browser scene. On entry it asks for a hot update. A coroutine on the
 * controller then sends ui_activate, waits to the end of that frame, sends ui_after_activate and
 * fits the UI to the screen orientation.
 */
using System.Collections;
using System.Collections.Generic;
using ObdaZa;
using Ubiquity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BrowserSceneActiveState : FSMStateBase
{
    /// <summary>
    /// 场景
    /// </summary>
    public BrowserSceneController target;

    public BrowserSceneActiveState(BrowserSceneController ctrl)
    {
        this.target = ctrl;
        this.stateID = StateID.browserscene_active;
    }

    public override void DoEnter()
    {
        Debug.Log("BrowserSceneActiveState DoEnter");
        target.SendMsg(new MessageBase(MsgID.ui_hot_updata));
        target.StartCoroutine(_Start());
    }
    /// <summary>
    /// 场景进入协程
    /// </summary>
    IEnumerator _Start()
    {
        target.SendMsg(new MessageBase(MsgID.ui_activate));
        // The wait splits activation into two steps, so after-activate handlers run only once the
        // frame in which ui_activate was sent has finished.
        yield return new WaitForEndOfFrame();
        target.SendMsg(new MessageBase(MsgID.ui_after_activate));
        target.FitUIScreenOrientation();
    }

    public override void DoBeforeLeaving()
    {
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
}
