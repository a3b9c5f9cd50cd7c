/*
 * Keeps an in-memory map of packet resource configs keyed by packet id, mirrors each change to the
 * database through DBHelper, and reports changes over the message bus. Message 18014 must come
 * first: it loads the map from the database, and the later handlers read or change that map. Each
 * order message adds a state tag to the config named by the order's CreatorID and writes that
 * config back. 18021 tags a config, announces it and then deletes it from both the map and the
 * database. 18015 is a lookup request answered through the message's callback.
 */
using System.Collections.Generic;
using ObdaZa;
using LitJson;
using UnityEngine;

public class PacketDataController : DataControllerBase
{
    /// <summary>
    /// Filled from the database by 18014 and then kept in step with it by each handler that changes
    /// a config.
    /// </summary>
    private Dictionary<string, PacketResConfig> configs;

    private void Awake()
    {
        // RegisterSelf subscribes the controller to these ids, and HandleMessage's switch has a
        // case for each one.
        this.msgids = new ushort[] { 18014, MessageCenter.ORDER_INIT_INSTALLPACKET_START, MessageCenter.ORDER_FINISHED_DECOMPRESS, 18018, MessageCenter.ORDER_UPDATE_PACKETRES_TASKPRODUCE,18020,18021,18015};
        RegisterSelf(this, this.msgids);
        ConvertInstance();

        Debug.Log("Application.version" + Application.version);
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case 18014:
                this.configs = DBHelper.GetPacketsDic();

                // Iterates a copy of the values so the loop does not enumerate the dictionary
                // itself while messages go out. Every config is announced, and configs already
                // tagged 303 are also queued on the network dequeue message.
                List<PacketResConfig> datas = new List<PacketResConfig>(this.configs.Values);
                foreach (PacketResConfig data in datas)
                {
                    ObjectMessage _sendm = new ObjectMessage(MessageCenter.RESOURCE_PACKET_INIT_INITINSTALLPACKETINFO, data);
                    this.SendMsg(_sendm);

                    if(data.Tags.hasType(303))
                    {
                        ObjectMessage _sendm2 = new ObjectMessage(MsgIDUtils.t_NETWORK_NETPACKETRESCONFIG_DEQUEUE, data);
                        this.SendMsg(_sendm2);
                    }
                }

                datas.Clear();
                break;
            case 18015:
                EventMessage msg15 = msg as EventMessage;
                string packetid = msg15.datas[0] as string;

                // Both branches answer with a one-element array, so the callback can always read
                // element 0: the config when the id is known, otherwise null.
                if (!string.IsNullOrEmpty(packetid) && this.configs.ContainsKey(packetid))
                {
                    msg15.callback(new object[] { this.configs[packetid] });
                }
                else
                {
                    msg15.callback(new object[1]);
                    Debug.Log("packet configs not have this " + packetid);
                }

                break;
            case MessageCenter.ORDER_INIT_INSTALLPACKET_START:
                ObjectMessage _resm = msg as ObjectMessage;
                PacketVerInfo _packet = _resm.value as PacketVerInfo;

                //插入数据库
                //插入数据库

                PacketResConfig item = new PacketResConfig();
                item.packetid = _packet.packetid;
                // A config already stored under this packet id is replaced. Only url and tag 306
                // are set on the new config before it is saved.
                this.configs[item.packetid] = item;
                item.url = _packet.Rooturl;
                item.Tags.AddType(new TypeBase(306));
                DBHelper.InsertOrReplacePacketConfigInfo(item);

                break;
            case MessageCenter.ORDER_FINISHED_DECOMPRESS:
                ObjectMessage msg17 = msg as ObjectMessage;
                OrderBase order17 = msg17.value as OrderBase;
                // This case and the two after it differ only in the tag they add (301, 303, 302).
                // An order whose CreatorID is not in the map is ignored.
                if(this.configs.ContainsKey(order17.CreatorID))
                {
                    this.configs[order17.CreatorID].Tags.AddType(new TypeBase(301));
                    DBHelper.InsertOrReplacePacketConfigInfo(this.configs[order17.CreatorID]);
                }
                break;
            case 18018:
                ObjectMessage msg18 = msg as ObjectMessage;
                OrderBase order = msg18.value as OrderBase;
                if (this.configs.ContainsKey(order.CreatorID))
                {
                    this.configs[order.CreatorID].Tags.AddType(new TypeBase(303));
                    DBHelper.InsertOrReplacePacketConfigInfo(this.configs[order.CreatorID]);
                }
                break;
            case MessageCenter.ORDER_UPDATE_PACKETRES_TASKPRODUCE:
                ObjectMessage msg19 = msg as ObjectMessage;
                OrderBase order19 = msg19.value as OrderBase;
                if (this.configs.ContainsKey(order19.CreatorID))
                {
                    this.configs[order19.CreatorID].Tags.AddType(new TypeBase(302));
                    DBHelper.InsertOrReplacePacketConfigInfo(this.configs[order19.CreatorID]);
                }
                break;
            case 18020:
                ObjectMessage msg20 = msg as ObjectMessage;
                OrderBase order20 = msg20.value as OrderBase;
                // Each entry in the order's list is read as a ResloadInfo whose data is JSON text.
                // That text is parsed onto the existing config for the order's CreatorID, so that
                // id must already be a key in configs. Each parsed config is saved and then queued
                // on the dequeue message, one message per entry.
                List<InfoBase> datainfos = order20.needhandleRes;
                for (int i = 0; i < datainfos.Count; i++)
                {
                    ResloadInfo info = datainfos[i] as ResloadInfo;
                    PacketResConfig config = JsonHelper.ReadPacketResConfig(info.data as string, this.configs[order20.CreatorID]);
                    DBHelper.InsertOrReplacePacketConfigInfo(config);

                    ObjectMessage _sendm = new ObjectMessage(MsgIDUtils.t_NETWORK_NETPACKETRESCONFIG_DEQUEUE, config);
                    this.SendMsg(_sendm);
                }
                break;
            case 18021:
                StringMessage msg21 = msg as StringMessage;
                if (this.configs.ContainsKey(msg21.value))
                {
                    // Tag 304 is added and the config is sent on 30016 before it leaves the map,
                    // so receivers still get the tagged object. The database row is deleted last.
                    this.configs[msg21.value].Tags.AddType(new TypeBase(304));

                    this.SendMsg(new ObjectMessage(30016, this.configs[msg21.value]));
                    this.configs.Remove(msg21.value);
                    DBHelper.DelPacketConfig(msg21.value);
                }

                break;

            default:
                break;
        }
        return true;
    }

}
