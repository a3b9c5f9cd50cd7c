/*
 * Exit state of the browser scene. It only sets the browserscene_exit ID; it takes the controller
 * argument without keeping it, and all its hooks are empty.
 */
using ObdaZa;
using Ubiquity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BrowserSceneExitState : FSMStateBase
{
    public BrowserSceneExitState(BrowserSceneController ctrl)
    {
        stateID = StateID.browserscene_exit;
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
