/*
 * Change state of the main scene, holding its controller and the mainscene_change ID. All hooks
 * are empty, so moving into or out of it has no effects here.
 */
using ObdaZa;
using Ubiquity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainSceneChangeState : FSMStateBase
{
    /// <summary>
    /// 场景
    /// </summary>
    public MainSceneController target;

    public MainSceneChangeState(MainSceneController ctrl)
    {
        this.target = ctrl;
        this.stateID = StateID.mainscene_change;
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
