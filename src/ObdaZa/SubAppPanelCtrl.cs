/*
 * Drives the detail panel for one selected sub-app: it fills the panel from a SubAppBean, runs a
 * state machine for that app's download, install and update lifecycle, and turns the panel's
 * buttons into batches of messages for other components. A RE_LOCAL_SUBAPP_SELECTED message stores
 * the bean in curAppbean, fills the texts and opens the panel. After that every button handler
 * reads curAppbean. TERM_PANELACTION_EVENT messages, usually queued last in those batches, move
 * the state machine. Each frame Update first seeks the scroll-linked header tweens, which exist
 * only after a far enough drag has called MoreInfoAnim, then lets the current state run Reason and
 * Act.
 */
using UnityEngine;
using DG.Tweening;
using SimpleSQL;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace ObdaZa{
public class SubAppPanelCtrl : PanelUIBehaviour, IDragHandler {

    [HideInInspector]
    public ScrollRect scrollrect;
    /// <summary>
    /// Built once by MoreInfoAnim and never auto-killed, so Update can seek them to any point every
    /// frame; they stay null until then, and Update only checks iconanim.
    /// </summary>
    Tweener iconanim;
    Tweener iconmoveanim;
    Tweener infoanim;
    /// <summary>
    /// Sequence one second long: 0.7 s holding the alpha at 0, then 0.3 s fading it to 1.
    /// </summary>
    Sequence ainfoanim;
    /// <summary>
    /// Sent as the payload of the scene-load command and of the update-determine message.
    /// </summary>
    public PacketResConfig resconfig;
    FSMSystem fsm;
    /// <summary>
    /// Set only by RE_LOCAL_SUBAPP_SELECTED; while it is null, each button handler logs an error
    /// and returns without sending anything.
    /// </summary>
    public SubAppBean curAppbean;

    void Awake(){
        this.scrollrect = this.GetComponent<ScrollRect>();
        // IDs this panel receives through HandleMessage.
        msgids = new ushort[]{MessageID.RE_LOCAL_SUBAPP_SELECTED,MessageID.SUBAPP_TAG_UPDATED,MessageID.SUBAPP_BUTTON_DOWN_UPDATED,
            MessageID.PANELACTION_EVENT,MessageID.TERM_PANELACTION_EVENT};
        RegisterSelf(this,msgids);
    }

    void Start(){
        initFSM();
    }

    /// <summary>
    /// Builds eleven states, each holding this panel, plus the transitions each one allows. Every
    /// AddTransition passes the same enum value twice. close() and getCurState work with
    /// CurrentStateID as one of these enum values, so each state is identified by the transition
    /// that leads into it.
    /// </summary>
    void initFSM(){
        this.fsm = new FSMSystem();
        SubAppPanelInitState initstate = new SubAppPanelInitState(this);
        SubAppPanelOpenState openstate = new SubAppPanelOpenState(this);
        SubAppPanelLocalState localstate = new SubAppPanelLocalState(this);
        SubAppPanelCloudState cloudstate = new SubAppPanelCloudState(this);
        SubAppPanelCloseState closestate = new SubAppPanelCloseState(this);
        SubAppPanelUpdateState updatestate = new SubAppPanelUpdateState(this);
        SubAppPanelDownloadState downloadstate = new SubAppPanelDownloadState(this);
        SubAppPendingDownState pendingdownstate = new SubAppPendingDownState(this);
        // The loading state gets no outgoing transitions here.
        SubAppPanelLoadingState loadingstate = new SubAppPanelLoadingState(this);
        SubAppPanelZipState zipstate = new SubAppPanelZipState(this);
        SubAppPanelErrorState errorstate = new SubAppPanelErrorState(this);
        initstate.AddTransition((ushort)SubAppPanelTranID.local,(ushort)SubAppPanelTranID.local);
        initstate.AddTransition((ushort)SubAppPanelTranID.update,(ushort)SubAppPanelTranID.update);
        initstate.AddTransition((ushort)SubAppPanelTranID.cloud,(ushort)SubAppPanelTranID.cloud);
        initstate.AddTransition((ushort)SubAppPanelTranID.close,(ushort)SubAppPanelTranID.close);

        zipstate.AddTransition((ushort)SubAppPanelTranID.close,(ushort)SubAppPanelTranID.close);
        zipstate.AddTransition((ushort)SubAppPanelTranID.download,(ushort)SubAppPanelTranID.download);
        zipstate.AddTransition((ushort)SubAppPanelTranID.update,(ushort)SubAppPanelTranID.update);
        zipstate.AddTransition((ushort)SubAppPanelTranID.cloud,(ushort)SubAppPanelTranID.cloud);
        zipstate.AddTransition((ushort)SubAppPanelTranID.error,(ushort)SubAppPanelTranID.error);
        zipstate.AddTransition((ushort)SubAppPanelTranID.local,(ushort)SubAppPanelTranID.local);

        localstate.AddTransition((ushort)SubAppPanelTranID.close,(ushort)SubAppPanelTranID.close);
        localstate.AddTransition((ushort)SubAppPanelTranID.update,(ushort)SubAppPanelTranID.update);
        localstate.AddTransition((ushort)SubAppPanelTranID.local,(ushort)SubAppPanelTranID.local);
        localstate.AddTransition((ushort)SubAppPanelTranID.loading,(ushort)SubAppPanelTranID.loading);

        cloudstate.AddTransition((ushort)SubAppPanelTranID.download,(ushort)SubAppPanelTranID.download);
        cloudstate.AddTransition((ushort)SubAppPanelTranID.close,(ushort)SubAppPanelTranID.close);

        downloadstate.AddTransition((ushort)SubAppPanelTranID.close,(ushort)SubAppPanelTranID.close);
        downloadstate.AddTransition((ushort)SubAppPanelTranID.cloud,(ushort)SubAppPanelTranID.cloud);
        downloadstate.AddTransition((ushort)SubAppPanelTranID.pendingdown,(ushort)SubAppPanelTranID.pendingdown);
        downloadstate.AddTransition((ushort)SubAppPanelTranID.zip,(ushort)SubAppPanelTranID.zip);
        downloadstate.AddTransition((ushort)SubAppPanelTranID.local,(ushort)SubAppPanelTranID.local);
        downloadstate.AddTransition((ushort)SubAppPanelTranID.error,(ushort)SubAppPanelTranID.error);

        updatestate.AddTransition((ushort)SubAppPanelTranID.download,(ushort)SubAppPanelTranID.download);
        updatestate.AddTransition((ushort)SubAppPanelTranID.close,(ushort)SubAppPanelTranID.close);
        updatestate.AddTransition((ushort)SubAppPanelTranID.cloud,(ushort)SubAppPanelTranID.cloud);
        updatestate.AddTransition((ushort)SubAppPanelTranID.local,(ushort)SubAppPanelTranID.local);
        updatestate.AddTransition((ushort)SubAppPanelTranID.error,(ushort)SubAppPanelTranID.error);
        updatestate.AddTransition((ushort)SubAppPanelTranID.loading,(ushort)SubAppPanelTranID.loading);

        pendingdownstate.AddTransition((ushort)SubAppPanelTranID.cloud,(ushort)SubAppPanelTranID.cloud);
        pendingdownstate.AddTransition((ushort)SubAppPanelTranID.local,(ushort)SubAppPanelTranID.local);
        pendingdownstate.AddTransition((ushort)SubAppPanelTranID.download,(ushort)SubAppPanelTranID.download);
        pendingdownstate.AddTransition((ushort)SubAppPanelTranID.update,(ushort)SubAppPanelTranID.update);
        pendingdownstate.AddTransition((ushort)SubAppPanelTranID.close,(ushort)SubAppPanelTranID.close);

        // Close lists only open, so leaving the closed panel goes through open().
        closestate.AddTransition((ushort)SubAppPanelTranID.open,(ushort)SubAppPanelTranID.open);

        // Open lists every action state except loading, plus error; it does not list close.
        openstate.AddTransition((ushort)SubAppPanelTranID.update,(ushort)SubAppPanelTranID.update);
        openstate.AddTransition((ushort)SubAppPanelTranID.download,(ushort)SubAppPanelTranID.download);
        openstate.AddTransition((ushort)SubAppPanelTranID.cloud,(ushort)SubAppPanelTranID.cloud);
        openstate.AddTransition((ushort)SubAppPanelTranID.local,(ushort)SubAppPanelTranID.local);
        openstate.AddTransition((ushort)SubAppPanelTranID.pendingdown,(ushort)SubAppPanelTranID.pendingdown);
        openstate.AddTransition((ushort)SubAppPanelTranID.zip,(ushort)SubAppPanelTranID.zip);
        openstate.AddTransition((ushort)SubAppPanelTranID.error,(ushort)SubAppPanelTranID.error);

        errorstate.AddTransition((ushort)SubAppPanelTranID.update,(ushort)SubAppPanelTranID.update);
        errorstate.AddTransition((ushort)SubAppPanelTranID.download,(ushort)SubAppPanelTranID.download);
        errorstate.AddTransition((ushort)SubAppPanelTranID.zip,(ushort)SubAppPanelTranID.zip);
        errorstate.AddTransition((ushort)SubAppPanelTranID.close,(ushort)SubAppPanelTranID.close);
        errorstate.AddTransition((ushort)SubAppPanelTranID.local,(ushort)SubAppPanelTranID.local);
        errorstate.AddTransition((ushort)SubAppPanelTranID.cloud,(ushort)SubAppPanelTranID.cloud);


        RegisterState(initstate,localstate,cloudstate,closestate,openstate,updatestate,downloadstate,
                      pendingdownstate,loadingstate,zipstate,errorstate);
        
        // The panel starts in the close state until a bean is selected and open() runs.
        ChangeState(SubAppPanelTranID.close);
    }

    /// <summary>
    /// Once a scene load has started, close requests are ignored completely, so neither the base
    /// panel nor the state changes.
    /// </summary>
    public override void close (bool turnblockedRaycast = true)
    {
        if (this.fsm.CurrentStateID == (ushort)SubAppPanelTranID.loading)
            return;
        base.close (turnblockedRaycast);
        ChangeState(SubAppPanelTranID.close);
    }

    public override void open (bool turnblockedRaycast = true)
    {
        // The base panel is opened first, then the state machine enters open.
        base.open(turnblockedRaycast);
        ChangeState(SubAppPanelTranID.open);
    }

    /// <summary>
    /// Every message is reported as handled, including the IDs the switch ignores.
    /// </summary>
    public override bool HandleMessage (MessageBase msg)
    {
        switch (msg.msgID) {
        case MessageID.RE_LOCAL_SUBAPP_SELECTED:
            {
                ObjectMessage omsg = msg as ObjectMessage;
                // refreshUI reads curAppbean, so the bean is stored before the texts are filled;
                // the icon is set next and the panel is opened last.
                this.curAppbean = omsg.value as SubAppBean;
                Debug.Log(this.curAppbean.intruduction);
                refreshUI();
                this.GetUI("viewport/content/info/icon").GetComponent<RawImage>().texture = this.curAppbean.iconTexture;
                open(true);
            }
            break;
        case MessageID.SUBAPP_TAG_UPDATED:
            {
                ObjectMessage omsg = msg as ObjectMessage;
                SubAppBean b = omsg.value as SubAppBean;
                // Tag updates for any other bean are ignored; the check compares references, not
                // appids.
                if(b != curAppbean)
                    break;
                refreshUI();
            }
            break;
        case MessageID.SUBAPP_BUTTON_DOWN_UPDATED:
            {
                ObjectMessage omsg = msg as ObjectMessage;
                SubAppBean b = omsg.value as SubAppBean;
                Texture2D t = b.iconTexture;
                this.GetUI("viewport/content/info/icon").GetComponent<RawImage>().texture = this.curAppbean.iconTexture;
            }
            break;
        case MessageID.TERM_PANELACTION_EVENT:
            {
                ObjectMessage omsg = msg as ObjectMessage;
                // The payload is a boxed SubAppPanelTranID. The button batches below queue such a
                // message last, so the state follows whatever those batches did.
                SubAppPanelTranID da = (SubAppPanelTranID)omsg.value;
                ChangeState(da);
            }
            break;
        case MessageID.PANELACTION_EVENT:
            break;
        default:
            break;
        }
        return true;
    }
        
    /// <summary>
    /// Fills two matching sets of labels, under info/text and info/anim. During the scroll
    /// transition infoanim fades out the first set and ainfoanim fades in the second, so both must
    /// show the same bean.
    /// </summary>
    public void refreshUI(){
        MsgUIBehaviour anim = this.GetUI("viewport/content/info/text");
        anim.transform.Find("SubApptitle").GetComponent<Text>().text = this.curAppbean.name;
        anim.transform.Find("subappversion").GetComponent<Text>().text = "版本:"+this.curAppbean.version;
        anim.transform.Find("subappsize").GetComponent<Text>().text = "大小:"+this.curAppbean.sizeinfo;
        anim.transform.Find("subappreleaseid").GetComponent<Text>().text = "书号:"+this.curAppbean.releaseid;
        anim.transform.Find("subappreleasedate").GetComponent<Text>().text = "出版时间:"+this.curAppbean.releasedate;
        anim.transform.Find("subappauthorname").GetComponent<Text>().text = "作者:"+this.curAppbean.authorname;
        this.GetUI("viewport/content/insScrollView/Viewport/intruduction").GetComponent<Text>().text = this.curAppbean.intruduction;
               
        /* 动画部分 */
        MsgUIBehaviour anim2 = this.GetUI("viewport/content/info/anim");
        anim2.transform.Find("SubApptitle").GetComponent<Text>().text = this.curAppbean.name;
        anim2.transform.Find("subappversion").GetComponent<Text>().text = "版本:"+this.curAppbean.version;
        anim2.transform.Find("subappsize").GetComponent<Text>().text = "大小:"+this.curAppbean.sizeinfo;
        anim2.transform.Find("subappreleaseid").GetComponent<Text>().text = "书号:"+this.curAppbean.releaseid;
        anim2.transform.Find("subappreleasedate").GetComponent<Text>().text = "出版时间:"+this.curAppbean.releasedate;
        anim2.transform.Find("subappauthorname").GetComponent<Text>().text = "作者:"+this.curAppbean.authorname;

        /* 按钮部分 */
        if(curAppbean.tags.hasType(403)){
            // The button label changes only when the bean's tags contain type 403; otherwise it is
            // left as it is.
            this.GetUI("bottom/DownButton").GetComponentInChildren<Text>().text = "安装";
        }
    }

    /// <summary>
    /// Creates paused tweens that move and resize the icon toward the t_icon placeholder over 0.5
    /// s, fade out the text block, and fade in the anim block. Update then seeks them by scroll
    /// position instead of playing them.
    /// </summary>
    public void MoreInfoAnim(){
        RectTransform iconrect = this.GetUI("viewport/content/info/icon").GetComponent<RectTransform>();
        MsgUIBehaviour anim = this.GetUI("viewport/content/info/anim");
        RectTransform target =  this.transform.Find("viewport/content/info/t_icon").GetComponent<RectTransform>();
        MsgUIBehaviour text = this.GetUI("viewport/content/info/text");

        iconanim = iconrect.DOSizeDelta(target.sizeDelta,0.5f).SetAutoKill(false).Pause();
        iconmoveanim = iconrect.DOLocalMove(target.localPosition,0.5f).SetAutoKill(false).Pause();
        // The getter returns a constant 1, so the fade always starts from full opacity whatever
        // the group's current alpha is.
        infoanim = DOTween.To(()=> 1f, x=>text.GetComponent<CanvasGroup>().alpha = x , 0f, 0.3f).SetAutoKill(false).Pause();
        ainfoanim = DOTween.Sequence()
            .Append(DOTween.To(()=> 0f, x=>anim.GetComponent<CanvasGroup>().alpha = x, 0f, 0.7f))
            .Append(DOTween.To(()=> 0f, x=>anim.GetComponent<CanvasGroup>().alpha = x , 1f, 0.3f))
            .SetAutoKill(false).Pause();
    }   

    public void OnDrag (PointerEventData data)
    {
        // Builds the tweens only once: on a moving drag with the content scrolled above local y
        // 270 and the normalized position at or below 0.5. For example, y 300 at 0.4 triggers it;
        // y 300 at 0.6 does not.
        if(iconanim == null || iconmoveanim == null){
            if(data.IsPointerMoving ()){
                if(this.scrollrect.content.localPosition.y > 270 && this.scrollrect.verticalNormalizedPosition <= 0.5f){
                    MoreInfoAnim();   
                }
            }   
        }     
    }

    public void PauseDown(){
        if(curAppbean == null){
            Debug.LogError("This SubAppbean is null");
            return;
        }

        // Sets the bean's type to 4 before sending the pause command for its appid.
        curAppbean.type = 4;
        SendMsg(new StringMessage(MessageID.COMMAND_SUBAPP_PAUSEDOWN,curAppbean.appid));
    }

    /// <summary>
    /// Queues a teardown of the app's local download and files that ends with the panel in the
    /// cloud state. The onCheck handler always stops the batch from being sent now and instead
    /// attaches the same messages to a confirmation tip as its confirm action.
    /// </summary>
    public void StopDown(){
        if(curAppbean == null){
            Debug.LogError("This SubAppbean is null");
            return;
        }

        MsgTransction trans = new MsgTransction();
        trans.AddMessage(new MessageBase [] {
            new StringMessage(18031,curAppbean.appid),
            new StringMessage(MessageID.DELETE_UNZIPFILE,curAppbean.appid),
            new StringMessage(MessageID.COMMAND_REMOVE_LOCALSUBAPP,curAppbean.appid),
            new StringMessage(18021,curAppbean.appid),
            new StringMessage(18031,curAppbean.appid),
            new ObjectMessage(MessageID.TERM_PANELACTION_EVENT,SubAppPanelTranID.cloud),
        });
        // Clearing allow holds the batch back. The copied queue then goes out only if the user
        // confirms the tip.
        trans.onCheck += () => {
            trans.allow = false;
            TipsBean tip = new TipsBean();  
            tip.buttonNames = new string [] {"结束" , "取消"};
            tip.title = "结束下载?";
            tip.message = "结束下载将无法断点续传";
            tip.yesmsgs = trans.messageQueen.ToArray();
            SendMsg(new ObjectMessage(MessageID.COMMAND_OPEN_TIPS,tip));
        };
        trans.Start();
    }

    /// <summary>
    /// Queues the same batch as StopDown and asks for the same confirmation; only the tip's title
    /// and text differ.
    /// </summary>
    public void StopInstall(){
        if(curAppbean == null){
            Debug.LogError("This SubAppbean is null");
            return;
        }

        MsgTransction trans = new MsgTransction();
        trans.AddMessage(new MessageBase [] {
            new StringMessage(18031,curAppbean.appid),
            new StringMessage(MessageID.DELETE_UNZIPFILE,curAppbean.appid),
            new StringMessage(MessageID.COMMAND_REMOVE_LOCALSUBAPP,curAppbean.appid),
            new StringMessage(18021,curAppbean.appid),
            new StringMessage(18031,curAppbean.appid),
            new ObjectMessage(MessageID.TERM_PANELACTION_EVENT,SubAppPanelTranID.cloud),
        });
        trans.onCheck += () => {
            trans.allow = false;
            TipsBean tip = new TipsBean();
            tip.buttonNames = new string [] {"结束" , "取消"};
            tip.title = "结束安装";
            tip.message = "结束安装将会删除这本书已下载的文件";
            tip.yesmsgs = trans.messageQueen.ToArray();
            SendMsg(new ObjectMessage(MessageID.COMMAND_OPEN_TIPS,tip));
        };
        trans.Start();
    }

    /// <summary>
    /// No onCheck is attached, so this batch runs without a prompt. It puts the panel back in
    /// local, then sends resconfig with the update-determine message.
    /// </summary>
    public void StopUpdate(){
        if(curAppbean == null){
            Debug.LogError("This SubAppbean is null");
            return;
        }
        MsgTransction trans = new MsgTransction();
        trans.AddMessage(new MessageBase [] {
            new StringMessage(18031,curAppbean.appid),
            new ObjectMessage(MessageID.TERM_PANELACTION_EVENT,SubAppPanelTranID.local),
            new ObjectMessage(MessageID.INTER_UPDATE_DETERMINE,this.resconfig),
            new StringMessage(18093,curAppbean.appid),
        });

        trans.Start();
    }

    /// <summary>
    /// Queues adding the bean to the local list, then moves the panel to download. The network
    /// checks in onCheck may hold the batch back.
    /// </summary>
    public void StartDown(){
        if(curAppbean == null){
            Debug.LogError("This SubAppbean is null");
            return;
        }

        MsgTransction trans = new MsgTransction();  
        trans.AddMessage(new MessageBase [] {
            new StringMessage(MessageID.SUBAPP_OPTION_EVENT,curAppbean.appid),
            new ObjectMessage(MessageID.COMMAND_LOCAL_ADDSUBAPP,curAppbean),
            new ObjectMessage(MessageID.TERM_PANELACTION_EVENT,SubAppPanelTranID.download),
        });

        trans.onCheck += () => {
            // User settings are read from the "userbean" store each time the check runs, so a
            // changed Wi-Fi-only setting takes effect right away.
            DataBase db = new DataBase("userbean");
            UserInfoBean userinfo = db.Value as UserInfoBean;
            // With no network, the tip's confirm action opens the network settings and the batch
            // is not attached, so confirming does not start the download.
            if(Config.getNetState() == Config.NOT_NETWORK_REACHABLE){
                trans.allow = false;
                TipsBean tip = new TipsBean();
                tip.buttonNames = new string [] {"检查设置" , "取消"};
                tip.title = "无法连接网络";
                tip.message = "网络失去连接，请检查网络设置并重试";
                tip.yesmsgs = new MessageBase [1]{new MessageBase(MessageID.TO_NETWORK_SETTING)};
                SendMsg(new ObjectMessage(MessageID.COMMAND_OPEN_TIPS,tip));
            }else if (userinfo.isonlywifi == 1 && Config.getNetState() != Config.ONLY_WIFI){
                // Reached when the user's Wi-Fi-only flag is 1 and the network state is anything
                // but ONLY_WIFI; confirming this tip sends the held batch. In every other case
                // allow is left as it was.
                trans.allow = false;
                TipsBean tip = new TipsBean();
                tip.buttonNames = new string [] {"继续" , "取消"};
                tip.title = "使用运营商网络下载？";
                tip.message = "已开启流量提醒，运营商网络下载会产生超额流量费";
                tip.yesmsgs = trans.messageQueen.ToArray();
                SendMsg(new ObjectMessage(MessageID.COMMAND_OPEN_TIPS,tip));
            }
        };
        trans.Start();
    }

    /// <summary>
    /// Same network checks as StartDown, but the batch resumes the existing download instead of
    /// adding the bean again.
    /// </summary>
    public void ResumeDown(){
        if(curAppbean == null){
            Debug.LogError("This SubAppbean is null");
            return;
        }

        MsgTransction trans = new MsgTransction();  
        trans.AddMessage(new MessageBase [] {
            new StringMessage(MessageID.SUBAPP_OPTION_EVENT,curAppbean.appid),
            new StringMessage(MessageID.COMMAND_RESUME_DOWN,curAppbean.appid),
            new ObjectMessage(MessageID.TERM_PANELACTION_EVENT,SubAppPanelTranID.download),
        });

         trans.onCheck += () => {
            DataBase db = new DataBase("userbean");
            UserInfoBean userinfo = db.Value as UserInfoBean;
            if(Config.getNetState() == Config.NOT_NETWORK_REACHABLE){
                trans.allow = false;
                TipsBean tip = new TipsBean();
                tip.buttonNames = new string [] {"检查设置" , "取消"};
                tip.title = "无法连接网络";
                tip.message = "网络失去连接，请检查网络设置并重试";
                tip.yesmsgs = new MessageBase [1]{new MessageBase(MessageID.TO_NETWORK_SETTING)};
                SendMsg(new ObjectMessage(MessageID.COMMAND_OPEN_TIPS,tip));
            }else if (userinfo.isonlywifi == 1 && Config.getNetState() != Config.ONLY_WIFI){
                trans.allow = false;
                TipsBean tip = new TipsBean();
                tip.buttonNames = new string [] {"下载" , "取消"};
                tip.title =  "使用运营商网络下载？";
                tip.message = "已开启流量提醒，运营商网络下载会产生超额流量费";
                tip.yesmsgs = trans.messageQueen.ToArray();
                SendMsg(new ObjectMessage(MessageID.COMMAND_OPEN_TIPS,tip));
            }
        };

        trans.Start();
    }

    /// <summary>
    /// Clears the app's unzipped files and local record, adds the bean again and enters download,
    /// with the same network checks as StartDown.
    /// </summary>
    public void RestartDown(){
        if(curAppbean == null){
            Debug.LogError("This SubAppbean is null");
            return;
        }

        MsgTransction trans = new MsgTransction();  
        trans.AddMessage(new MessageBase [] {
            new StringMessage(MessageID.DELETE_UNZIPFILE,curAppbean.appid),
            new StringMessage(MessageID.COMMAND_REMOVE_LOCALSUBAPP,curAppbean.appid),
            new StringMessage(18021,curAppbean.appid),
            new StringMessage(18031,curAppbean.appid),
            new ObjectMessage(MessageID.COMMAND_LOCAL_ADDSUBAPP,curAppbean),
            new ObjectMessage(MessageID.TERM_PANELACTION_EVENT,SubAppPanelTranID.download)
        });
        trans.onCheck += () => {
            DataBase db = new DataBase("userbean");
            UserInfoBean userinfo = db.Value as UserInfoBean;
            if(Config.getNetState() == Config.NOT_NETWORK_REACHABLE){
                trans.allow = false;
                TipsBean tip = new TipsBean();
                tip.buttonNames = new string [] {"检查设置" , "取消"};
                tip.title = "无法连接网络";
                tip.message = "网络失去连接，请检查网络设置并重试";
                tip.yesmsgs = new MessageBase [1]{new MessageBase(MessageID.TO_NETWORK_SETTING)};
                SendMsg(new ObjectMessage(MessageID.COMMAND_OPEN_TIPS,tip));
            }else if (userinfo.isonlywifi == 1 && Config.getNetState() != Config.ONLY_WIFI){
                trans.allow = false;
                TipsBean tip = new TipsBean();
                tip.buttonNames = new string [] {"继续" , "取消"};
                tip.title = "使用运营商网络下载？";
                tip.message = "已开启流量提醒，运营商网络下载会产生超额流量费";
                tip.yesmsgs = trans.messageQueen.ToArray();
                SendMsg(new ObjectMessage(MessageID.COMMAND_OPEN_TIPS,tip));
            }
        };

        trans.Start();
    }

    public void OpenSubAppScene(){
        if(curAppbean == null){
            Debug.LogError("This SubAppbean is null");
            return;
        }

        // Entering loading before the scene-load request means close() is ignored from here on.
        ChangeState(SubAppPanelTranID.loading);
        SendMsg(new ObjectMessage(MessageID.COMMAND_UI_LOADSCENE,resconfig));
    }

    public override int MessagePriority(){
        return base.MessagePriority ();
    }

    /// <summary>
    /// Forwards any number of states to the state machine in one call.
    /// </summary>
    public void RegisterState(params FSMStateBase [] states){
        this.fsm.AddState(states);
    }

    public void ChangeState(SubAppPanelTranID tranID){
        this.fsm.PerformTransition((ushort)tranID);
    }

    public ushort getCurState(){
        return this.fsm.CurrentStateID;
    }

    void Update(){
        if(iconanim != null){
            // The icon tweens last 0.5 s, so seeking to 0.5 minus the normalized position maps
            // scroll to progress. At 0.5 they are at the start; at 0.3 they are 0.2 s in; at 0
            // they are complete. The 0.3 s text fade is already finished below 0.2.
            iconanim.Goto(0.5f - scrollrect.verticalNormalizedPosition);
            iconmoveanim.Goto(0.5f - scrollrect.verticalNormalizedPosition);
            infoanim.Goto(0.5f - scrollrect.verticalNormalizedPosition);
            // This sequence lasts one second and is seeked to 1 minus the position. The anim block
            // stays invisible until the position drops under 0.3, then fades in, reaching full at
            // 0.
            ainfoanim.Goto(1f - scrollrect.verticalNormalizedPosition);
        }

        // Each frame the current state runs Reason before Act.
        this.fsm.CurrentState.Reason();
        this.fsm.CurrentState.Act();
    }
}

}
