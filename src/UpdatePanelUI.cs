/*
 * Update panel for a sub-application. Message update_application carries the sub-app record, opens
 * the panel and requests its config through 18015. If the config's minver is below the app's
 * VERSION, the panel shows an outdated notice and the button runs restartdown. Otherwise the
 * button runs startUpdate, and the release note is fetched as a text stream whose result returns
 * through 15065. Both button actions queue messages in a MsgTransction whose check can stop it to
 * show a mobile-data prompt. 15066 closes the panel; open and close slide the content 1400 units
 * and fade the group.
 */
using DG.Tweening;
using ObdaZa;
using UnityEngine;
using UnityEngine.UI;
public class UpdatePanelUI : PanelUIBehaviour
{
    /// <summary>
    /// Record of the sub-app being updated, set by update_application and read by every later step.
    /// startUpdate and restartdown log an error and return while it is still null.
    /// </summary>
    SubAppBean bean;
    Text updatetext;
    Transform anim;
    void Awake()
    {
        msgids = new ushort[]
        {
            15063,MsgID.update_application,15066,15065
        };
        RegisterSelf(this, msgids);
    }
    void Start()
    {
        updatetext  = GetUI("content/insScrollView/Viewport/intruduction").GetComponent<Text>();
        anim = transform.Find("content");
    }
    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case 15063:
                break;
            case MsgID.update_application:
                ObjectMessage om = (ObjectMessage)msg;
                bean = om.value as SubAppBean;
                open();

