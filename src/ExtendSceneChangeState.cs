/*
 * Change state of the extend scene. Entering it only sets target.sceneinfo to null, so anything
 * that reads sceneinfo afterwards sees no scene until it is set again. All other hooks are empty.
 */
using ObdaZa;
using Ubiquity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ExtendSceneChangeState : FSMStateBase
{
    /// <summary>
    /// 场景
    /// </summary>
    public ExtendSceneController target;

    public ExtendSceneChangeState(ExtendSceneController ctrl)
    {
        this.target = ctrl;
        this.stateID = StateID.extendscene_change;
    }

    public override void DoEnter()
    {
        target.sceneinfo = null;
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
