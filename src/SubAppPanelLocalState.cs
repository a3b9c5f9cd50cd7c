/*
 * State for an app already installed locally. On entry it swaps the download button for the start
 * button and asks for the app's hot-update config by message. Once the reply stores a config
 * tagged updateData, Reason moves the panel to the update state. Leaving swaps the buttons back.
 */
using ObdaZa;
using UnityEngine;
using UnityEngine.UI;

public class SubAppPanelLocalState : FSMStateBase
{
    public SubAppPanelCtrl target;

    public SubAppPanelLocalState(SubAppPanelCtrl ctrl)
    {
        this.target = ctrl;
        stateID = StateID.subapp_local;
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
        // resconfig may still be null or hold an older config until the reply arrives. The state
        // holds until the stored config carries the updateData tag.
        if (target.resconfig != null && target.resconfig.Tags.hasType((ushort)UpdateType.updateData))
        {
            target.ChangeState(SubAppPanelTranID.update);
            return;
        }
    }

    public override void CopyStateData(FSMStateBase state)
    {
        base.CopyStateData(state);
    }

    public override void DoBeforeLeaving()
    {
        target.GetUI("bottom/StartButton").hide();
        target.GetUI("bottom/DownButton").show();
    }

    public override void DoEnter()
    {
        Debug.Log("SubAppPanelLocalState onEnter");
        target.GetUI("bottom/DownButton").hide();
        target.GetUI("bottom/StartButton").show();
        target.SendMsg(new EventMessage(MsgID.getDataHotConfig, new System.Action<object[]>(configdata =>
        {
            target.resconfig = configdata[0] as PacketResConfig;
        }), target.curAppbean.appid));
    }
}
