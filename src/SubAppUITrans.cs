/*
 * Defines the state-machine states behind a sub-app's detail panel and behind its list item. The
 * panel states work on a SubAppPanelCtrl: on entry they show or hide bottom buttons and the
 * progress area, and they send download or stop messages. Several states request the app's
 * resource config through a CS_GetSubAppResConfig message whose callback stores it in
 * target.resconfig. The item states work on a SubAppMsgUI: Reason checks the app type and config
 * tags and calls ChangeState with a transition id, while Act polls progress or watches for a long
 * press. The last class keeps a background image rotating.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using System;
using ObdaZa;
using DG.Tweening;
using Random = UnityEngine.Random;

/// <summary>
/// Entry state of the panel, which only decides which state comes next.
/// </summary>
public class SubAppPanelOpenState : FSMStateBase
{
    public SubAppPanelCtrl target;

    public SubAppPanelOpenState(SubAppPanelCtrl ctrl)
    {
        target = ctrl;
        stateID = SubAppPanelStateID.Open;
    }

    public override void DoEnter()
    {

        target.SendMsg(new EventMessage(
                             MessageID.CS_GetSubAppResConfig, new Action<object[]>((object[] configdata) => {
                                 target.resconfig = configdata[0] as PacketResConfig;
                                 Debug.Log("SubAppPanelOpenState onEnter");
                                 // The first match wins, in this order: error type, download,
                                 // pendingdown, an update tag on the config, cloud, local,
                                 // decompress. An app tagged both download and local goes to
                                 // download, and one matching none stays in this state.
                                 if (target.curAppbean.type == AppTypes.error)
                                     target.ChangeState(SubAppPanelTranID.error);
                                 else if (target.curAppbean.tags.hasType(AppTypes.download))
                                     target.ChangeState(SubAppPanelTranID.download);
                                 else if (target.curAppbean.tags.hasType(AppTypes.pendingdown))
                                     target.ChangeState(SubAppPanelTranID.pendingdown);
                                 else if (target.resconfig != null && target.resconfig.Tags.hasType(AppTypes.update))
                                     target.ChangeState(SubAppPanelTranID.update);
                                 else if (target.curAppbean.tags.hasType(AppTypes.cloud))
                                     target.ChangeState(SubAppPanelTranID.cloud);
                                 else if (target.curAppbean.tags.hasType(AppTypes.local))
                                     target.ChangeState(SubAppPanelTranID.local);
                                 else if (target.curAppbean.tags.hasType(AppTypes.decompress))
                                     target.ChangeState(SubAppPanelTranID.decompress);
                             }), target.curAppbean.appid));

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

    /// <summary>
    /// Fills the preview list with one image per URL, reusing existing children first. With 3
    /// images and 5 URLs, two are instantiated from the prefab; with 5 images and 3 URLs, the last
    /// two are destroyed.
    /// </summary>
    void CreateSubAppConfigdataOrder(SubAppBean bean)
    {
        Debug.Log("CreateSubAppPreviewdataOrder");
        // No URLs returns early and leaves the current images as they are.
        if (bean.previewImageUrls == null || bean.previewImageUrls.Length == 0)
            return;
        Transform listcontent = target.GetUI("preview/list").transform;
        SteamDataImage[] imgS = listcontent.GetComponentsInChildren<SteamDataImage>();
        for (int i = 0; i < bean.previewImageUrls.Length; i++)
        {
            if (i < imgS.Length && imgS[i] != null)
            {
                imgS[i].uri = bean.previewImageUrls[i];
            }
            else
            {
                GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/controllers/UI/SteamDataImage") as GameObject, listcontent);
                go.GetComponent<SteamDataImage>().uri = bean.previewImageUrls[i];
            }

        }
        if (imgS.Length > bean.previewImageUrls.Length)
        {
            for (int i = bean.previewImageUrls.Length; i < imgS.Length; i++)
            {
                // DestroyImmediate removes the surplus before the reload message below, so the
                // slide sees the final set of children.
                GameObject.DestroyImmediate(imgS[i].gameObject);
            }
        }
        target.SendMsg(new MessageBase(MessageID.CS_ReloadPreviewPicItemListSlide));
    }
}


/// <summary>
/// Panel view for an available update: it starts fetching files on entry and stops that fetch on
/// leave.
/// </summary>
public class SubAppPanelUpdateState : FSMStateBase
{
    public SubAppPanelCtrl target;

    public SubAppPanelUpdateState(SubAppPanelCtrl ctrl)
    {
        target = ctrl;
        stateID = SubAppPanelStateID.Update;
    }

    public override void DoEnter()
    {
        target.SendMsg(new EventMessage(
                             MessageID.CS_GetSubAppResConfig, new Action<object[]>((object[] configdata) => {
                                 target.resconfig = configdata[0] as PacketResConfig;
                             }), target.curAppbean.appid));
        target.GetUI("bottom/DownButton").hide();

        // Compares the config's minver with VERSION parsed as an integer. With minver 3 and
        // VERSION "5" the update button shows, while minver 5 or more shows start. resconfig must
        // already be set and VERSION must parse, or this line throws.
        if (target.resconfig.minver < Int32.Parse(ExtConfig.VERSION))
            target.GetUI("bottom/UpdateButton").show();
        else
            target.GetUI("bottom/StartButton").show();
        // Sends the download request for the current app once the button has been chosen.
        target.SendMsg(new ObjectMessage(MessageID.CS_DownSubAppResFiles, target.curAppbean));

        Debug.Log("SubAppPanelUpdateState onEnter");

    }
    public override void DoBeforeLeaving()
    {
        target.GetUI("bottom/DownButton").show();
        target.GetUI("bottom/UpdateButton").hide();
        target.GetUI("bottom/StartButton").hide();
        // Leaving restores the default download button and stops the fetch started on entry.
        target.SendMsg(new MessageBase(MessageID.CS_StopDownSubAppReplace));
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
/// <summary>
/// Install step: the bar is pinned full and the stop button hidden until the app's type becomes
/// local or error.
/// </summary>
public class SubAppPanelZipState : FSMStateBase
{

    public SubAppPanelCtrl target;

    public SubAppPanelZipState(SubAppPanelCtrl ctrl)
    {
        target = ctrl;
        stateID = SubAppPanelStateID.Zip;
    }

    public override void DoEnter()
    {
        var bar = target.GetUI("bottom/downmodel/downloadProgressBar").GetComponent<Slider>();
        bar.value = 1;
        var size = target.GetUI("bottom/downmodel/progresssize").GetComponent<Text>();
        target.GetUI("bottom/downmodel").show();
        target.GetUI("bottom/DownButton").hide();
        target.GetUI("bottom/downmodel/stopdownButton").hide();
        size.text = "正在安装";
    }
    public override void DoBeforeLeaving()
    {
        target.GetUI("bottom/downmodel").hide();
        target.GetUI("bottom/DownButton").show();
        target.GetUI("bottom/downmodel/stopdownButton").show();

    }
    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
        // Local is checked before error, and any other type keeps the install view.
        if (target.curAppbean.type == AppTypes.local)
        {
            target.ChangeState(SubAppPanelTranID.local);
        }
        else if (target.curAppbean.type == AppTypes.error)
        {
            target.ChangeState(SubAppPanelTranID.error);
        }
    }

    public override void Act()
    {

    }
}
/// <summary>
/// Waiting-to-download view: the bar resets to 0, a resume button shows, and the stop button is
/// wired according to the config.
/// </summary>
public class SubAppPendingDownState : FSMStateBase
{
    public  SubAppPanelCtrl target;
    /// <summary>
    /// Cached on entry so that DoBeforeLeaving can undo what DoEnter set up. Leaving before any
    /// entry would find them null.
    /// </summary>
    MsgUIBehaviour resumebt;
    Button stopdownbtn;
    public SubAppPendingDownState(SubAppPanelCtrl ctrl)
    {
        target = ctrl;
        stateID = SubAppPanelStateID.PendingDown;
    }

    public override void DoEnter()
    {
        target.GetUI("bottom/DownButton").hide();
        target.GetUI("bottom/downmodel").show();
        resumebt = target.GetUI("bottom/downmodel/resumedownButton");
        resumebt.show();

        //恢复进度条
        var bar = target.GetUI("bottom/downmodel/downloadProgressBar").GetComponent<Slider>();
        Text size = target.GetUI("bottom/downmodel/progresssize").GetComponent<Text>();
        bar.value = 0;

        size.text = "等待下载";
        target.SendMsg(new EventMessage(
                             MessageID.CS_GetSubAppResConfig, new Action<object[]>((object[] configdata) => {
                                 target.resconfig = configdata[0] as PacketResConfig;
                             }), target.curAppbean.appid));
        //停止下载功能
        stopdownbtn = target.GetUI("bottom/downmodel/stopdownButton").GetComponent<Button>();

        // Uses StopUpdate when the config carries the update tag, and StopDown otherwise,
        // including when no config is present.
        if (target.resconfig != null && target.resconfig.Tags.hasType(AppTypes.update))
        {
            stopdownbtn.onClick.AddListener(() => {
                target.StopUpdate();
            });
        }
        else
        {
            stopdownbtn.onClick.AddListener(() => {
                target.StopDown();
            });
        }
    }
    public override void DoBeforeLeaving()
    {
        target.GetUI("bottom/DownButton").show();
        target.GetUI("bottom/downmodel").hide();
        resumebt.hide();
        // Clearing all listeners means the next entry adds one fresh handler instead of stacking
        // another.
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


/// <summary>
/// Cloud look for a list item: the icon stays grey until the type turns to download.
/// </summary>
public class SubAppUICloudState : FSMStateBase
{
    public SubAppMsgUI target;

    public SubAppUICloudState(SubAppMsgUI ctrl)
    {
        target = ctrl;
        stateID = SubAppUIStateID.Cloud;
    }

    public override void DoEnter()
    {

        var img = target.icon.GetComponent<RawImage>();
        // Instantiate gives each entry its own material copy, so the loaded asset itself is not
        // changed.
        img.material = GameObject.Instantiate(Resources.Load<Material>("Shaders/grey"));
    }

    public override void DoBeforeLeaving()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
        if (target.data.type == AppTypes.download)
        {
            target.ChangeState(SubAppUITranID.download);
        }
    }

    public override void Act()
    {

    }

}

/// <summary>
/// Delete mode for a list item: its tap handler is removed, and it listens for CS_RelDelState while
/// in this state.
/// </summary>
public class SubAppUIDelState : FSMStateBase
{
  public  SubAppMsgUI target;

    public SubAppUIDelState(SubAppMsgUI ctrl)
    {
        target = ctrl;
        stateID = SubAppUIStateID.Del;
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }
    public override void DoEnter()
    {

        target.delmodel.show(true);
        target.button.onClick.RemoveAllListeners();
        target.RegisterSelf(target, MessageID.CS_RelDelState);
    }
    /// <summary>
    /// On leave the button gets its tap back: it ends delete mode for every item and then selects
    /// this app (CS_DelApp is the tap's 15044). Each leave adds one more handler, as the listeners
    /// are only cleared on entry.
    /// </summary>
    public override void DoBeforeLeaving()
    {
        target.UnRegisterSelf(target, MessageID.CS_RelDelState);
        target.delmodel.hide(true);
        target.button.onClick.AddListener(() => {
            target.SendMsg(new MessageBase(MessageID.CS_RelDelState));
            target.SendMsg(new ObjectMessage(MessageID.CS_DelApp, target.data));
        });
    }
    public override void Reason()
    {
        // Only a cloud type leaves this state.
        if (target.data.type == AppTypes.cloud)
        {
            target.ChangeState(SubAppUITranID.cloud);
        }
    }

    public override void Act()
    {

    }

}

/// <summary>
/// Download view of a list item: shows the download overlay and polls progress.
/// </summary>
public class SubAppUIDownState : FSMStateBase
{
    public SubAppMsgUI target;

    public SubAppUIDownState(SubAppMsgUI ctrl)
    {
        target = ctrl;
        stateID = SubAppUIStateID.Down;
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }
    public override void DoEnter()
    {

        target.downmodel.show();


    }
    public override void DoBeforeLeaving()
    {

        target.downmodel.hide();
    }
    public override void Reason()
    {
        // Checked in the order local, cloud, decompress, error. Becoming local also sends
        // CS_RefreshDownLocalList with the item's data before switching.
        if (target.data.type == AppTypes.local)
        {
            target.SendMsg(new ObjectMessage(MessageID.CS_RefreshDownLocalList, target.data));
            target.ChangeState(SubAppUITranID.local);
        }
        else if (target.data.type == AppTypes.cloud)
        {
            target.ChangeState(SubAppUITranID.cloud);
        }
        else if (target.data.type == AppTypes.decompress)
        {
            target.ChangeState(SubAppUITranID.decompress);
        }else if(target.data.type == AppTypes.error)
        {
            target.ChangeState(SubAppUITranID.error);
        }
    }

    public override void Act()
    {
        // A pending download requests nothing. Any other type requests this appid's progress on
        // each call.
        if (target.data.type == AppTypes.pendingdown)
        {
            //等待下载
        }
        else
        {
            target.SendMsg(new EventMessage(MessageID.SS_GetDownSubAppReplaceProgress, new Action<object[]>(
          (objs) => {
              // The second callback value must be a boxed float, because the unboxing cast throws
              // for a boxed double or int.
              target.progressBar.fillAmount = (float)objs[1];
          }), target.data.appid));
        }
    }

}

/// <summary>
/// Error view of a list item: both its message and its way out depend on the config's tags.
/// </summary>
public class SubAppUIErrorState : FSMStateBase
{
    public SubAppMsgUI target;

    public SubAppUIErrorState(SubAppMsgUI ctrl)
    {
        target = ctrl;
        stateID = SubAppUIStateID.Error;
    }
    public override void DoEnter()
    {
        target.errormodel.show();
        target.SendMsg(new EventMessage(
                             MessageID.CS_GetSubAppResConfig, new Action<object[]>((object[] configdata) => {
                                 target.resconfig = configdata[0] as PacketResConfig;
                             }), target.data.appid));
        var text = target.errormodel.transform.Find("message").GetComponent<Text>();
        // Chooses between two failure messages. The decompress tag selects the first; anything
        // else, including a missing config, selects the second.
        if (target.resconfig != null && target.resconfig.Tags.hasType(AppTypes.decompress))
        {
            text.text = "安装失败;(";
        }
        else
        {

            text.text = "下载失败;(";
        }
       

    }
    public override void DoBeforeLeaving()
    {
        target.errormodel.hide();
    }
    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
        //如果数据不在了，取消掉
        if (target.data == null || target.data.type == AppTypes.error)
        {
            // A null item, or one still typed error, keeps the error view.
            return;
        }
        // Config tags come first, decompress before redownload, then the app type, local before
        // cloud. A redownload tag leads into the download state.
        if (target.resconfig != null && target.resconfig.Tags.hasType(AppTypes.decompress))
        {
            target.ChangeState(SubAppUITranID.decompress);
        }
        else if (target.resconfig != null && target.resconfig.Tags.hasType(AppTypes.redownload))
        {
            target.ChangeState(SubAppUITranID.download);
        }

        else if (target.data.type == AppTypes.local)
        {
            target.ChangeState(SubAppUITranID.local);
        }
        else if (target.data.type == AppTypes.cloud)
        {
            target.ChangeState(SubAppUITranID.cloud);
        }
    }

    public override void Act()
    {

    }

}


/// <summary>
/// Starting state of a list item: it waits for data, then moves to the state that matches its type.
/// </summary>
public class SubAppUIInitState : FSMStateBase
{
    public SubAppMsgUI target;

    public SubAppUIInitState(SubAppMsgUI ctrl)
    {
        target = ctrl;
        stateID = SubAppUIStateID.Init;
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
        if (target.data == null)
        {
            return;
        }

        switch (target.data.type)
        {
            case AppTypes.cloud:
                target.ChangeState(SubAppUITranID.cloud);
                break;
            // A pending download enters the download state, whose Act stays idle while the type is
            // pendingdown.
            case AppTypes.pendingdown:
                target.ChangeState(SubAppUITranID.download);
                break;
            case AppTypes.local:
                target.ChangeState(SubAppUITranID.local);
                break;
            case AppTypes.update:
                target.ChangeState(SubAppUITranID.update);
                break;
            case AppTypes.decompress:
                target.ChangeState(SubAppUITranID.decompress);
                break;
            case AppTypes.error:
                target.ChangeState(SubAppUITranID.error);
                break;
            // Types without a case, download among them, keep the item in this state.
            default:
                break;
        }
    }

    public override void Act()
    {

    }

}


/// <summary>
/// Installed-app view: the icon gets the normal material, and the item listens for CS_StartSubApp
/// while in this state.
/// </summary>
public class SubAppUILocalState : FSMStateBase
{
    public SubAppMsgUI target;


    public SubAppUILocalState(SubAppMsgUI ctrl)
    {
        target = ctrl;
        stateID = SubAppUIStateID.Local;
    }
    public override void DoEnter()
    {
        target.RegisterSelf(target, MessageID.CS_StartSubApp);
        var img = target.icon.GetComponent<RawImage>();
        img.material = GameObject.Instantiate(Resources.Load<Material>("Shaders/normal"));
        target.SendMsg(new EventMessage(
                             MessageID.CS_GetSubAppResConfig, new Action<object[]>((object[] configdata) => {
                                 target.resconfig = configdata[0] as PacketResConfig;
                             }), target.data.appid));


    }
    public override void DoBeforeLeaving()
    {
        target.UnRegisterSelf(target, MessageID.CS_StartSubApp);
    }
    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {

        // An update tag on the config takes precedence over a cloud type.
        if (target.resconfig != null && target.resconfig.Tags.hasType(AppTypes.update))
        {
            target.ChangeState(SubAppUITranID.update);
        }
        else if (target.data.type == AppTypes.cloud)
        {
            target.ChangeState(SubAppUITranID.cloud);
        }
    }

    public override void Act()
    {
        // Long press: when pressed is set at curtime 10.0, the message is sent on any call from
        // Time.time 10.8 onward while pressed stays true.
        if (target.pressed && Time.time - target.curtime >= 0.8f)
        {
            target.SendMsg(new MessageBase(MessageID.CS_StartSubApp));
        }
    }

}


/// <summary>
/// Installed app with an update available: it keeps the same long-press start as the local view.
/// </summary>
public class SubAppUIUpdateState : FSMStateBase
{
    public SubAppMsgUI target;

    public SubAppUIUpdateState(SubAppMsgUI ctrl)
    {
        target = ctrl;
        stateID = SubAppUIStateID.Update;
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
        // Returns to local only when a config exists, lacks the update tag and the type is local.
        // Without a config, only a cloud type leaves this state.
        if(target.resconfig != null && !target.resconfig.Tags.hasType(AppTypes.update) && target.data.type == AppTypes.local)
        {
            target.ChangeState(SubAppUITranID.local);
        }
        else if(target.data.type == AppTypes.cloud)
        {
            target.ChangeState(SubAppUITranID.cloud);
        }
       
    }

    public override void Act()
    {
        if (target.pressed && Time.time - target.curtime >= 0.8f)
        {
            target.SendMsg(new MessageBase(MessageID.CS_StartSubApp));
        }
    }

    public override void DoEnter()
    {
        target.RegisterSelf(target, MessageID.CS_StartSubApp);
    }
    public override void DoBeforeLeaving()
    {
        target.UnRegisterSelf(target, MessageID.CS_StartSubApp);
    }

}



/// <summary>
/// Install view of a list item: it shows the download overlay but requests no progress.
/// </summary>
public class SubAppUIZipState : FSMStateBase
{
    public SubAppMsgUI target;

    public SubAppUIZipState(SubAppMsgUI ctrl)
    {
        target = ctrl;
        stateID = SubAppUIStateID.Zip;
    }
    public override void DoEnter()
    {
        target.downmodel.show();
    }
    public override void DoBeforeLeaving()
    {
        target.downmodel.hide();
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
        if (target.data == null)
        {
            return;
        }

        switch (target.data.type)
        {
            case AppTypes.cloud:
                target.ChangeState(SubAppUITranID.cloud);
                break;
            case AppTypes.error:
                target.ChangeState(SubAppUITranID.error);
                break;
            // As in the download state, becoming local refreshes the local list before switching.
            case AppTypes.local:
                target.SendMsg(new ObjectMessage(MessageID.CS_RefreshDownLocalList, target.data));
                target.ChangeState(SubAppUITranID.local);
                break;
            default:
                break;
        }
    }

    public override void Act()
    {

    }

}


/// <summary>
/// Background canvas whose child image rotates without end.
/// </summary>
public class SystemBgCanvas : UIControllerBase
{
	public SystemBgCanvas()
	{

	}
	void Awake()
	{
		// Runs ConvertInstance in Awake, before this object's Start.
		ConvertInstance ();
	}

	void Start()
	{
		var t =this.transform.Find ("Image");
		// Rotates the child "Image" by -180 degrees about z over one second, and SetLoops(-1)
		// repeats this with no end.
		t.DOBlendableRotateBy (new Vector3 (0, 0, -180), 1.0f, RotateMode.Fast).SetLoops(-1).Play();
	}

}
