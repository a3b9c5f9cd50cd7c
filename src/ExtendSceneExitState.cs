/*
 * Exit state of the extend scene. It only sets the extendscene_exit ID; it takes the controller
 * argument without keeping it, and all its hooks are empty.
 */
using ObdaZa;
using Ubiquity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ExtendSceneExitState : FSMStateBase
{

    public ExtendSceneExitState(ExtendSceneController ctrl)
    {
        stateID = StateID.extendscene_exit;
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
