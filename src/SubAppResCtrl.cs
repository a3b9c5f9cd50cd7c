/*
 * Builds resource orders for sub-apps and hands each one on by sending it in a UIMsgID.AddOrder
 * message. Config, scene and hotfix requests arrive as OrderMessages with a creator ID and a list
 * of finish IDs, which are appended to the built order. Download and data requests carry a
 * SubAppBean whose appid and dlurl shape every path or URL. The scene request chains a hotfix
 * order behind the scene order through next when the hotfix file exists on disk. Data requests
 * choose by the bean's tag types between streaming remote files and loading local ones.
 */
using UnityEngine.Networking;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using UnityEngine;
using ObdaZa;

public class SubAppResCtrl : ResourceController
{
    void Awake()
    {
        msgids = new ushort[]{
            CoreMsgID.LoadSubAppConfigOrder,
            CoreMsgID.LoadSubAppSceneOrder,
            CoreMsgID.LoadSubAppHotfixOrder,
            CoreMsgID.DownlaodSubAppOrder,
            CoreMsgID.DownlaodSubAppDataOrder
           };
        RegisterSelf(this, msgids);
        ConvertInstance();
    }
    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case CoreMsgID.LoadSubAppConfigOrder:
                var orderconfigmsgside = msg as OrderMessage;
                var subappconfigorder = CreateSubAppConfigLoadOrder(orderconfigmsgside.creatorID);
				// The sender's finish IDs are appended after the LoadSubAppConfigOrderSucceed ID
				// that the built order already holds.
				subappconfigorder.OrderFinishTargetMsgID.AddRange(orderconfigmsgside.orderfinishMsgID);
				ObjectMessage configobjmsg = new ObjectMessage(UIMsgID.AddOrder, subappconfigorder);
                SendMsg(configobjmsg);
                break;

            case CoreMsgID.LoadSubAppSceneOrder:
                var ordersceneconfigmsgside = msg as OrderMessage;
                var subsceneconfigorder = CreateSubAppSceneLoadOrder(ordersceneconfigmsgside.creatorID);

                ResLoadOrder subhotfixorder = null;
                // The hotfix order is built only when this appid's hotfix file exists. It is
                // linked as next of the scene order rather than sent on its own, so only the scene
                // order gets the sender's finish IDs.
                var pathto = Config.appidToHotfixFile(ordersceneconfigmsgside.creatorID);
                if (System.IO.File.Exists(pathto))
                {
                    subhotfixorder = CreateSubAppXluaBundleLoadOrder(ordersceneconfigmsgside.creatorID);
                    subsceneconfigorder.next = subhotfixorder;
                }

                subsceneconfigorder.OrderFinishTargetMsgID.AddRange(ordersceneconfigmsgside.orderfinishMsgID);
                SendMsg(new ObjectMessage(UIMsgID.AddOrder,subsceneconfigorder));
            break;
            case CoreMsgID.LoadSubAppHotfixOrder:
                var orderhotfixconfigmsgside = msg as OrderMessage;
                var subappxluabundleorder = CreateSubAppXluaBundleLoadOrder(orderhotfixconfigmsgside.creatorID);
                subappxluabundleorder.OrderFinishTargetMsgID.AddRange(orderhotfixconfigmsgside.orderfinishMsgID);
                SendMsg(new ObjectMessage(UIMsgID.AddOrder, subappxluabundleorder));
                break;
            case CoreMsgID.DownlaodSubAppOrder:
                var objmsg1 = msg as ObjectMessage;
                var subappbean = objmsg1.value as SubAppBean;
                // The download order is sent inside the create method, unlike the config, scene
                // and hotfix cases above.
                CreateInstallSubAppResDownOrder(subappbean);
                break;
            case CoreMsgID.DownlaodSubAppDataOrder:
                var objmsg2 = msg as ObjectMessage;
                var subappbean1 = objmsg2.value as SubAppBean;
                // Tag types are checked in order and only the first match builds an order.
                // subAppConfig and subAppicon both stream the remote files, and localsubAppConfig
                // loads them from paths under dlurl. A bean with none of these types gets no
                // order.
                if (subappbean1.tags.hasType((int)DataSeriveCfgType.subAppConfig))
                {
                    CreateSubAppConfigdataOrder(subappbean1);
                }
                else if (subappbean1.tags.hasType((int)DataSeriveCfgType.subAppicon))
                {
                    CreateSubAppConfigdataOrder(subappbean1);
                }
                else if (subappbean1.tags.hasType((int)DataSeriveCfgType.localsubAppConfig))
                {
                    CreateSubAppConfigLoadOrder(subappbean1);
                }


