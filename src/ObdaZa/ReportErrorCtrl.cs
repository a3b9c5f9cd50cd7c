/*
 * Error-channel listener that enables the Reporter and ReporterMessageReceiver components, which
 * it requires on the same object. It enables them once in Awake when ExtConfig.open_reporter is 1,
 * and again on each OpenErrorReport message, which also turns Unity logging back on.
 */
using UnityEngine;

namespace ObdaZa
{
    /// <summary>
    /// 负责控制log日志的开关
    /// </summary>
    [RequireComponent(typeof(Reporter))]
    [RequireComponent(typeof(ReporterMessageReceiver))]
    public class ReportErrorCtrl : ErrorControllerBase
    {
        private void Awake()
        {
            this.msgids = new ushort[] { (ushort)ErrorMsgID.OpenErrorReport };
            this.RegisterSelf(this, msgids);
            ConvertInstance();

            init();
        }

        private void init() {
            // Any value other than 1 leaves both components untouched; an OpenErrorReport message
            // can still enable them later.
            if (ExtConfig.open_reporter == 1)
            {
                OpenReporter();
            }
        }

        /// <summary>
        /// 当监听器收发到订阅的消息时被调用
        /// </summary>
        /// <param name="msg"></param>
        public override bool HandleMessage(MessageBase msg)
        {
            switch (msg.msgID)
            {
                case (ushort)ErrorMsgID.OpenErrorReport:
                    // Unity logging is re-enabled as well, so log output reaches the reporter
                    // after logging was switched off.
                    Debug.unityLogger.logEnabled = true;
                    OpenReporter();
                    break;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// 开始收集log日志
        /// </summary>
        void OpenReporter() {
            this.GetComponent<Reporter>().enabled = true;
            this.GetComponent<ReporterMessageReceiver>().enabled = true;
        }

    }

}
