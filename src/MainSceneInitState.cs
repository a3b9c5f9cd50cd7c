/*
 * Initial state of the main scene. It records its controller and ID, and its hooks only pass
 * CopyStateData and DoBeforeLeaving to the FSMStateBase versions.
 */
using ObdaZa;
using UnityEngine;

public class MainSceneInitState : FSMStateBase {

	public MainSceneController target;

    public MainSceneInitState(MainSceneController ctrl)
    {
        this.target = ctrl;
        stateID = StateID.mainscene_init;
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
