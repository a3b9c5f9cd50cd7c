/*
 * Base for scene controllers. They listen for messages, instantiate preloaded listener objects,
 * tell the UI the screen orientation and step an FSM between scene states. Registration, removal
 * and sending of messages all go through the ScenesManager singleton. initFSM must run before
 * ChangeState, getCurState or RegisterState, which all use fsm. On destroy, the ids kept in msgids
 * are unregistered and the FSM is dropped.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;

namespace ObdaZa
{
    public class SceneControllerBase : MonobehaviorListener
    {
        /// <summary>
        /// 需要监听的消息
        /// </summary>
        public ushort[] msgids;

        public SceneBean curScene;
        /// <summary>
        /// 基类场景加载ressceneload任务
        /// 加载prefab加载完成后为挂载了MonoBehaviour的GameObject
        /// 该GameObject加载完成后执行该场景的构造函数
        /// </summary>
        public List<MonobehaviorListener> listenerLists;
        private FSMSystem fsm;
       public  SceneControllerBase() : base()
        {
                        
        }

        protected void preload()
        {

            // Spawns a clone of each listed object, then clears the list so a second call spawns
            // nothing; the list must not be null.
            for (ushort i = 0; i < listenerLists.Count; i++)
            {
                UnityEngine.Object.Instantiate(listenerLists[i]);
            }
            listenerLists.Clear();

        }

        protected void initFSM()
        {
            fsm = new FSMSystem();
        }

       public void FitUIScreenOrientation()
        {
            // Only the two landscape values send 15029; portrait, upside-down portrait and any
            // other orientation send 15030.
            switch(curScene.screenOrientation)
            {
                case UnityEngine.ScreenOrientation.LandscapeLeft:
                case UnityEngine.ScreenOrientation.LandscapeRight:
                    SendMsg(new MessageBase(15029));
                    break;
                case UnityEngine.ScreenOrientation.Portrait:
                case UnityEngine.ScreenOrientation.PortraitUpsideDown:
                    SendMsg(new MessageBase(15030));
                    break;

                  default:
                    SendMsg(new MessageBase(15030));
                    break;
            }

            
        }
        #region 状态操作
        /// <summary>
        /// 场景状态变更（可重写该方法，做一些其他特性的状态）
        /// 切换到场景流程状态，停止其他业务状态，停止执行顺序执行模块，流程消耗cpu
        /// 在场景流程状态，唤醒顺序执行命令 ，开始执行缓存的命令
        /// 在场景功能状态，挂起（销毁）流程逻辑，之后将不继续执行相关命令
        /// 该种方式的缺陷是，流程逻辑只能交叉动作，不能同时执行
        /// 固定逻辑逻辑
        /// </summary>
        /// <param name="tranID"></param>
        public  void ChangeState(SceneTranID tranID)
        {

            // The transition id is cast to ushort for the FSM; fsm is null before initFSM and
            // after OnDestroy.
            fsm.PerformTransition((ushort)tranID);
        }
        public ushort getCurState()
        {
            return fsm.CurrentStateID;
        }
         #endregion
        void Update()
        {
        }

      
        void OnDestroy()
        {

            UnityEngine.Debug.Log("Destory");
            // Passing msgids itself empties the array through the Except in UnRegisterSelf.
            UnRegisterSelf(this,msgids);
            fsm = null;
        }
        /// <summary>
        /// 注册监听消息，如果是需要监听服务器消息，请在这里创建对应NetMessage发送MessageCenterToNet消息
        /// 如果是需要监听UI消息请在这里创建对应ObjectMessage反馈消息发送给UISystemMsgManager
        /// 如果只是转化为单一对象的方法执行，可以创建执行消息OrderCommand发送给OrdersController
        /// 所有引用的地方都通过注册机方式监听消息变化
        /// 系统消息派发中心，发送消息的地方执行监听相应消息的固定方法
        /// </summary>
        /// <param name="msgids"></param>
        /// 
        public void RegisterSelf(IMessageListener listener , params ushort[] msgids)
        {
            // Ids registered here are not added to msgids, so OnDestroy won't unregister them.
            UnityEngine.Debug.Log("add node " + name);
            Singleton<ScenesManager>.Instance.RegisterMessage(listener, msgids);
        }
        public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            // Except also drops duplicates among the remaining ids, so msgids {1,2,2,3} minus (2)
            // becomes {1,3}; a null msgids throws.
            this.msgids = this.msgids.Except(msgids).ToArray();
            Singleton<ScenesManager>.Instance.UnRegisterMessage(listener, msgids);

        }
         public void RegisterState(params FSMStateBase[] states)
        {
            fsm.AddState(states);
        }

        
       public void SendMsg(MessageBase msg)
       {
            Singleton<ScenesManager>.Instance.SendMsg(msg);
       }

    }
}
