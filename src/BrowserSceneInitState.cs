/*
 * Initial state of the browser scene. It records its controller and ID, and its hooks do nothing
 * beyond passing CopyStateData and DoBeforeLeaving to the FSMStateBase versions.
 */
using ObdaZa;
using UnityEngine;

public class BrowserSceneInitState : FSMStateBase {

	public BrowserSceneController target;

    public BrowserSceneInitState(BrowserSceneController ctrl)
    {
        this.target = ctrl;
        stateID = StateID.browserscene_init;
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {
        base.CopyStateData(state);
    }

    public override void DoBeforeLeaving()
    {
        base.DoBeforeLeaving();
    }

    public override void DoEnter()
    {
    }
}
