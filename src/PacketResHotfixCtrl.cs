/*
 * Watches packet configs that wait for an update and, on a timer, turns them into stream-data
 * download orders addressed to AssetLoadModle. Messages fill and empty the watch list: one ID
 * sends an order at once, one adds a config without duplicates, and two remove either one config
 * or all of them. Start schedules CheckUpdate. On each pass it drops configs no longer tagged
 * waitApp, tags updateApp on those whose minver is below the app version and drops them too, and
 * sends a fresh order for each config that is left.
 */
using ObdaZa;
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 分包更新管理器  app启动后订阅子app的infos.xml,新子App安装后立刻订阅
/// 收到ConstsValue 中wait消息 判断subapp version是否高于wait集合中的，
/// 如果高于 设置type，清空标志，启动子app下载器进行更新
/// 如果低于 继续等待下一个消息
/// </summary>
public class PacketResHotfixCtrl : HotfixControllerBase {
    /// <summary>
    /// These configs are checked on each timer pass; an entry leaves only through a clear message
    /// or through CheckUpdate.
    /// </summary>
    private List<PacketResConfig> updatelist;
    private int appver;
    /// <summary>
    /// Default timer interval in seconds. It is read once in Start, so changing it later does not
    /// change the repeat rate.
    /// </summary>
    private float update_span = 10f;
    /// <summary>
    /// When false, the timer keeps firing but each pass returns at once.
    /// </summary>
    public bool checkUpdate = true;//网络检测
    void Awake()
    {
        updatelist = new List<PacketResConfig>();
        msgids = new ushort[] { MsgIDUtils.t_NETWORK_NETPACKETRESCONFIG_ADD,
         MsgIDUtils.t_NETWORK_NETPACKETRESCONFIG_DEQUEUE,
         MsgIDUtils.PacketResHotfixCtrl_clear,
         MsgIDUtils.PacketResHotfixCtrl_clear_all
        };
        //子app的wait标记检测  主app自己检测，或者添加订阅
        RegisterSelf(this, msgids);
        ConvertInstance();
    }

    void Start()
    {
        // A stored value under SUBAPP_CHECK_UPDATE_SPAN overrides the 10-second default; with
        // nothing stored, the default is kept.
        update_span = PlayerPrefs.GetFloat("SUBAPP_CHECK_UPDATE_SPAN", update_span);

        // The first check runs 5 seconds after Start, then every update_span seconds.
        this.InvokeRepeating("CheckUpdate", 5, update_span);
    }
    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case MsgIDUtils.t_NETWORK_NETPACKETRESCONFIG_ADD:
                {
                    ObjectMessage omsg = msg as ObjectMessage;
                    CreateUpdateSubAppResDownOrder(omsg.value as PacketResConfig);

                }
                break;
            case MsgIDUtils.t_NETWORK_NETPACKETRESCONFIG_DEQUEUE:
                {
                    Debug.Log("add subapp CheckUpdate");
                    ObjectMessage omsg = msg as ObjectMessage;
                    // The same config is added only once.
                    if (!updatelist.Contains(omsg.value as PacketResConfig))
                    {
                        updatelist.Add(omsg.value as PacketResConfig);
                    }
                }
                break;
            case MsgIDUtils.PacketResHotfixCtrl_clear:
                {
                    Debug.Log("Dequeue subapp CheckUpdate");
                    ObjectMessage omsg = msg as ObjectMessage;
                    updatelist.Remove(omsg.value as PacketResConfig);
                }
                break;
            case MsgIDUtils.PacketResHotfixCtrl_clear_all:
                {
                    updatelist.Clear();
                }
                break;
            default:
                break;

        }
        return true;
    }
    /// <summary>
    /// 检测等待更新的子app
    /// </summary>
    void CheckUpdate()
    {
        if (!checkUpdate)
        {
            return;
        }
        Debug.Log("Subapp CheckUpdate");
        // Walking backwards lets RemoveAt drop the current entry without skipping the next one.
        for (int i = updatelist.Count - 1; i >= 0; i--)
        {
            PacketResConfig bean = this.updatelist[i];
            if (!bean.Tags.hasType(SubAppTypes.waitApp))
            {
                this.updatelist.RemoveAt(i);
                continue;
            }


            //检测subapp版本 判断和主App的关系
            appver = int.Parse(ExtConfig.VERSION);
            // ExtConfig.VERSION must parse as an integer, or int.Parse throws. Example: with
            // VERSION "12" and minver 10, the config is tagged updateApp and removed; with minver
            // 12 or higher, it stays and gets an order on this pass.
            if (bean.minver < this.appver)
            {
                bean.Tags.AddType(new TypeBase(SubAppTypes.updateApp));
                this.updatelist.RemoveAt(i);
                continue;
            }


            // The entry stays in the list, so a new order is sent on every pass until its waitApp
            // tag is gone or a message removes it.
            CreateUpdateSubAppResDownOrder(this.updatelist[i]);
        }
    }
    /// <summary>
    /// 启动子app下载器进行更新
    /// </summary>
    /// <param name="bean"></param>
    StreamDataOrder CreateUpdateSubAppResDownOrder(PacketResConfig bean)
    {
        Debug.Log("check update bean appid = " + bean.packetid);
        PacketVerInfo pi = new PacketVerInfo(bean.packetid);
        string platformPacketid = Config.PlatformPacketid(bean.packetid);
        // Rooturl is the config's url mapped through Config.baseURLToUpdateURL.
        string tempurl = Config.baseURLToUpdateURL(bean.url);
        pi.Rooturl = tempurl;
        //生成更新任务 添加当前安装子app的配置当作info（包含该版本的infos，其他可以重复下载）文件下载任务
        //生成更新任务 添加当前wait的packetID配置当作info（包含该版本的infos，其他可以重复下载）的文件下载任务
        //任务处理完成后向AssetLoadModel发送更新allinfos 的消息
        pi.taskType = TaskType.StreamDataTask;
        // The order starts and assigns its task on its own, carries one PacketVerInfo, gets
        // "@checkupdate" appended to its tag, and names the packet id as its creator.
        StreamDataOrder order = new StreamDataOrder();
        order.autoStartTask = true;
        order.autoAssignTask = true;
        order.needhandleRes.Add(pi);
        order.CreatorID = bean.packetid;
        order.tag += "@checkupdate";
        //添加要更新的模块的消息id，这样，AssetLoadModel才能处理消息
        order.updateOrderTargetMsgID.Add(MsgIDUtils.AssetLoadModle);
        // The order is sent as an ObjectMessage under StreamDataOrder; callers in this class
        // ignore the returned order.
        ObjectMessage msg = new ObjectMessage(MsgIDUtils.StreamDataOrder, order);
        SendMsg(msg);
        return order;
    }
}
