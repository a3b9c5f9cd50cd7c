/*
 * Central message hub living on a prefab instance. It creates and initialises every manager
 * singleton, ticks them each frame, and routes each message to the manager that owns its category.
 * Instance loads the prefab on first use; the new object's Awake stores itself and runs init, so
 * the static reference is set once Instantiate returns. init builds the node table, parents the
 * object under the message system root, initialises the managers, then spawns preloads and
 * activates waiting objects. Errors reported to the hub become category-specific error messages
 * that are routed again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObdaZa
{
    public partial class MessageCenter : MsgManagerMono
    {
        private static MessageCenter g_this;

        /// <summary>
        /// 预加载预设
        /// </summary>
        public List<GameObject> preloads;

        public List<GameObject> OnFinishActiveList;

        public static void Exit()
        {
            // Destory does no work, so Exit only drops the static reference; the next Instance
            // access instantiates a fresh prefab.
            g_this.Destory();
            g_this = null;
        }

        private static readonly object padlock = new object();

        public static MessageCenter Instance
        {
            get
            {
                if (g_this == null)
                {
                    lock (padlock)
                    {
                        // The returned object is not kept. g_this is assigned by the new
                        // instance's Awake, which Unity runs during Instantiate for an active
                        // prefab.
                        var go = Instantiate(Resources.Load("Prefabs/MessageCenter")) as GameObject;
                    }
                }
                return g_this;
            }
        }

        private void Destory()
        {
        }

        private void Awake()
        {
            g_this = GetComponent<MessageCenter>();
            // init runs in Awake so the node table exists before Start registers the hub's own
            // message ids.
            init();
        }

        private void Start()
        {
            ushort[] msgs = new ushort[] { (ushort)SYSTEM_MSG.CONTEXTMESSAGE, (ushort)SYSTEM_MSG.OBJECTMESSAGE };
            // Registers the hub as the listener for context and object messages in its own node
            // table.
            RegisterMessage(this, msgs);
        }

        private void Update()
        {
            // Ticks the manager singletons in a fixed order each frame, all from this single
            // component.
            Singleton<DownloadManager>.Instance.Update();
            Singleton<ResourceManager>.Instance.Update();
            Singleton<NetManager>.Instance.Update();
            Singleton<DataManager>.Instance.Update();
            Singleton<ApplicationManager>.Instance.Update();
            Singleton<ScenesManager>.Instance.Update();
            Singleton<UserInfoManager>.Instance.Update();
            Singleton<UIManager>.Instance.Update();
            Singleton<ErrorManager>.Instance.Update();
            Singleton<HotfixManager>.Instance.Update();
            Singleton<IAPManager>.Instance.Update();
        }

        public override void init()
        {
            base.init();
            // Managers are initialised before preloads are instantiated, so anything the preloaded
            // prefabs touch on those managers is already set up.
            this.initManager();
            preload();
            onfinishActive();
        }

        private void initManager()
        {
            Singleton<DownloadManager>.Instance.init();
            Singleton<ResourceManager>.Instance.init();
            Singleton<NetManager>.Instance.init();
            Singleton<DataManager>.Instance.init();
            Singleton<ApplicationManager>.Instance.init();
            Singleton<ScenesManager>.Instance.init();
            Singleton<UserInfoManager>.Instance.init();
            Singleton<UIManager>.Instance.init();
            Singleton<ErrorManager>.Instance.init();
            Singleton<HotfixManager>.Instance.init();
            Singleton<IAPManager>.Instance.init();
            Singleton<ViewModelManager>.Instance.init();
        }

        private void preload()
        {
            for (ushort i = 0; i < preloads.Count; i++)
            {
                GameObject go = Instantiate(preloads[i], Vector3.zero, Quaternion.identity);
            }
            // Clearing the list means a second init will not instantiate the preloads again.
            preloads.Clear();
        }

        private void onfinishActive()
        {
            for (ushort i = 0; i < OnFinishActiveList.Count; i++)
            {
                OnFinishActiveList[i].SetActive(true);
            }
            // Objects are activated after the preloads exist, and the list is cleared so each
            // object is activated only once by this path.
            OnFinishActiveList.Clear();
        }

        public override bool HandleMessage(MessageBase msg)
        {
            switch ((SYSTEM_MSG)msg.msgID)
            {
                case SYSTEM_MSG.CONTEXTMESSAGE:
                    // A context message wraps another message, and its value is routed by category
                    // as if it had been sent directly. Object messages are accepted with no
                    // action, and the result is always true.
                    SendMsg(((ContextMessage)msg).value);
                    break;
                case SYSTEM_MSG.OBJECTMESSAGE:
                    break;
            }
            return true;
        }

        public void SendMsg(MessageBase msg)
        {
            // Routes by the category returned by getMessageID; center-category and unknown
            // messages are dropped with no handling or log.
            switch (msg.getMessageID())
            {              
                case MessageID.CenterMsg:
                    break;
                case MessageID.DownMsg:
                    Singleton<DownloadManager>.Instance.SendMsg(msg);
                    break;
                case MessageID.ResourceMsg:
                    Singleton<ResourceManager>.Instance.SendMsg(msg);
                    break;
                case MessageID.NetMsg:
                    Singleton<NetManager>.Instance.SendMsg(msg);
                    break;
                case MessageID.DataMsg:
                    Singleton<DataManager>.Instance.SendMsg(msg);
                    break;
                case MessageID.ApplicationMsg:
                    Singleton<ApplicationManager>.Instance.SendMsg(msg);
                    break;
                case MessageID.SceneMsg:
                    Singleton<ScenesManager>.Instance.SendMsg(msg);
                    break;
                case MessageID.UserMsg:
                    Singleton<UserInfoManager>.Instance.SendMsg(msg);
                    break;
                case MessageID.UIMsg:
                    Singleton<UIManager>.Instance.SendMsg(msg);
                    break;
                case MessageID.HotfixMsg:
                    Singleton<HotfixManager>.Instance.SendMsg(msg);
                    break;
                case MessageID.ErrorMsg:
                    Singleton<ErrorManager>.Instance.SendMsg(msg);
                    break;
                case MessageID.IAPMsg:
                    Singleton<IAPManager>.Instance.SendMsg(msg);
                    break;
                case MessageID.ViewModelMsg:
                    Singleton<ViewModelManager>.Instance.SendMsg(msg);
                    break;
                default:
                    break;

            }
        }

        public override bool HandleError(MessageException me)
        {
            // Stays 0 for center-category or unknown failed messages, so the error message then
            // goes out with id 0.
            ushort reid = 0;
            switch (me.errorentry.errormsg.getMessageID())
            {
                case MessageID.CenterMsg:

                    break;
                case MessageID.DownMsg:
                    reid = (ushort)SYSTEM_MSG.DOWNMSG_ERROR;
                    break;
                case MessageID.ResourceMsg:
                    reid = (ushort)SYSTEM_MSG.RESOURCEMSG_ERROR;
                    break;
                case MessageID.NetMsg:
                    reid = (ushort)SYSTEM_MSG.NETMSG_ERROR;
                    break;
                case MessageID.DataMsg:
                    reid = (ushort)SYSTEM_MSG.DATAMSG_ERROR;
                    break;
                case MessageID.ApplicationMsg:
                    reid = (ushort)SYSTEM_MSG.APPMSG_ERROR;
                    break;
                case MessageID.SceneMsg:
                    reid = (ushort)SYSTEM_MSG.SCENEMSG_ERROR;
                    break;
                case MessageID.UserMsg:
                    reid = (ushort)SYSTEM_MSG.USERMSG_ERROR;
                    break;
                case MessageID.UIMsg:
                    reid = (ushort)SYSTEM_MSG.UIMSG_ERROR;
                    break;
                case MessageID.HotfixMsg:
                    reid = (ushort)SYSTEM_MSG.HOTFIXMSG_ERROR;
                    break;
                case MessageID.IAPMsg:
                    reid = (ushort)SYSTEM_MSG.IAPMSG_ERROR;
                    break;
                case MessageID.ViewModelMsg:
                    reid = (ushort)SYSTEM_MSG.VIEWMODELMSG_ERROR;
                    break;
                default:
                    break;

            }
            // The error is wrapped with its id in an object message and routed like any other
            // message, then the base result, false, is returned.
            SendMsg(new ObjectMessage(reid, me));
            return base.HandleError(me);
        }

        public override int MessagePriority()
        {
            return base.MessagePriority();
        }
    }

}
