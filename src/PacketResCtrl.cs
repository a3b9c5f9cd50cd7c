/*
 * Keeps a LocalVersion cache of installed packet resources and turns version differences into
 * chains of orders: download, then decompress, then a config reload. Install and update checks
 * each create a RemoteVersion that compares against verLocal and calls back with the resource
 * infos to fetch. Starting the local cache calls back with a whole PacketVerInfo instead. Every
 * chain sent ends in a config load order that carries both
 * RESOURCE_APPLICATION_INIT_PACKET_CONFIG_FINISH and PACKET_CONFIG_CONTINUE_FINISH.
 */
using ObdaZa;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
public class PacketResCtrl : ResourceController
{
    /// <summary>
    /// Added to every packet config order built here, next to
    /// RESOURCE_APPLICATION_INIT_PACKET_CONFIG_FINISH; it is not in this controller's own msgids.
    /// </summary>
    private const ushort PACKET_CONFIG_CONTINUE_FINISH = 18018;

    /// <summary>
    /// Created once in Awake and passed to every RemoteVersion, so install, update and finish
    /// handling all share one version cache.
    /// </summary>
    public LocalVersion verLocal { get; private set; }
    void Awake()
    {
        msgids = new ushort[]{ MessageCenter.RESOURCE_PACKET_INIT_INITINSTALLPACKETINFO,
            MessageCenter.RESOURCE_PACKET_CHECK_UPDATE_INFO,
            MessageCenter.ORDER_FINISHED_LOADORDERCTRL,
            MessageCenter.ORDER_FINISHED_DOWNLOADORDER_PACKETRES,
            MessageCenter.ORDER_FINISHED_GET_ONLINEAPP_INFO};
        RegisterSelf(this, msgids);
        ConvertInstance();
        verLocal = new LocalVersion();
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case MessageCenter.RESOURCE_PACKET_INIT_INITINSTALLPACKETINFO:
                {
                    ObjectMessage inMsg = msg as ObjectMessage;
                    PacketResConfig config = inMsg.value as PacketResConfig;
                    verLocal.BeginInitVerCache(PacketResInitFinish, config.packetid, config.url);
                }
                break;
            case MessageCenter.RESOURCE_PACKET_CHECK_UPDATE_INFO:
                {
                    ObjectMessage inMsg = msg as ObjectMessage;
                    PacketVerInfo verinfo = inMsg.value as PacketVerInfo;
                    PacketResCheckUpdate(verinfo);
                }
                break;
            // Sent as the update id of ApplicationResCtrl.CreateInstallAppResDownOrder; the
            // PacketVerInfo it carries starts the install comparison.
            case MessageCenter.ORDER_FINISHED_GET_ONLINEAPP_INFO://init
                {
                    ObjectMessage inMsg = msg as ObjectMessage;
                    InitInstallPacketRes(inMsg.value as PacketVerInfo);
                }
                break;
            // The download and decompress orders built below both use this id as their update id,
            // so one message arrives per finished resource. An uncompressed download can be used
            // at once, while a compressed one waits for decompression. A finished Zipinfo marks
            // its source PacketResInfo usable through decompressinfo. Either way SaveGroup stores
            // the group by dataid.
            case MessageCenter.ORDER_FINISHED_LOADORDERCTRL:
                {
                    ObjectMessage inMsg = msg as ObjectMessage;
                    InfoBase infoBase = inMsg.value as InfoBase;
                    switch (infoBase.type)
                    {
                        case InfoType.PacketInfo:
                            PacketResInfo ins = inMsg.value as PacketResInfo;
                            ZipType tmptype = ins.compressType;
                            if (tmptype == ZipType.None)
                                ins.state = ResState.ResState_UseDownloaded;
                            else
                                ins.state = ResState.ResState_NeedDecompress;
                            verLocal.SaveGroup(ins.dataid);
                            break;
                        case InfoType.ZipInfo:
                            {
                                Zipinfo zip = inMsg.value as Zipinfo;
                                PacketResInfo decompressinfo = zip.decompressinfo as PacketResInfo;
                                decompressinfo.state = ResState.ResState_UseDownloaded;
                                verLocal.SaveGroup(decompressinfo.dataid);
                                break;
                            }
                        default:
                            break;
                    }
                }
                break;
            case MessageCenter.ORDER_FINISHED_DOWNLOADORDER_PACKETRES:
                {
                    StringMessage donemsg = msg as StringMessage;
                    // The cache and temp folders use the platform packet id, but the version group
                    // is removed by the raw id from the message. Delete is recursive, so folders
                    // that still hold files are removed too.
                    string packetid = Config.PlatformPacketid(donemsg.value);
                    if (Directory.Exists(Config.CACHE_PATH + packetid))
                    {
                        Directory.Delete(Config.CACHE_PATH + packetid, true);
                    }
                    if (Directory.Exists(Config.TEMP_PATH + packetid))
                    {
                        Directory.Delete(Config.TEMP_PATH + packetid, true);
                    }
                    verLocal.removeGroupVerCache(donemsg.value);
                }
                break;
            case MessageCenter.RESOURCE_PACKET_NEEDDELETREPACKETID:
                {
                    StringMessage donemsg = msg as StringMessage;
                    verLocal.packetVerInfos.Remove(donemsg.value);
                }
                break;
            default:
                break;
        }
        return true;
    }

    /// <summary>
    /// ORDER_INIT_INSTALLPACKET_START is sent before the comparison starts;
    /// InitInstallPacketResFinish receives the resulting list.
    /// </summary>
    private void InitInstallPacketRes(PacketVerInfo info)
    {
        RemoteVersion remote = new RemoteVersion();
        SendMsg(new ObjectMessage(MessageCenter.ORDER_INIT_INSTALLPACKET_START, info));
        remote.InitInstallInfo(info, verLocal, InitInstallPacketResFinish);
    }

    private void PacketResCheckUpdate(PacketVerInfo info)
    {
        RemoteVersion remote = new RemoteVersion();
        remote.BeginCheckUpdate(info, verLocal, PacketCheckUpdateFinish);
    }

    #region resunitMGroup_work

    private void PacketResInitFinish(PacketVerInfo verinfo)
    {
        HandleVerinfo(verinfo);
    }

    /// <summary>
    /// Infos that need downloading and infos that need updating are merged into one download order.
    /// Pending decompressions are used only when neither list has entries; for example, 2 new and 1
    /// updated infos give one order of 3. With nothing in any list no order is sent.
    /// </summary>
    private void HandleVerinfo(PacketVerInfo verinfo)
    {
        OrderBase order = null;
        List<PacketResInfo> needdown = verinfo.getNeedDownResinfos();
        List<PacketResInfo> pendingdecom = verinfo.getPendingDecompressResinfos();
        List<PacketResInfo> needupdate = verinfo.getNeedUpdateResinfos();
        needdown.AddRange(needupdate);
        string tmppacketid = verinfo.packetid;
        if (needdown.Count > 0)
        {
            PacketResDownloadOrder resorder = CreateResDownOrder(needdown);
            DecompressOrder tmpzip = CreateDecompressOrder(resorder.CreatorID, needdown);
            resorder.autoStartTask = false;
            resorder.autoAssignTask = true;
            // A non-null decompress order already has the config reload as its next, so the chain
            // is download, decompress, config. Otherwise the config reload follows the download
            // directly.
            if (tmpzip != null)
            {
                resorder.next = tmpzip;
                resorder.OrderFinishTargetMsgID.Add(MessageCenter.ORDER_FINISHED_DECOMPRESS);
            }
            else
            {
                ResLoadOrder needContinueOrder = CreatePacketConfigLoadOrder(resorder.CreatorID);
                needContinueOrder.OrderFinishTargetMsgID.Add(PACKET_CONFIG_CONTINUE_FINISH);
                resorder.next = needContinueOrder;
            }
            order = resorder; ;
        }
        else if (pendingdecom.Count > 0)
        {
            DecompressOrder tmpzip = CreateDecompressOrder(tmppacketid, pendingdecom);
            order = tmpzip;
        }
        else
        {
            return;
        }
        // The pending-decompress branch yields null when every pending info has ZipType.None.
        if (order != null)
        {
            ObjectMessage msg = new ObjectMessage(MessageCenter.ORDER_ADD_PREPROCESS, order);
            SendMsg(msg);
        }
    }

    /// <summary>
    /// Unlike the install path, this download order has autoStartTask false, and
    /// ORDER_UPDATE_PACKETRES_TASKPRODUCE is sent before the order is queued. The chain itself is
    /// built as in InitInstallPacketResFinish.
    /// </summary>
    private void PacketCheckUpdateFinish(List<PacketResInfo> resinfos)
    {
        if (resinfos == null || resinfos.Count <= 0)
        {
            Debug.Log("resinfos count is 0");
            return;
        }
        PacketResDownloadOrder resorder = CreateResDownOrder(resinfos);
        resorder.autoAssignTask = true;
        resorder.autoStartTask = false;
        DecompressOrder tmpzip = CreateDecompressOrder(resorder.CreatorID, resinfos);
        if (tmpzip != null)
        {
            resorder.OrderFinishTargetMsgID.Add(MessageCenter.ORDER_FINISHED_DECOMPRESS);
            resorder.next = tmpzip;
        }
        else
        {
            ResLoadOrder needContinueOrder = CreatePacketConfigLoadOrder(resorder.CreatorID);
            needContinueOrder.OrderFinishTargetMsgID.Add(PACKET_CONFIG_CONTINUE_FINISH);
            resorder.next = needContinueOrder;
        }
        ObjectMessage msg = new ObjectMessage(MessageCenter.ORDER_ADD_PREPROCESS, resorder);
        SendMsg(new ObjectMessage(MessageCenter.ORDER_UPDATE_PACKETRES_TASKPRODUCE, resorder));
        SendMsg(msg);
    }

    /// <summary>
    /// An empty result builds no order, since CreateResDownOrder reads its first entry.
    /// </summary>
    private void InitInstallPacketResFinish(List<PacketResInfo> resinfos)
    {
        if (resinfos == null || resinfos.Count <= 0)
        {
            Debug.Log("resinfos count is 0");
            return;
        }
        PacketResDownloadOrder resorder = CreateResDownOrder(resinfos);
        resorder.autoAssignTask = true;
        DecompressOrder tmpzip = CreateDecompressOrder(resorder.CreatorID, resinfos);
        if (tmpzip != null)
        {
            resorder.OrderFinishTargetMsgID.Add(MessageCenter.ORDER_FINISHED_DECOMPRESS);
            resorder.next = tmpzip;
        }
        else
        {
            ResLoadOrder needContinueOrder = CreatePacketConfigLoadOrder(resorder.CreatorID);
            needContinueOrder.OrderFinishTargetMsgID.Add(PACKET_CONFIG_CONTINUE_FINISH);
            resorder.next = needContinueOrder;

        }

        ObjectMessage msg = new ObjectMessage(MessageCenter.ORDER_ADD_PREPROCESS, resorder);
        SendMsg(msg);
    }

    /// <summary>
    /// The empty check only logs; each caller in this class returns earlier on an empty list.
    /// </summary>
    private PacketResDownloadOrder CreateResDownOrder(List<PacketResInfo> resinfos)
    {
        if (resinfos != null && resinfos.Count <= 0)
        {
            Debug.Log("resinfos count is 0");
        }
        PacketResDownloadOrder resorder = new PacketResDownloadOrder();
        resorder.needsave = true;
        resorder.autoStartTask = true;
        for (ushort i = 0; i < resinfos.Count; i++)
        {
            PacketResInfo resInfo = resinfos[i];
            // The info object itself is changed, so the caller's list also sees WWWDownTask for a
            // URL with neither scheme, such as a file path.
            if (!resInfo.url.Contains(@"http://")&&!resInfo.url.Contains(@"https://"))
            {
                resInfo.taskType = TaskType.WWWDownTask;
            }
            resorder.needhandleRes.Add(resInfo);
        }
        // The first info's dataid becomes the creator id, and the decompress and config orders
        // chained after it reuse that id. ResLoadOrderCtrl.handleOrder rejects a creator id that
        // is already registered, so orders in one chain have to run one after another.
        string tmppacketid = resinfos[0].dataid;
        Debug.Log("res install" + tmppacketid);
        resorder.CreatorID = tmppacketid;
        resorder.updateOrderTargetMsgID.Add(MessageCenter.ORDER_FINISHED_LOADORDERCTRL);
        return resorder;
    }

    /// <summary>
    /// Wraps each compressed info in a Zipinfo that unpacks its tmppath into Config.CACHE_PATH and
    /// points back to the info through decompressinfo. For example, three infos with one compressed
    /// give an order with one Zipinfo. With none compressed the method returns null and builds no
    /// config order.
    /// </summary>
    private DecompressOrder CreateDecompressOrder(string creatorid, List<PacketResInfo> resinfos)
    {
        DecompressOrder tmporder = new DecompressOrder();
        tmporder.CreatorID = creatorid;
        for (ushort i = 0; i < resinfos.Count; i++)
        {
            PacketResInfo resInfo = resinfos[i];
            if (resInfo.compressType == ZipType.None)
            {
                continue;
            }
            var zipinfo = new Zipinfo(resInfo.compressType, resInfo.tmppath, Config.CACHE_PATH);
            zipinfo.Tag += resInfo.Tag;
            zipinfo.decompressinfo = resInfo;
            tmporder.needhandleRes.Add(zipinfo);
        }
        tmporder.updateOrderTargetMsgID.Add(MessageCenter.ORDER_FINISHED_LOADORDERCTRL);
        if (tmporder.needhandleRes.Count > 0)
        {
            ResLoadOrder needContinueOrder = CreatePacketConfigLoadOrder(tmporder.CreatorID);
            needContinueOrder.OrderFinishTargetMsgID.Add(PACKET_CONFIG_CONTINUE_FINISH);
            tmporder.next = needContinueOrder;
            return tmporder;
        }
        else
        { return null; }
    }

    //初始化config信息
    private ResLoadOrder CreatePacketConfigLoadOrder(string packetid)
    {
        ResLoadOrder configOrder = new ResLoadOrder();
        ResloadInfo config = new ResloadInfo();
        config.path = Config.packetidToConfigPath(packetid);
        config.resname = packetid;
        config.type = InfoType.TextInfo;
        config.Tag += "@packetconfig";
        configOrder.needhandleRes.Add(config);
        configOrder.CreatorID = packetid;
        configOrder.autoStartTask = true;
        configOrder.autoAssignTask = true;
        configOrder.tag += "@packetconfig";
        configOrder.needsave = false;
        configOrder.OrderFinishTargetMsgID.Add(MessageCenter.RESOURCE_APPLICATION_INIT_PACKET_CONFIG_FINISH);
        return configOrder;
    }

    #endregion resunitMGroup_work
}
