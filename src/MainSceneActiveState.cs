/*
 * Active state of the main scene. Each time it is entered, it sends mainscene_refresh so listeners
 * refresh the main scene, then fits the UI to the current screen orientation. The other hooks are
 * empty.
 */
using ObdaZa;
using Ubiquity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainSceneActiveState : FSMStateBase
{
    /// <summary>
    /// 场景
    /// </summary>
    public MainSceneController target;

    public MainSceneActiveState(MainSceneController ctrl)
    {
        this.target = ctrl;
        this.stateID = StateID.mainscene_active;
    }

    public override void DoEnter()
    {
        target.SendMsg(new MessageBase(MsgID.mainscene_refresh));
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
