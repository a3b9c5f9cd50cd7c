/*
 * Closed state of the sub-app panel. On entry it stops listening for stop_app_down and
 * hot_down_fail, drops the current app and its resource config, scrolls the list to the top and
 * empties the progress bar. Leaving it registers those two messages again.
 */
using ObdaZa;
using UnityEngine;
using UnityEngine.UI;

public class SubAppPanelCloseState : FSMStateBase
{
    public SubAppPanelCtrl target;

    public SubAppPanelCloseState(SubAppPanelCtrl ctrl)
    {
        this.target = ctrl;
        stateID = StateID.subapp_close;
    }

    public override void DoEnter()
    {
        target.UnRegisterSelf(target, MsgID.stop_app_down, MsgID.hot_down_fail);
        target.resconfig = null;
        target.curAppbean = null;
        // A verticalNormalizedPosition of 1 is the top of a ScrollRect.
        target.scrollrect.verticalNormalizedPosition = 1;
        target.GetUI("bottom/downmodel/downloadProgressBar").GetComponent<Slider>().value = 0;
    }

    public override void DoBeforeLeaving()
    {
        target.RegisterSelf(target, MsgID.stop_app_down, MsgID.hot_down_fail);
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
