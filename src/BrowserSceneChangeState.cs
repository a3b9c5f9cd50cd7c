/*
 * Change state of the browser scene. Entering it only broadcasts ui_before_deactivate through the
 * controller, so UI listeners can act before the scene is deactivated. Every other hook is empty.
 */
using ObdaZa;
using Ubiquity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BrowserSceneChangeState : FSMStateBase
{
    /// <summary>
    /// 场景
    /// </summary>
    public BrowserSceneController target;

    public BrowserSceneChangeState(BrowserSceneController ctrl)
    {
        this.target = ctrl;
        this.stateID = StateID.browserscene_change;
    }

    public override void DoEnter()
    {
        target.SendMsg(new MessageBase(MsgID.ui_before_deactivate));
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
