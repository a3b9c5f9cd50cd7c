/*
 * Component that drives resource task runners through the ResourceManager singleton. It tracks its
 * registered message ids and creates runners through TaskRunnerFactory. It pauses, starts or stops
 * the runner found under each task's runnerid with ResHandlerTranID transitions. Destroying the
 * component unregisters every id it still holds.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.Events;

namespace ObdaZa
{
    public class ResourceController : MonobehaviorListener
    {
        public ushort[] msgids;

        public ResourceController()
        {

        }

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
        }
        public void RegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            // Union adds the new ids without duplicates. The recorded array has to be non-null
            // first, because Union throws on a null source.
            this.msgids = this.msgids.Union(msgids).ToArray();
            Singleton<ResourceManager>.Instance.RegisterMessage(listener, msgids);
        }

        public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            // Except drops the given ids from the record before the manager is told, e.g. {1,2,3}
            // without {2} leaves {1,3}.
            this.msgids = this.msgids.Except(msgids).ToArray();
            Singleton<ResourceManager>.Instance.UnRegisterMessage(listener, msgids);
        }
        public void SendMsg(MessageBase msg)
        {
            Singleton<ResourceManager>.Instance.SendMsg(msg);
        }

        public void CreateTask(TaskBase task)
        {
            TaskBase curtask = task;
            // At most the head task reaches the factory, because the counter stops at 1. The next
            // link is read as ResTask, so a link of another type would also end the walk.
            for (ushort i = 0; curtask != null && i < 1; i++)
            {
                var runner = TaskRunnerFactory.Create(curtask);
                UnityEngine.Debug.Log("create TaskRunner" + runner.id);
                curtask = curtask.next as ResTask;
            }
        }

        public void PauseTask(ResTask task)
        {
            ResTask curtask = task;
            for (ushort i = 0; curtask != null && i < 1; i++)
            {
                // GetRunner logs an error and returns null when no runner is registered under
                // runnerid.
                var runner = Singleton<ResourceManager>.Instance.GetRunner(curtask.runnerid);
                runner.ChangeState(ResHandlerTranID.pause);
                curtask = curtask.next as ResTask;
            }
        }
        public void StartTask(ResTask task)
        {
            ResTask curtask = task;
            for (ushort i = 0; curtask != null && i < 1; i++)
            {
                var runner = Singleton<ResourceManager>.Instance.GetRunner(curtask.runnerid);
                UnityEngine.Debug.Log("start taskRunner id" + curtask.CreatorID);
                runner.ChangeState(ResHandlerTranID.start);
                curtask = curtask.next as ResTask;
            }
        }

        public void StopTask(ResTask task)
        {
            ResTask curtask = task;
            for (ushort i = 0; curtask != null && i < 1; i++)
            {
                var runner = Singleton<ResourceManager>.Instance.GetRunner(curtask.runnerid);
                runner.ChangeState(ResHandlerTranID.stop);
                curtask = curtask.next as ResTask;
            }
        }

        

        /// <summary>
        /// DestoryAllRunner sends each registered runner the stop transition and itself removes no
        /// entries.
        /// </summary>
        public void StopAll()
        {
            Singleton<ResourceManager>.Instance.DestoryAllRunner();
        }

        void OnDestroy()
        {
            if (msgids != null)
            {
                UnRegisterSelf(this, msgids);
            }
        }

    }
}
