/*
 * Holds the sub-apps keyed by app id and keeps each entry's type and tags in step with install,
 * download and settings messages. Entries come from the database, a custom id list, cloud replies
 * and imported lists. handleAppinfos merges incoming app infos into the map, then re-announces
 * every entry and requests its config data, whose pieces are handled on 18086. Packet state comes
 * from PacketDataController: a handler sends 18015 with a callback, and several handlers save a
 * changed entry through DBHelper. PauseInstallOrder is shared by the settings and stop messages
 * that halt pending installs.
 */
using UnityEngine;
using System.Collections;
using ObdaZa;
using System.Collections.Generic;
using MiniJSON;

public class SubAppDataController : DataControllerBase {

    private Dictionary<string, SubAppBean> datas;
    void Awake(){

        // Starts empty here and is replaced as a whole by the database copy on 18082.
        datas = new Dictionary<string, SubAppBean>();
        this.msgids = new ushort[] { 18082 , MessageID.SUBAPP_OPTION_EVENT ,MessageID.COMMAND_REMOVE_LOCALSUBAPP ,MessageID.CS_RefreshDownLocalList , 18089,18085,18083,18086,18093,MessageCenter.ORDER_FINISHED_DECOMPRESS,18018, MessageCenter.ORDER_UPDATE_PACKETRES_TASKPRODUCE,MessageID.CS_StopDownSubAppReplace,18094,18075,9003,18092,18078,MessageID.CS_DownSubAppResFiles };
        RegisterSelf(this, this.msgids);
        ConvertInstance();
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch(msg.msgID){
            case 18082:
                //初始化子应用数据信息
                this.datas = DBHelper.GetAppsDic();

                // Entries are collected here and removed only after the loop, because removing
                // from datas while enumerating its Values would throw InvalidOperationException.
                List<SubAppBean> needRemove = new List<SubAppBean>();
                foreach(SubAppBean item in this.datas.Values){
                      // Asks for the packet config under this app id, and the closure handles the
                      // reply for the item it captured. A state tag on a found config sets the app
                      // type: 303 gives 2, 301 gives 6, 306 gives 4 and 304 gives 1, while any
                      // other tag leaves the type as loaded. The app is then announced. When no
                      // config is found, the app is queued for removal and deleted from the
                      // database.
                      SendMsg(new EventMessage(18015, delegate(object[] configdata) {
                        PacketResConfig c = configdata[0] as PacketResConfig;
                        if(c!=null)
                        {
                            switch(c.Tags.GetOneType(TypeID.ResStateType))
                            {
                                case 303:
                                    item.type = 2;
                                    break;
                                case 301:
                                    item.type = 6;
                                    break;
                                case 306:
                                    item.type = 4;
                                    break;
                                case 304:
                                    item.type = 1;
                                    break;
                            }
                            SendMsg(new ObjectMessage(MessageID.UPDATE_ADD_SUBAPP, item));
                        }
                        else
                        {
                            needRemove.Add(item);
                            DBHelper.DelApp(item.appid);
                        }}, item.appid));
                    Debug.Log("item type === " + item.type);

                }

                // Drops the apps that the callbacks above queued because they had no packet
                // config.
                for(int i =0;i<needRemove.Count;i++)
                {
                    this.datas.Remove(needRemove[i].appid);
                    needRemove[i] = null;
                }
                needRemove.Clear();
                needRemove = null;
                break;
            case 18085:
                //触发请求子应用信息
                DataBase userData = new DataBase("userbean");
                UserInfoBean loginBean = userData.Value as UserInfoBean;
                Debug.Log(loginBean.type);

                // For any user type the switch does not list, type stays 0 and sendlist stays
                // empty, so no request is sent.
                ushort type = 0;
                ArrayList sendlist = new ArrayList();
                switch (loginBean.type)
                {
                    //普通用户
                    case 0:
                        string customappid = ExtConfig.customappid;
                        List<AppInfoBean> bean = new List<AppInfoBean>();

                        // Each comma-separated custom id becomes an app info whose URL is the
                        // platform streaming assets path under customsubapp/vercache/. With no ids
                        // set, an empty list still goes to handleAppinfos.
                        if (!string.IsNullOrEmpty(customappid))
                        {
                            string[] customids = customappid.Split(',');
                            for(int j =0;j<customids.Length;j++)
                            {
                                AppInfoBean item = new AppInfoBean();
                                item.Cid = customids[j];
                                string path = "customsubapp/vercache/";
                                item.Url = Config.PlatformStreamingAssetPath(path);
                                Debug.Log(" appinfo.Url = " + item.Url);
                                bean.Add(item);
                            }
                        }

                        this.handleAppinfos(bean, SubAppOriginType.custom);
                        // Returns at once: custom apps need no network request, so the send loop
                        // below is skipped.
                        return true;
                       
                    //免费
                    case 1:
                        type = MsgIDUtils.t_NETWORK_GETFREEUSERAPP;

                        // Split always yields at least one element, so an empty setting still
                        // produces one request, with an empty mid.
                        string[] freeIDs = ExtConfig.FREEBUCKET.Split(',');
                        for (int i = 0; i < freeIDs.Length; i++)
                        {
                            RequestBean.FreeAppBean item = new RequestBean.FreeAppBean();
                            item.mid = freeIDs[i];
                            Debug.LogWarning("free app = " + item.mid);
                            sendlist.Add(item);
                        }

                        break;
                    //付费
                    case 2:
                        type = MsgIDUtils.t_NETWORK_GETALLUSERAPP;

                        // Paid users send one request per configured id, and each request carries
                        // the user's unionid.
                        string[] boughtIDs = ExtConfig.APPID.Split(',');
                        for (int i = 0; i < boughtIDs.Length; i++)
                        {
                            RequestBean.LoginBean item = new RequestBean.LoginBean();
                            item.mid = boughtIDs[i];
                            item.union_id = loginBean.unionid;
                            sendlist.Add(item);
                        }
                        break;
                    default:
                        break;
                }

                // The reply to each request is merged as cloud apps, one handleAppinfos call per
                // reply. For example, two ids give two requests and two merges.
                for (int idx = 0; idx < sendlist.Count; idx++)
                    this.SendMsg(new NetMessage(type, sendlist[idx], delegate (object list) {
                        List<AppInfoBean> bean = list as List<AppInfoBean>;
                        this.handleAppinfos(bean, SubAppOriginType.cloud);
                    }));
                break;
            case 18083:
                //从外部导入的子应用信息
                ObjectMessage msg13 = msg as ObjectMessage;
                this.handleAppinfos(msg13.value as List<AppInfoBean>, SubAppOriginType.import);
                break;
            case MessageID.COMMAND_REMOVE_LOCALSUBAPP:
                // The entry stays in datas with type 1 while its database row is deleted. If no
                // remaining entry has type 2 afterwards, 15039 is sent.
                string appid = ((StringMessage)msg).value;
                if (this.datas != null && this.datas.ContainsKey(appid))
                {
                    SubAppBean data = this.datas[appid];
                    data.type = 1;
                    DBHelper.DelApp(appid);

                    bool hasNoPackets = true;
                    foreach(SubAppBean item in this.datas.Values)
                    {
                        if(item.type == 2)
                        {
                            hasNoPackets = false;
                        }
                    }
                    if(hasNoPackets)
                    {
                        SendMsg(new MessageBase(15039));
                    }
                }
                else
                {
                    
                    Debug.LogError("Delete SubappInfos has not this id");
                    return true;
                }
                break;
            case MessageID.CS_RefreshDownLocalList:
                foreach (SubAppBean item in this.datas.Values)
                    SendMsg(new ObjectMessage(15042, item));

                break;
            case 18089:
                EventMessage msg89 = msg as EventMessage;
                string appid89 = msg89.datas[0] as string;
                // The id in datas[0] is overwritten with the bean, taken from memory when the id
                // is known and from DBHelper otherwise. The same array is then handed to the
                // callback.
                if (this.datas != null && this.datas.ContainsKey(appid89))
                {
                    msg89.datas[0] = this.datas[appid89];
                }
                else
                {
                    msg89.datas[0] = DBHelper.GetSingleAppByAppID(appid89);
                } 
                msg89.callback(msg89.datas);
                break;
            case 18092:
                // Re-announces one known app; an unknown id is only logged.
                if (this.datas != null && this.datas.ContainsKey(((StringMessage)msg).value))
                {
                    ObjectMessage _sendm92 = new ObjectMessage(MessageID.UPDATE_ADD_SUBAPP, this.datas[((StringMessage)msg).value]);
                    SendMsg(_sendm92);
                }
                else
                {
                    Debug.LogError("The requestData [" + ((StringMessage)msg).value + "] has not in SubAppDataController!");
                }
                break;
            //下载构建作为子应用的包
            case MessageCenter.ORDER_FINISHED_DECOMPRESS:
                ObjectMessage msg17 = msg as ObjectMessage;
                OrderBase order17 = msg17.value as OrderBase;
                // These handlers give a known app a fixed type and save it with CreateApp: a
                // finished decompress gives 6, 18018 and 18093 give 2, and SUBAPP_OPTION_EVENT
                // gives 3. Unknown ids are ignored.
                if (this.datas.ContainsKey(order17.CreatorID))
                {
                    SubAppBean item = this.datas[order17.CreatorID];
                    item.type = 6;
                    DBHelper.CreateApp(this.datas[order17.CreatorID]);
                }
                break;
            case 18018:
                ObjectMessage msg18 = msg as ObjectMessage;
                OrderBase order18 = msg18.value as OrderBase;
                if (this.datas.ContainsKey(order18.CreatorID))
                {
                    SubAppBean item = this.datas[order18.CreatorID];
                    item.type = 2;
                    DBHelper.CreateApp(this.datas[order18.CreatorID]);
                }
                break;
            case MessageID.SUBAPP_OPTION_EVENT:
                string appid18 = ((StringMessage)msg).value;
                if(this.datas.ContainsKey(appid18))
                {
                    SubAppBean item = this.datas[appid18];
                    item.type = 3;
                    DBHelper.CreateApp(item);
                }
                break;
            case 18093:
                string appid18093 = ((StringMessage)msg).value;
                if (this.datas.ContainsKey(appid18093))
                {
                    SubAppBean item = this.datas[appid18093];
                    item.type = 2;
                    DBHelper.CreateApp(item);
                }
                break;
            case 18086:
                ObjectMessage msg86 = msg as ObjectMessage;
                ResloadInfo info = msg86.value as ResloadInfo;
                // 数据
                if (info != null && this.datas.ContainsKey(info.dataid))
                {
                    SubAppBean item = this.datas[info.dataid];
                    
                    // The tag checks run in this order and only the first match applies, so a tag
                    // containing both texture and config is handled as a texture. The texture
                    // branch also sends 15040. Every branch, and a tag matching none, ends with
                    // SUBAPP_TAG_UPDATED below.
                    if(info.Tag.Contains("texture"))
                    {
                        item.iconTexture = info.data as Texture2D;
                        ObjectMessage _sendm = new ObjectMessage(15040, item);
                        SendMsg(_sendm);
                    }
                    else if (info.Tag.Contains("release"))
                    {
                        // Release and config infos are cast to their subclasses, and handleText
                        // parses their text before the fields are copied onto the app.
                        SubAppReleaseInfo data = info as SubAppReleaseInfo;
                        //解析脚本信息
                        data.handleText();

                        item.releaseid = data.releaseid;
                        item.releasedate = data.releasedate;
                        item.authorname = data.authorname;
                    }
                    else if (info.Tag.Contains("config"))
                    {
                        SubAppConfigInfo data = info as SubAppConfigInfo;
                        data.handleText();
                        item.name = data.appname;
                        item.sizeinfo = data.sizeinfo;
                        item.previewImageUrls = data.previewImageUrls;
                        item.version = data.Version;
                    }
                    else if (info.Tag.Contains("readme"))
                    {
                        string data = info.data as string;
                        item.intruduction = data;
                    }

                    ObjectMessage _sendm86 = new ObjectMessage(MessageID.SUBAPP_TAG_UPDATED, item);
                    SendMsg(_sendm86);
                }
                break;
            case 18075:
                ObjectMessage msg75 = msg as ObjectMessage;
                PlayerPrefsBean prefsBean = msg75.value as PlayerPrefsBean;
                // Apps tagged 3 are moved to type 4 and each is sent on 18032 when the Wi-Fi-only
                // option is switched on while not on Wi-Fi.
                if (prefsBean.Key.Equals("OnlyWiFiDown") && prefsBean.IntValue == 1 && Config.getNetState() != NetWorkState.WIFI)
                {
                    // This loop is the same as the one in PauseInstallOrder.
                    foreach (SubAppBean item in this.datas.Values)
                    {
                        if (item.tags.hasType(3))
                        {
                            item.type = 4;
                            StringMessage strmsg = new StringMessage(18032, item.appid);
                            this.SendMsg(strmsg);
                        }
                    }
                }
                break;
            case 18078:
                DataBase data78 = new DataBase("userbean");

                UserInfoBean loginBean78 = data78.Value as UserInfoBean;
                // Pauses only when the stored user has isonlywifi set to 1. Unlike 18075, this
                // case does not check the current network state.
                if (loginBean78.isonlywifi == 1)
                    this.PauseInstallOrder();
                break;
            case MessageID.CS_StopDownSubAppReplace:
                this.PauseInstallOrder();
                break;
            case MessageID.CS_DownSubAppResFiles:
                // The detail panel's update state: an update that the check found (302) starts the
                // order it queued, as an install does.
                string updateid = ((msg as ObjectMessage).value as SubAppBean).appid;
                // 18091 is sent before COMMAND_RESUME_DOWN, both for the same app id. A config
                // without the update tag leaves the app alone.
                SendMsg(new EventMessage(18015, delegate(object[] configdata) {
                    if ((configdata[0] as PacketResConfig).Tags.hasType((ushort)UpdateType.updateData))
                    {
                        SendMsg(new StringMessage(18091, updateid));
                        SendMsg(new StringMessage(MessageID.COMMAND_RESUME_DOWN, updateid));
                    }
                }, updateid));
                break;
            case 18094:
                // Pending installs are paused before the icon textures are dropped, and the
                // entries themselves stay in datas.
                this.PauseInstallOrder();

                //清除子app的Texture
                foreach(SubAppBean item in this.datas.Values)
                {
                    item.iconTexture = null;
                }
                break;
            default:
                break;
        }
        return true;
    }