              // The button's listeners are cleared before one is added, so repeated update
              // messages leave a single action on it.
              var  bt = GetUI("bottom/UpdateButton").GetComponent<Button>();
                var msk = new object[]
                {
                    bean.appid
                };
                SendMsg(new EventMessage(18015, (configdata) => {
                    PacketResConfig resconfig = configdata[0] as PacketResConfig;
                    // For example, with VERSION "5", a minver of 3 takes the outdated branch,
                    // while a minver of 5 or more takes the update branch. int.Parse throws if
                    // VERSION is not an integer.
                    if (resconfig.minver<int.Parse(ExtConfig.VERSION))
                    {
                        // The notice replaces releasenote on the record as well as the shown text.
                        bean.releasenote = "子应用版本过旧，请更新到最新版本后使用";
                        updatetext.text = bean.releasenote;
                        bt.onClick.RemoveAllListeners();
                        bt.onClick.AddListener(restartdown);
                    }
                    else
                    {
                        bt.onClick.RemoveAllListeners();
                        bt.onClick.AddListener(startUpdate);
                        getReleaseInfo();
                    }


                }, msk));
                break;
            case 15066:
                close();
                break;
            case 15065:
                ObjectMessage om1 = (ObjectMessage)msg;
                ResloadInfo info1 = (ResloadInfo)om1.value;
                bean.releasenote = info1.data as string;
                updatetext.text = bean.releasenote;
                break;
        }
        return true;
    }
    private void getReleaseInfo()
    {
        StreamDataOrder sdo = new StreamDataOrder();
        ResloadInfo reqreselist = new ResloadInfo();
        // The URL is the download base, a slash, the config name that packetidToConfig derives
        // from appid, then the fixed note file name.
        reqreselist.url = bean.dlurl+"/"+ObdaZa.Config.packetidToConfig(bean.appid)+"/relese_note.txt";
        reqreselist.dataid = bean.appid;
        // Tag is appended to rather than assigned, so any existing tag value stays in front of the
        // "&releasenote&" and appid suffix.
        reqreselist.Tag += "&"+"releasenote"+"&"+bean.appid;
        reqreselist.type = InfoType.TextInfo;
        reqreselist.taskType = TaskType.StreamDataTask;
        reqreselist.isCookiesEnable = true;
        sdo.CreatorID = bean.appid;
        sdo.needhandleRes.Add(reqreselist);
        sdo.autoStartTask = true;
        sdo.autoAssignTask = true;
        // The loaded text comes back to this panel as message 15065, which HandleMessage writes
        // into releasenote and the text view.
        sdo.updateOrderTargetMsgID.Add(15065);
        ObjectMessage om = new ObjectMessage(18024, sdo);
        SendMsg(om);
    }
    /// <summary>
    /// 开始更新
    /// </summary>
    public void startUpdate()
    {
        if (bean==null)
        {
            Debug.LogError("This SubAppbean is null");
            return;
        }
        MsgTransction trans = new MsgTransction();

        // Queued in order: the sub-app option event, 18030, then the panel action for download.
        trans.AddMessage(new StringMessage(MessageID.SUBAPP_OPTION_EVENT, bean.appid),new StringMessage(18030, bean.appid), new ObjectMessage(MessageID.TERM_PANELACTION_EVENT,SubAppPanelTranID.download));
        // If the user allows downloads only on wifi and the network state is not ONLY_WIFI, the
        // check sets allow to false. The queued messages then go to the 15004 prompt as its yes
        // messages.
        trans.onCheck += () => { 
            DataBase db = new DataBase("userbean");
            UserInfoBean ufb = db.Value as UserInfoBean;
                if (ufb.isonlywifi==1&&Config.getNetState()!=Config.ONLY_WIFI)
                {
                    trans.allow = false;
                    TipsBean tipsb = new TipsBean();
                    tipsb.buttonNames = new string[] { "继续", "取消" };
                    tipsb.message = "已开启流量提醒，运营商网络下载会产生超额流量费";
                    tipsb.yesmsgs = trans.messageQueen.ToArray();
                    SendMsg(new ObjectMessage(15004, tipsb));
                }
            };
        trans.Start();
    }
    public void restartdown()
    {
        if (bean == null)
        {
            Debug.LogError("This SubAppbean is null");
            return;
        }
        MsgTransction trans = new MsgTransction();
        

        // This path removes the local sub-app first, then queues 6022, 18021, 18031, the record
        // itself under 6038 and the download panel action, in that order.
        trans.AddMessage(
            new StringMessage(MessageID.COMMAND_REMOVE_LOCALSUBAPP, bean.appid),
            new StringMessage(6022, bean.appid),
            new StringMessage(18021, bean.appid),
            new StringMessage(18031, bean.appid),
            new ObjectMessage(6038, bean),
            new ObjectMessage(MessageID.TERM_PANELACTION_EVENT,SubAppPanelTranID.download));
        trans.onCheck += () => {
            DataBase db = new DataBase("userbean");
            UserInfoBean ufb = db.Value as UserInfoBean;
            if (ufb.isonlywifi == 1 && Config.getNetState() != Config.ONLY_WIFI)
            {
                trans.allow = false;
                TipsBean tipsb = new TipsBean();
                tipsb.buttonNames = new string[] { "继续", "取消" };
                tipsb.title = "使用运营商网络下载？";
                tipsb.message = "已开启流量提醒，运营商网络下载会产生超额流量费";
                tipsb.yesmsgs = trans.messageQueen.ToArray();
                SendMsg(new ObjectMessage(15004, tipsb));
            }
        };
        trans.Start();
    }

    public override void open(bool turnblockedRaycast = true)
    {
        base.open();
        // Slides the content up from 1400 units below its current position while alpha goes from 0
        // to 1, both over 0.3 seconds.
        DOTween.To(() => { return anim.localPosition - new Vector3(0, 1400); }, x => { anim.localPosition = x; }, anim.localPosition, 0.3f);
        DOTween.To(() => { return 0f; }, x => { GetComponent<CanvasGroup>().alpha = x; }, 1f, 0.3f);
    }
    public override void close(bool turnblockedRaycast = true)
    {
        // The resting position is saved and restored after the slide-out, so the next open starts
        // from the same place.
        Vector3 pos = anim.localPosition;
        DOTween.To(() => { return anim.localPosition; }, x => { anim.localPosition = x; }, anim.localPosition - new Vector3(0, 1400), 0.3f)
            .OnComplete(() => {
                anim.localPosition = pos;
                 // The base close runs only after the 0.3-second slide completes.
                 base.close();
                Debug.Log("close");
            });
        // Alpha is tweened from 0 to 0, so the group is transparent from the first frame of
        // closing.
        DOTween.To(() => { return 0f; }, x => { GetComponent<CanvasGroup>().alpha = x; }, 0f, 0.5f);
    }
}
