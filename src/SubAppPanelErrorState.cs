/*
 * Error state of the sub-app panel. On entry it asks for the app's config and shows the download
 * panel with the text "发生错误". The progress bar turns red and empty, and any pack error is
 * forwarded. The stop button and a resume or replay button are then bound to suit the kind of
 * update. Leaving restores the fill colour, hides those buttons, shows a tip and removes the stop
 * listeners.
 */
using ObdaZa;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;

public class SubAppPanelErrorState : FSMStateBase
{
    public SubAppPanelCtrl target;
    private MsgUIBehaviour resumebt;
    private MsgUIBehaviour replaybt;
    private Slider progressbar;
    private Button stopdownbtn;

    public SubAppPanelErrorState(SubAppPanelCtrl ctrl)
    {
        this.target = ctrl;
        stateID = StateID.subapp_error;
    }

    public override void DoEnter()
    {
        target.SendMsg(new EventMessage(MsgID.getDataHotConfig, new System.Action<object[]>(configdata =>
        {
            target.resconfig = configdata[0] as PacketResConfig;
        }), target.curAppbean.appid));
        replaybt = target.GetUI("bottom/downmodel/replayButton");
        resumebt = target.GetUI("bottom/downmodel/resumedownButton");
        target.GetUI("bottom/downmodel/progresssize").GetComponent<Text>().text = "发生错误";
        target.GetUI("bottom/DownButton").hide();
        target.GetUI("bottom/downmodel").show();
        progressbar = target.GetUI("bottom/downmodel/downloadProgressBar").GetComponent<Slider>();
        progressbar.transform.Find("FillArea").GetComponent<Image>().color = Color.red;
        progressbar.value = 0;
        // Error details are forwarded only when the app carries them.
        if (target.curAppbean.errorbean != null)
        {
            target.SendMsg(new ObjectMessage((ushort)MsgID.pack_error, target.curAppbean.errorbean));
        }
        stopdownbtn = target.GetUI("bottom/downmodel/stopdownButton").GetComponent<Button>();
        // This reads target.resconfig as it stands when DoEnter reaches this line. Tags are tested
        // in the order updateData, updateBinary, downloadAsset. A config with none of these tags
        // leaves the stop button with no listener.
        if (target.resconfig != null)
        {
            if (target.resconfig.Tags.hasType((ushort)UpdateType.updateData))
            {
                stopdownbtn.onClick.AddListener(() =>
                {
                    target.StopUpdate();
                });
            }
            else if (target.resconfig.Tags.hasType((ushort)UpdateType.updateBinary))
            {
                replaybt.show();
                stopdownbtn.onClick.AddListener(() =>
                {
                    target.StopInstall();
                });
            }
            else if (target.resconfig.Tags.hasType((ushort)UpdateType.downloadAsset))
            {
                resumebt.show();
                stopdownbtn.onClick.AddListener(() =>
                {
                    target.StopDown();
                });
            }
        }
        else
        {
            // With no config at all, the panel offers replay, and stop calls StopDown.
            replaybt.show();
            stopdownbtn.onClick.AddListener(() =>
            {
                target.StopDown();
            });
        }
    }

    public override void DoBeforeLeaving()
    {
        target.GetUI("bottom/downmodel/progresssize").GetComponent<Text>().text = "发生错误";
        target.GetUI("bottom/DownButton").show();
        target.GetUI("bottom/downmodel").hide();
        resumebt.hide();
        replaybt.hide();
        progressbar.transform.Find("FillArea").GetComponent<Image>().color = new Color32(0xF9, 0xB2, 0x34, 0xff);
        target.SendMsg(new ObjectMessage((ushort)MsgID.show_tips, new TipsBean() { id = 32944 }));
        // Clears the listener bound in DoEnter, so the stop button starts with none on the next
        // entry.
        stopdownbtn.onClick.RemoveAllListeners();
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
