/*
 * Loading state of the sub-app panel. While a sub-app loads, it shows a disabled start button
 * labelled "加载中..." and hides the download and back buttons. Leaving reverses each change: it
 * hides the start button and restores its "开始" label and interactivity.
 */
using ObdaZa;
using UnityEngine.UI;

public class SubAppPanelLoadingState : FSMStateBase
{
    public SubAppPanelCtrl target;

    public SubAppPanelLoadingState(SubAppPanelCtrl ctrl)
    {
        this.target = ctrl;
        stateID = StateID.subapp_loading;
    }

    public override void DoEnter()
    {
        target.GetUI("bottom/StartButton").show();
        target.GetUI("bottom/DownButton").hide();
        // With the back button hidden, the panel cannot be closed through it while loading.
        target.GetUI("title/backButton").hide();
        target.GetUI("bottom/StartButton").GetComponentInChildren<Text>().text = "加载中...";
        target.GetUI("bottom/StartButton").unableInteract();
    }

    public override void DoBeforeLeaving()
    {
        target.GetUI("bottom/StartButton").hide();
        target.GetUI("bottom/DownButton").show();
        target.GetUI("title/backButton").show();
        target.GetUI("bottom/StartButton").GetComponentInChildren<Text>().text = "开始";
        target.GetUI("bottom/StartButton").enableInteract();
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
