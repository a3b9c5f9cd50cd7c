/*
 * Initial state of the extend scene. On entry it sends extendscene_change_main_scene through the
 * controller. Its CopyStateData and DoBeforeLeaving only call the FSMStateBase versions.
 */
using ObdaZa;
using UnityEngine;

public class ExtendSceneInitState : FSMStateBase {

	public ExtendSceneController target;

    public ExtendSceneInitState(ExtendSceneController ctrl)
    {
        this.target = ctrl;
        stateID = StateID.extendscene_init;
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
        target.SendMsg(new MessageBase(MsgID.extendscene_change_main_scene));
    }
}
