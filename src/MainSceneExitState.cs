/*
 * Exit state of the main scene. Unlike the other main-scene states it takes no controller; it only
 * sets the mainscene_exit ID and has empty hooks.
 */
using ObdaZa;
using Ubiquity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainSceneExitState : FSMStateBase
{
    public MainSceneExitState()
    {
        stateID = StateID.mainscene_exit;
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
