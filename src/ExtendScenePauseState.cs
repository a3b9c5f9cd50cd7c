/*
 * Pause state of the extend scene. It stores the controller and the extendscene_pause ID, but
 * every hook is empty, so entering or leaving it sends no messages and changes nothing.
 */
using ObdaZa;
using Ubiquity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ExtendScenePauseState : FSMStateBase
{
    /// <summary>
    /// 场景
    /// </summary>
    public ExtendSceneController target;

    public ExtendScenePauseState(ExtendSceneController ctrl)
    {
        this.target = ctrl;
        this.stateID = StateID.extendscene_pause;
    }

    public override void DoEnter()
    {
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
