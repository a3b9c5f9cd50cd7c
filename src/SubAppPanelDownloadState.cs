/*
 * Download state of the sub-app panel. DoEnter caches the download widgets and hides the stop
 * button. Act asks for the app's hot-update config until one arrives, binds the stop button, then
 * reads the download percentage every tick. Reason leaves as soon as the app's type becomes local,
 * error, pendingdown or decompress, and DoBeforeLeaving restores the download button and clears
 * the stop listeners.
 */
using DG.Tweening;
using ObdaZa;
using UnityEngine;
using UnityEngine.UI;

public class SubAppPanelDownloadState : FSMStateBase
{
    public SubAppPanelCtrl target;
    private Slider progressbar;
    private Text cursizeText;
    private Button stopdownbtn;
    private MsgUIBehaviour pausebt;
    /// <summary>
    /// Stays false until a non-null config arrives; it switches Act from requesting the config to
    /// reading progress. It is reset on both enter and leave, so each visit asks for the config
    /// again.
    /// </summary>
    private bool isinitialized;

    public SubAppPanelDownloadState(SubAppPanelCtrl ctrl)
    {
        this.target = ctrl;
        stateID = StateID.subapp_down;
    }

    public override void DoEnter()
    {
        pausebt = target.GetUI("bottom/downmodel/pausedownButton");
        progressbar = target.GetUI("bottom/downmodel/downloadProgressBar").GetComponent<Slider>();
        cursizeText = target.GetUI("bottom/downmodel/progresssize").GetComponent<Text>();
        stopdownbtn = target.GetUI("bottom/downmodel/stopdownButton").GetComponent<Button>();
        // The stop button stays hidden until the config arrives, because until then it is not
        // known which stop action to bind.
        target.GetUI("bottom/downmodel/stopdownButton").hide();
        isinitialized = false;
    }

    public override void DoBeforeLeaving()
    {
        target.GetUI("bottom/DownButton").show();
        target.GetUI("bottom/downmodel").hide();
        pausebt.hide();
        // Removes the listeners Act added, so the next visit starts with no stop handlers left
        // over.
        stopdownbtn.onClick.RemoveAllListeners();
        target.GetUI("bottom/downmodel/stopdownButton").show();
        isinitialized = false;
    }


    public override void CopyStateData(FSMStateBase state)
    {
        MsgUIBehaviour downBT = target.GetUI("bottom/DownButton");
        // Coming from the cloud state, the button's text fades out while the button widens to 980
        // over 0.5 s, and only then does the panel switch. From any other state the switch is
        // immediate.
        switch (state.ID)
        {
            case StateID.subapp_cloud:
                RectTransform downBTrect = downBT.GetComponent<RectTransform>();
                Text downBTText = downBT.GetComponentInChildren<Text>();
                Vector2 size = downBTrect.sizeDelta;//画板初始大小
                Tweener textfade = downBTText.DOFade(0, 0.5f);
                textfade.OnComplete(() =>
                {
                    // Rewind returns the fade to its start, so the text is visible again the next
                    // time the button is shown.
                    textfade.Rewind();//动画恢复，待下次启用
                }
                );
                downBTrect.DOSizeDelta(new Vector2(980, downBTrect.sizeDelta.y), 0.5f)
                .OnComplete(() =>
                {
                    // sizeDelta is set back to the saved size before hiding, so the button has its
                    // original width when shown again.
                    downBTrect.sizeDelta = size;//动画恢复，待下次启用
                    downBT.hide();
                    target.GetUI("bottom/downmodel").show();
                }
                );
                break;
            default:
                downBT.hide();
                target.GetUI("bottom/downmodel").show();
                break;
        }
    }

    public override void Reason()
    {
        // The types are checked in this order. Each match changes state and returns, and any other
        // type keeps this state.
        if (target.curAppbean.type == StateType.local)
        {
            target.ChangeState(SubAppPanelTranID.local);
            return;
        }
        else if (target.curAppbean.type == StateType.error)
        {
            target.ChangeState(SubAppPanelTranID.error);
            return;
        }
        else if (target.curAppbean.type == StateType.pendingdown)
        {
            target.ChangeState(SubAppPanelTranID.pendingdown);
            return;
        }
        else if (target.curAppbean.type == StateType.decompress)
        {
            target.ChangeState(SubAppPanelTranID.decompress);
            return;
        }
    }

    public override void Act()
    {
        if (!isinitialized)
        {
            // Act runs every tick, so this request is sent on every tick until isinitialized is
            // set. A null config leaves it false, and the request repeats.
            target.SendMsg(new EventMessage(MsgID.getDataHotConfig, new System.Action<object[]>(configdata =>
            {
                target.resconfig = configdata[0] as PacketResConfig;
                if (target.resconfig != null)
                {
                    isinitialized = true;
                    pausebt.show();
                    target.GetUI("bottom/downmodel/stopdownButton").show();
                    // A config tagged updateData makes the stop button stop an update; any other
                    // config makes it stop a download.
                    if (target.resconfig.Tags.hasType((ushort)UpdateType.updateData))
                    {
                        stopdownbtn.onClick.AddListener(() =>
                        {
                            target.StopUpdate();
                        });
                    }
                    else
                    {
                        stopdownbtn.onClick.AddListener(() =>
                        {
                            target.StopDown();
                        });
                    }
                }
            }), target.curAppbean.appid));
            cursizeText.text = "正在初始化下载";
        }
        else
        {
            target.SendMsg(new EventMessage(MsgID.getHotPercent, new System.Action<object[]>(objs =>
            {
                // objs[1] is cast to float and shown with the "0.0%" format, which multiplies by
                // 100, so 0.256 is shown as 25.6%.
                progressbar.value = (float)objs[1];
                cursizeText.text = "已下载" + progressbar.value.ToString("0.0%");
            }), target.curAppbean.appid));
        }
    }
}
