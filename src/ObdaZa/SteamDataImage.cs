/*
 * Shows a remotely loaded texture on a RawImage by passing messages. Awake gives the component a
 * fresh id and listens for six message ids. A reload message sets the uri and sends an order as
 * message 18024, requesting the texture under the data id "<id>@streamdataimage" and listing 15017
 * for replies. A 15017 reply sets the texture only if its data id matches, so replies for other
 * instances are ignored. Other messages fade alpha in or out, or clear the texture and send 18031
 * with the current order's creator id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ObdaZa
{
    [RequireComponent(typeof(RawImage))]
    public class SteamDataImage : UIControllerBase
    {
        public string uri;

        private long id;

        private StreamDataOrder order;

        private RawImage img;

        // Use this for initialization
        private void Awake()
        {
            // Because msgids is assigned before RegisterSelf, the union adds nothing: the array
            // keeps these six ids and the same ids go to UIManager.
            msgids = new ushort[] { 15015, MessageID.CS_ReloadPreviewPicItemListSlide, 15017, 15018, 15020, 15019 };
            RegisterSelf(this, msgids);
            // Each instance draws its own id, so its data id differs from other instances.
            id = new IdWorker().nextId();
            img = GetComponent<RawImage>();
        }

        private void Start()
        {
        }

        private void Update()
        {
        }

        public override bool HandleMessage(MessageBase msg)
        {
            switch (msg.msgID)
            {
                case 15015:
                    break;

                case MessageID.CS_ReloadPreviewPicItemListSlide:
                    {
                        StringMessage strmsg = msg as StringMessage;
                        // Without a StringMessage, the new order reuses the previous uri.
                        if (strmsg != null)
                        {
                            uri = strmsg.value;
                        }
                        CreateSubAppConfigdataOrder();
                    }
                    break;

                case 15017:
                    {
                        ObjectMessage objmsg = (msg as ObjectMessage);
                        ResloadInfo ri = objmsg.value as ResloadInfo;
                        if (ri.dataid.Equals(id + "@streamdataimage"))
                            img.texture = ri.data as Texture2D;
                    }
                    break;

                case 15018:
                    // Fades only alpha (useAlpha true, useRGB false) to 1 over one second,
                    // following time scale.
                    img.CrossFadeColor(new Color(1, 1, 1, 1), 1, false, true, false);
                    break;

                case 15019:
                    img.CrossFadeColor(new Color(1, 1, 1, 0), 1, false, true, false);
                    break;

                case 15020:
                    img.texture = null;
                    // 18031 is sent only once an order exists; order itself stays set afterwards.
                    if (order != null)
                        SendMsg(new StringMessage(18031, order.CreatorID));
                    break;
            }
            // Returns true for every message, whether handled or not.
            return true;
        }

        [ContextMenu("Load")]
        public void CreateSubAppConfigdataOrder()
        {
            Debug.Log("CreateSubAppPreviewdataOrder");
            // Each new order is preceded by 18031 carrying the creator id of the order it
            // replaces.
            if (order != null)
                SendMsg(new StringMessage(18031, order.CreatorID));
            order = new StreamDataOrder();
            order.CreatorID = id + "@streamdataimage";

            ResloadInfo ri = new ResloadInfo();
            ri.url = uri;

            ri.dataid = id + "@streamdataimage";
            // Appends to whatever Tag already holds.
            ri.Tag += "&texture&" + id;
            ri.type = InfoType.TextureInfo;
            ri.taskType = TaskType.StreamDataTask;
            order.needhandleRes.Add(ri);
            order.autoStartTask = true;
            order.autoAssignTask = true;
            order.updateOrderTargetMsgID.Add(15017);
            var msg = new ObjectMessage(18024, order);
            SendMsg(msg);
        }
    }
}