    /// <summary>
    /// Infos without a Cid are skipped. A new id becomes an entry of type 1, while a known id keeps
    /// its type and gets the new name, URL and purchase flag. In both cases the source type is
    /// added to the entry's tags, and Has maps to isBuy 1 or 0.
    /// </summary>
    private void handleAppinfos(List<AppInfoBean> appinfos, SubAppOriginType type)
    {
        Debug.Log("handleAppinfos = " + appinfos.Count);
        for (ushort i = 0; i < appinfos.Count; i++)
        {
            AppInfoBean curbean = appinfos[i];
            if (string.IsNullOrEmpty(curbean.Cid))
            {
                continue;
            }

            //来自网络的App URL更换为最新的URL
            if (type == SubAppOriginType.cloud)
            {
                // Cloud URLs are rewritten to the newest form. The free-app rewrite is used when
                // the Cid contains _free, and the base rewrite otherwise.
                if(curbean.Cid.Contains("_free"))
                    curbean.Url = Config.FreeURLToNewestURL(curbean.Url);
                else
                    curbean.Url = Config.baseURLToNewestURL(curbean.Url);
            }
            
            if (!this.datas.ContainsKey(curbean.Cid))
            {
                SubAppBean newItem = new SubAppBean();
                newItem.type = 1;
                newItem.tags.AddType(new TypeBase((ushort)type));
                newItem.appid = curbean.Cid;
                newItem.name = curbean.Cname;
                newItem.dlurl = curbean.Url;
                newItem.isBuy = curbean.Has ? 1 : 0;
                this.datas[newItem.appid] = newItem;
            }
            else
            {
                SubAppBean olditem = this.datas[curbean.Cid];
                olditem.name = curbean.Cname;
                olditem.tags.AddType(new TypeBase((ushort)type));
                olditem.dlurl = curbean.Url;
                olditem.isBuy = curbean.Has ? 1 : 0;
            }
            Debug.Log(appinfos[i].Cname);

        }
        // An empty map after merging sends SUBAPP_UIUNFEPARED and stops. Otherwise every entry in
        // datas, not only those merged now, is re-announced and gets a config data order.
        if(this.datas.Count == 0)
        {
            SendMsg(new MessageBase(MessageID.SUBAPP_UIUNFEPARED));
            return;
        }

        foreach (SubAppBean subinfo in this.datas.Values)
        {
            this.SendMsg(new ObjectMessage(MessageID.UPDATE_ADD_SUBAPP, subinfo));
            this.loadSubAppConfig(subinfo);
        }

    }

    public void loadSubAppConfig(SubAppBean data)
    {
        this.SendMsg(new ObjectMessage(CoreMsgID.DownlaodSubAppDataOrder, data));
    }
    void PauseInstallOrder()
    {

        // Every entry tagged 3 is set to type 4 and announced on 18032 with its app id. Entries
        // without that tag are left as they are.
        foreach (SubAppBean item in this.datas.Values)
        {
            if (item.tags.hasType(3))
            {
                item.type = 4;
                StringMessage strmsg = new StringMessage(18032, item.appid);
                this.SendMsg(strmsg);
            }
        }
    }
    public override void HandleError(MessageException e)
    {

        base.HandleError(e);
    }
}
