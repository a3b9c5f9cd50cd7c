/*
 * Turns application requests into resource orders and queues each one by sending
 * ORDER_ADD_PREPROCESS with the order as payload. HandleMessage reads the packet id from the
 * message, has a Create method build the order, appends the caller's finish ids and sends it. The
 * builders that take an AppDataBean send their orders themselves. A scene order can carry an xlua
 * bundle order behind it through its next field, but only when the hotfix file exists on disk.
 */
using ObdaZa;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using System.IO;

public class ApplicationResCtrl : ResourceController
{
    /// <summary>
    /// RegisterSelf receives this array, so these four request ids are the ones this controller
    /// registers for.
    /// </summary>
    void Awake()
    {
        msgids = new ushort[]{ MessageCenter.RESOURCE_APPLICATION_INIT_PACKET_APP,
            MessageCenter.RESOURCE_APPLICATION_NEED_INIT_PACKET_APP,
            MessageCenter.RESOURCE_APPLICATION_INIT_PACKET_SCENE,
            MessageCenter.RESOURCE_APPLICATION_DOWNLOADRES, };
        RegisterSelf(this, msgids);
        ConvertInstance();
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            // The caller's finish ids go after the order's own
            // RESOURCE_APPLICATION_INIT_PACKET_CONFIG_FINISH, so both are in the order's finish
            // list.
            case MessageCenter.RESOURCE_APPLICATION_NEED_INIT_PACKET_APP:
                {
                    OrderMessage inMsg = msg as OrderMessage;
                    ResLoadOrder configOrder = CreateAppConfigLoadOrder(inMsg.creatorID);
                    configOrder.OrderFinishTargetMsgID.AddRange(inMsg.orderfinishMsgID);
                    SendMsg(new ObjectMessage(MessageCenter.ORDER_ADD_PREPROCESS, configOrder));
                }
                break;
            // The caller's finish ids go on the scene order only; the chained xlua order keeps
            // just its own XLUA_LOAD_XLUA_COMPLETE. Without a hotfix file the scene order is sent
            // alone.
            case MessageCenter.RESOURCE_APPLICATION_INIT_PACKET_SCENE:
                {
                    OrderMessage inMsg = msg as OrderMessage;
                    ResLoadOrder sceneOrder = CreateAppSceneLoadOrder(inMsg.creatorID);
                    ResLoadOrder xluaorder = null;
                    // CreateAppXluaBundleLoadOrder checks the same file, but checking here means
                    // no xlua order with no resources is chained.
                    if (File.Exists(Config.appidToHotfixFile(inMsg.creatorID)))
                    {
                        xluaorder = CreateAppXluaBundleLoadOrder(inMsg.creatorID);
                        sceneOrder.next = xluaorder;
                    }
                    sceneOrder.OrderFinishTargetMsgID.AddRange(inMsg.orderfinishMsgID);
                    SendMsg(new ObjectMessage(MessageCenter.ORDER_ADD_PREPROCESS, sceneOrder));
                }
                break;
            // The xlua order is sent even without a hotfix file; it then holds no resources but
            // still carries XLUA_LOAD_XLUA_COMPLETE and the caller's finish ids.
            case MessageCenter.RESOURCE_APPLICATION_INIT_PACKET_APP:
                {
                    OrderMessage inMsg = msg as OrderMessage;
                    ResLoadOrder xluaorder =  CreateAppXluaBundleLoadOrder(inMsg.creatorID);
                    xluaorder.OrderFinishTargetMsgID.AddRange(inMsg.orderfinishMsgID);
                    SendMsg(new ObjectMessage(MessageCenter.ORDER_ADD_PREPROCESS, xluaorder));
                }
                break;
            // The payload must be an AppDataBean; CreateInstallAppResDownOrder sends its order
            // itself, so the return value is not needed.
            case MessageCenter.RESOURCE_APPLICATION_DOWNLOADRES:
                {
                    ObjectMessage inMsg = msg as ObjectMessage;
                    AppDataBean bigbean = inMsg.value as AppDataBean;
                    CreateInstallAppResDownOrder(bigbean);
                }
                break;
            default:
                break;
        }
        return true;
    }

    private ResLoadOrder CreateAppConfigLoadOrder(string packetid)
    {
        ResLoadOrder configOrder = new ResLoadOrder();
        ResloadInfo config = new ResloadInfo();
        config.path = Config.packetidToConfigPath(packetid);
        config.resname = packetid;
        config.type = InfoType.TextInfo;
        config.Tag += "@appresconfig";
        configOrder.needhandleRes.Add(config);
        configOrder.CreatorID = packetid;
        configOrder.autoStartTask = true;
        configOrder.autoAssignTask = true;
        configOrder.tag += "@appresconfig";
        configOrder.needsave = false;
        configOrder.OrderFinishTargetMsgID.Add(MessageCenter.RESOURCE_APPLICATION_INIT_PACKET_CONFIG_FINISH);
        return configOrder;
    }

    /// <summary>
    /// If the hotfix file is missing, needhandleRes stays empty; the creator id, tag and finish id
    /// are set either way. For packet id "demo" the bundle info gets dataid "demo&amp;xlua".
    /// </summary>
    private ResLoadOrder CreateAppXluaBundleLoadOrder(string packetid)
    {
        ResLoadOrder configOrder = new ResLoadOrder();
        string xluapath = Config.appidToHotfixFile(packetid);
        if (File.Exists(xluapath))
        {
            var loadInfo = new XluaLoadInfo();
            loadInfo.path = xluapath;
            loadInfo.resname = "xlua.bundle";
            loadInfo.dataid = packetid + "&xlua";
            loadInfo.type = InfoType.ABInfo;
            loadInfo.Tag += "@apphotfix";
            configOrder.needhandleRes.Add(loadInfo);
        }
        configOrder.CreatorID = packetid;
        configOrder.tag += "@xlua";
        configOrder.autoStartTask = true;
        configOrder.autoAssignTask = true;
        configOrder.needsave = false;
        configOrder.OrderFinishTargetMsgID.Add(MessageCenter.XLUA_LOAD_XLUA_COMPLETE);
        return configOrder;
    }

    /// <summary>
    /// Sets no finish ids, so callers add their own, as HandleMessage does. The info is set to
    /// WWWLoadTask, the type ResLoadOrderCtrl.RegisterLoadTask builds tasks for. For packet id
    /// "demo" the dataid is "demo&amp;scene".
    /// </summary>
    public ResLoadOrder CreateAppSceneLoadOrder(string packetid)
    {
        ResLoadOrder sceneOrder = new ResLoadOrder();
        ResloadInfo scene = new ResloadInfo();
        scene.path = Config.appidToSceneFile(packetid);
        scene.taskType = TaskType.WWWLoadTask;
        scene.type = InfoType.ABInfo;
        scene.dataid = packetid + "&scene";
        scene.resname = packetid;
        scene.Tag += "@app@scene";
        sceneOrder.CreatorID = packetid;
        sceneOrder.needhandleRes.Add(scene);
        sceneOrder.autoStartTask = true;
        sceneOrder.autoAssignTask = true;
        sceneOrder.needsave = false;
        return sceneOrder;
    }

    /// <summary>
    /// Builds and sends a one-resource download order for the bean's packet. PacketResCtrl
    /// subscribes to its update id ORDER_FINISHED_GET_ONLINEAPP_INFO, reads the value as a
    /// PacketVerInfo and starts the install check from it.
    /// </summary>
    private DownloadOrderBase CreateInstallAppResDownOrder(AppDataBean bean)
    {
        Debug.Log("CreateInstallAppResDownOrder = " + bean.Packetid);
        PacketVerInfo resinfo = new PacketVerInfo(bean.Packetid);
        
        resinfo.Rooturl = bean.Url;
        resinfo.Tag += "@app";
        resinfo.packetid = bean.Packetid;
        if (!bean.Url.Contains(@"http://")&&!bean.Url.Contains(@"https://"))
        {
            resinfo.Rooturl = bean.Url;
            resinfo.taskType = TaskType.WWWDownTask;
        }
        DownloadOrderBase order = new DownloadOrderBase();
        order.autoStartTask = true;
        order.needhandleRes.Add(resinfo);
        order.CreatorID = bean.Packetid;
        order.autoAssignTask = true;
        order.updateOrderTargetMsgID.Add(MessageCenter.ORDER_FINISHED_GET_ONLINEAPP_INFO);
        Debug.Log("addPreprocessOrder = " + resinfo.url);
        ObjectMessage msg = new ObjectMessage(MessageCenter.ORDER_ADD_PREPROCESS, order);
        SendMsg(msg);
        return order;
    }

    ///已初始化前提下，更新子包的安装包信息
    private StreamDataOrder CreateAppConfigdataOrder(AppDataBean bean)
    {
        // The four files come from one folder, bean.Url + "/" + Config.packetidToConfig(packetid),
        // as streamed data with cookies enabled. All four share the packet id as dataid and differ
        // by resname and by tag suffix, such as "@config@demo" against "@texture@demo".
        Debug.Log("CreateSubAppConfigdataOrder");
        StreamDataOrder configOrder = new StreamDataOrder();
        configOrder.CreatorID = bean.Packetid;
        SubAppConfigInfo configinfo = new SubAppConfigInfo();
        configinfo.url = bean.Url + "/" + Config.packetidToConfig(bean.Packetid) + "/appinfo.txt";
        configinfo.resname = "appinfo.txt";
        configinfo.dataid = bean.Packetid;
        configinfo.Tag = configinfo.Tag + "@config@" + bean.Packetid;
        configinfo.type = InfoType.TextInfo;
        configinfo.taskType = TaskType.StreamDataTask;
        configinfo.isCookiesEnable = true;
        ResloadInfo configTexture = new ResloadInfo();
        configTexture.url = bean.Url + "/" + Config.packetidToConfig(bean.Packetid) + "/appicon.png";
        configTexture.resname = "appicon.png";
        configTexture.dataid = bean.Packetid;
        configTexture.Tag = configTexture.Tag + "@texture@" + bean.Packetid;
        configTexture.type = InfoType.TextureInfo;
        configTexture.taskType = TaskType.StreamDataTask;
        configTexture.isCookiesEnable = true;

        SubAppReleaseInfo release = new SubAppReleaseInfo();
        release.url = bean.Url + "/" + Config.packetidToConfig(bean.Packetid) + "/releaseinfo.txt";
        release.dataid = bean.Packetid;
        release.resname = "releaseinfo.txt";
        release.Tag = release.Tag + "@release@" + bean.Packetid;
        release.type = InfoType.TextInfo;
        release.taskType = TaskType.StreamDataTask;
        release.isCookiesEnable = true;

        ResloadInfo readme = new ResloadInfo();
        readme.url = bean.Url + @"/" + Config.packetidToConfig(bean.Packetid) + "/readme.txt";
        readme.resname = "readme.txt";
        readme.dataid = bean.Packetid;
        readme.Tag = readme.Tag + "@readme@" + bean.Packetid;
        readme.type = InfoType.TextInfo;
        readme.taskType = TaskType.StreamDataTask;
        readme.isCookiesEnable = true;

        configOrder.needhandleRes.Add(readme);
        configOrder.needhandleRes.Add(configinfo);
        configOrder.needhandleRes.Add(configTexture);
        configOrder.needhandleRes.Add(release);

        configOrder.autoStartTask = true;
        configOrder.autoAssignTask = true;
        configOrder.updateOrderTargetMsgID.Add(MessageCenter.ORDER_FINISHED_GET_ONLINEAPP_CONFIG);
        
        ObjectMessage msg = new ObjectMessage(MessageCenter.ORDER_ADD_PREPROCESS, configOrder);
        SendMsg(msg);
        return configOrder;
    }

    private ResLoadOrder CreateAppConfigLoadOrder(AppDataBean bean)
    {
        Debug.Log("CreateSubAppConfigdataOrder");
        ResLoadOrder configOrder = new ResLoadOrder();
        configOrder.CreatorID = bean.Packetid + "@info";
        configOrder.autoStartTask = true;
        configOrder.needsave = false;
        SubAppConfigInfo configinfo = new SubAppConfigInfo();
        configinfo.path = Path.Combine(bean.Url, Config.packetidToConfig(bean.Packetid) + "/appinfo.txt");
        Debug.Log(configinfo.path);
        configinfo.dataid = bean.Packetid;
        configinfo.Tag = configinfo.Tag + "@config@" + bean.Packetid;
        configinfo.type = InfoType.TextInfo;
        configinfo.taskType = TaskType.WWWLoadTask;
        SubAppConfigInfo configTexture = new SubAppConfigInfo();
        configTexture.path = Path.Combine(bean.Url, Config.packetidToConfig(bean.Packetid) + "/appicon.png");
        configTexture.dataid = bean.Packetid;
        configTexture.Tag = configTexture.Tag + "@texture@" + bean.Packetid;
        configTexture.type = InfoType.TextureInfo;
        configTexture.taskType = TaskType.WWWLoadTask;


        SubAppReleaseInfo release = new SubAppReleaseInfo();
        release.path = Path.Combine(bean.Url, Config.packetidToConfig(bean.Packetid) + "/releaseinfo.txt");
        release.dataid = bean.Packetid;
        release.Tag = release.Tag + "@release@" + bean.Packetid;
        release.type = InfoType.TextInfo;
        release.taskType = TaskType.WWWLoadTask;

        ResloadInfo readme = new ResloadInfo();
        readme.path = Path.Combine(bean.Url, Config.packetidToConfig(bean.Packetid) + "/readme.txt");
        readme.dataid = bean.Packetid;
        readme.Tag = readme.Tag + "@readme@" + bean.Packetid;
        readme.type = InfoType.TextInfo;
        readme.taskType = TaskType.WWWLoadTask;

        configOrder.needhandleRes.Add(readme);
        configOrder.needhandleRes.Add(release);
        configOrder.needhandleRes.Add(configinfo);
        configOrder.needhandleRes.Add(configTexture);
        configOrder.updateOrderTargetMsgID.Add(MessageCenter.ORDER_FINISHED_GET_ONLINEAPP_CONFIG);

        configOrder.autoAssignTask = true;
        configOrder.autoStartTask = true;
        ObjectMessage msg = new ObjectMessage(MessageCenter.ORDER_ADD_PREPROCESS, configOrder);
        SendMsg(msg);
        return configOrder;
    }
}