                break;
            default:
                break;
        }

        return true;
    }


    /// <summary>
    /// Builds a one-resource order that loads the appid's config as text from the path Config gives
    /// for it. The appid serves as both the resource name and the CreatorID, and
    /// LoadSubAppConfigOrderSucceed is added as a finish target before the caller adds its own.
    /// </summary>
    private ResLoadOrder CreateSubAppConfigLoadOrder(string appid)
    {
        ResLoadOrder order = new ResLoadOrder();

        ResloadInfo configinfo = new ResloadInfo();
        configinfo.path = Config.packetidToConfigPath( appid);

        configinfo.resname = appid;
        configinfo.type = InfoType.TextInfo;

        // Tags are appended with += rather than assigned, so any default Tag the info starts with
        // stays in front of the suffix.
        configinfo.Tag += "@sceneconfig";
        order.needhandleRes.Add(configinfo);
        order.CreatorID = appid;
        order.autoStartTask = true;
        order.autoAssignTask = true;
		order.tag += "@sceneconfig";
        order.needsave = false;
		order.OrderFinishTargetMsgID.Add(CoreMsgID.LoadSubAppConfigOrderSucceed);
        return order;
    }
    /// <summary>
    /// Builds the hotfix order for an appid. The bundle resource is added only if the hotfix file
    /// exists; otherwise the order is returned with no resources, but still with its CreatorID,
    /// flags and the LoadSubAppHotfixOrderSucceed finish target. The LoadSubAppHotfixOrder case
    /// calls this without checking the file first.
    /// </summary>
    private ResLoadOrder CreateSubAppXluaBundleLoadOrder(string appid)
    {
        ResLoadOrder order = new ResLoadOrder();
        var path2 = Config.appidToHotfixFile(appid);
        if ( System.IO.File.Exists(path2))
        {
            XluaLoadInfo plugininfo1 = new XluaLoadInfo();
            plugininfo1.path =  path2;
            plugininfo1.resname = "xlua.bundle";
            // For an appid of demo this gives demo&xlua, the same form as the &scene dataid used
            // for scene loading.
            plugininfo1.dataid = appid+ "&xlua";
            plugininfo1.type = InfoType.ABInfo;
            plugininfo1.Tag += "@scenehotfix";
            order.needhandleRes.Add(plugininfo1);
        }

        order.CreatorID = appid;
        order.tag += "@xlua";
        order.autoStartTask = true;
        order.autoAssignTask = true;
        order.needsave = false;
		order.OrderFinishTargetMsgID.Add(CoreMsgID.LoadSubAppHotfixOrderSucceed);
        return order;
    }
    /// <summary>
    /// Builds a one-resource order that loads the appid's scene file as an asset bundle through a
    /// WWWLoadTask, with dataid appid + "&amp;scene". Unlike the config and hotfix builders, it
    /// adds no finish target of its own.
    /// </summary>
    public ResLoadOrder CreateSubAppSceneLoadOrder(string appid)
    {
        ResLoadOrder order = new ResLoadOrder();

        ResloadInfo scenedll = new ResloadInfo();
        scenedll.path =Config.appidToSceneFile(appid);

        scenedll.taskType = TaskType.WWWLoadTask;
        scenedll.type = InfoType.ABInfo;
        scenedll.dataid = appid + "&scene";
        scenedll.resname = appid;

        scenedll.Tag += "@subapp@scene";
        order.CreatorID = appid;
        order.needhandleRes.Add(scenedll);
        order.autoStartTask = true;
        order.autoAssignTask = true;
        order.needsave = false;
        return order;
    }

    private DownloadOrderBase CreateInstallSubAppResDownOrder(SubAppBean bean)
    {
        Debug.Log("CreateInstallSubAppResDownOrder = "+bean.appid);
        var info = new PacketVerInfo(bean.appid);
        info.Rooturl = bean.dlurl;
        
        info.Tag += "@subapp";

        if (!bean.dlurl.Contains("http://") && !bean.dlurl.Contains("https://"))
        {
            info.Rooturl = bean.dlurl;
            info.taskType = TaskType.WWWDownTask;
        }

        DownloadOrderBase order = new DownloadOrderBase();
        order.autoStartTask = true;
        order.needhandleRes.Add(info);

        order.CreatorID = bean.appid;
        order.autoAssignTask = true;
        order.updateOrderTargetMsgID.Add(CoreMsgID.FilePreprocessSucceeded);
        Debug.Log("addPreprocessOrder = " + info.url);

        ObjectMessage objmsg = new ObjectMessage(UIMsgID.AddOrder, order);
        SendMsg(objmsg);
        return order;
    }
		/// <summary>
		/// Streams four files from the sub-app's remote folder, each URL being dlurl + "/" + the
		/// config folder name for the appid + "/" + the file name. Every request enables cookies
		/// and uses a StreamDataTask. Resources are queued as readme, config, icon, release, and
		/// CheckSubAppDataSucceed is notified on each update.
		/// </summary>
		private StreamDataOrder CreateSubAppConfigdataOrder(SubAppBean bean)
        {
             Debug.Log("CreateSubAppConfigdataOrder" );
            var order = new StreamDataOrder();
			// CreatorID is the bare appid here, while the local variant below appends "@info".
			order.CreatorID = bean.appid;

            ///appinfo.txt
            SubAppConfigInfo configinfo = new SubAppConfigInfo();
			configinfo.url = bean.dlurl+"/"+ Config.packetidToConfig(bean.appid)+"/appinfo.txt";
            configinfo.resname = "appinfo.txt";
            configinfo.dataid = bean.appid;
            configinfo.Tag += "@config@" + bean.appid ;
            configinfo.type = InfoType.TextInfo;
            configinfo.taskType = TaskType.StreamDataTask;
            configinfo.isCookiesEnable = true;

            ResloadInfo iconinfo = new ResloadInfo();
			iconinfo.url = bean.dlurl+"/"+Config.packetidToConfig(bean.appid) + "/appicon.png";
			iconinfo.resname = "appicon.png";
            iconinfo.dataid = bean.appid;
            iconinfo.Tag += "@texture@" + bean.appid;
            iconinfo.type = InfoType.TextureInfo;
            iconinfo.taskType = TaskType.StreamDataTask;
            iconinfo.isCookiesEnable = true;

            SubAppReleaseInfo releaseinfo = new SubAppReleaseInfo();
			releaseinfo.url = bean.dlurl+"/"+Config.packetidToConfig( bean.appid)+"/releaseinfo.txt";
            releaseinfo.dataid = bean.appid;
			releaseinfo.resname = "releaseinfo.txt";

            releaseinfo.Tag += "@release@" + bean.appid;
            releaseinfo.type = InfoType.TextInfo;
            releaseinfo.taskType = TaskType.StreamDataTask;
            releaseinfo.isCookiesEnable = true;

            //readmeinfo
            ResloadInfo readmeinfo = new ResloadInfo();
			readmeinfo.url = bean.dlurl+"/"+Config.packetidToConfig(bean.appid) + "/readme.txt";
			readmeinfo.resname = "readme.txt";
            readmeinfo.dataid = bean.appid;
            readmeinfo.Tag += "@readme@" + bean.appid;
            readmeinfo.type = InfoType.TextInfo;
            readmeinfo.taskType = TaskType.StreamDataTask;
            readmeinfo.isCookiesEnable = true;

            order.needhandleRes.Add(readmeinfo);
            order.needhandleRes.Add(configinfo);
            order.needhandleRes.Add(iconinfo);
            order.needhandleRes.Add(releaseinfo);

            order.autoStartTask = true;
            order.autoAssignTask = true;
            order.updateOrderTargetMsgID.Add(CoreMsgID.CheckSubAppDataSucceed);

            ObjectMessage objmsg = new ObjectMessage(UIMsgID.AddOrder, order);
            SendMsg(objmsg);
            return order;
        }
        private ResLoadOrder CreateSubAppConfigLoadOrder(SubAppBean bean)
        { 
            Debug.Log("CreateSubAppConfigdataOrder" );
            var order = new ResLoadOrder();
			order.CreatorID = bean.appid+"@info";
            order.autoStartTask = true;
            order.needsave = false;
            ///appinfo.txt
            SubAppConfigInfo configinfo = new SubAppConfigInfo();
			// Path.Combine puts a separator between dlurl and the rest, while the "/" inside the
			// second part stays as written, so on a platform that uses backslashes one path can
			// mix both separators.
			configinfo.path =  Path.Combine( bean.dlurl,Config.packetidToConfig(bean.appid)+"/appinfo.txt");
            Debug.Log( configinfo.path  );
            configinfo.dataid = bean.appid;
            configinfo.Tag += "@config@" + bean.appid ;
            configinfo.type = InfoType.TextInfo;
            configinfo.taskType = TaskType.WWWLoadTask;

            SubAppConfigInfo iconinfo = new SubAppConfigInfo();
            iconinfo.path = Path.Combine( bean.dlurl,Config.packetidToConfig(bean.appid) + "/appicon.png" );
            iconinfo.dataid = bean.appid;
            iconinfo.Tag += "@texture@" + bean.appid;
            iconinfo.type = InfoType.TextureInfo;
            iconinfo.taskType = TaskType.WWWLoadTask;

            SubAppReleaseInfo releaseinfo = new SubAppReleaseInfo();
			releaseinfo.path =Path.Combine(bean.dlurl,Config.packetidToConfig( bean.appid)+"/releaseinfo.txt");
            releaseinfo.dataid = bean.appid;
            releaseinfo.Tag += "@release@" + bean.appid;
            releaseinfo.type = InfoType.TextInfo;
            releaseinfo.taskType = TaskType.WWWLoadTask;

            //readmeinfo
            ResloadInfo readmeinfo = new ResloadInfo();
			readmeinfo.path = Path.Combine(bean.dlurl ,Config.packetidToConfig(bean.appid) + "/readme.txt");
            readmeinfo.dataid = bean.appid;
            readmeinfo.Tag += "@readme@" + bean.appid;
            readmeinfo.type = InfoType.TextInfo;
            readmeinfo.taskType = TaskType.WWWLoadTask;

            order.needhandleRes.Add(readmeinfo);
            order.needhandleRes.Add(releaseinfo);
            order.needhandleRes.Add(configinfo);
            order.needhandleRes.Add(iconinfo);
            order.updateOrderTargetMsgID.Add(CoreMsgID.CheckSubAppDataSucceed);
            order.autoAssignTask = true;
            order.autoStartTask = true;
            ObjectMessage objmsg = new ObjectMessage(UIMsgID.AddOrder, order);
            SendMsg(objmsg);
            return order;
        }


}
