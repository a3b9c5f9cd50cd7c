/*
 * State for an app that is only available in the cloud. It holds the controller and the
 * subapp_cloud ID and does nothing itself; SubAppPanelDownloadState animates the change out of it.
 */
using ObdaZa;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SubAppPanelCloudState : FSMStateBase
{
    public SubAppPanelCtrl target;

    public SubAppPanelCloudState(SubAppPanelCtrl ctrl)
    {
        this.target = ctrl;
        stateID = StateID.subapp_cloud;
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
