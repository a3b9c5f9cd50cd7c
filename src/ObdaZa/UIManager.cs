/*
 * Central UI hub. It keeps a stack of open panels for Escape-key navigation and a registry of UI
 * elements keyed by id. It handles messages tagged UIMsg itself and sends all others on to
 * MessageCenter. init must run before Update, because Update reads the panel list that init
 * creates.
 */
using System.Collections.Generic;

namespace ObdaZa
{
    public class UIManager : MsgManagerBase<UIManager>
    {
        private List<PanelUIBehaviour> curPanels;

        private Dictionary<string, MsgUIBehaviour> objdic = new Dictionary<string, MsgUIBehaviour>();

        public override void init()
        {
            base.init();
            curPanels = new List<PanelUIBehaviour>();
        }

        public override void Update()
        {
            if (curPanels.Count > 0)
            {
                if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Escape))
                {
                    // Escape closes only the top panel, and only when that panel allows it; the
                    // panel's close then pops it from this list.
                    PanelUIBehaviour panel = curPanels[curPanels.Count - 1];
                    if (panel.isEnableBackButton)
                        curPanels[curPanels.Count - 1].close();
                }
            }
        }

        public void SendMsg(MessageBase msg)
        {
            if (msg.getMessageID() == MessageID.UIMsg)
            {
                HandleMessage(msg);
            }
            else
            {
                MessageCenter.Instance.SendMsg(msg);
            }
        }

        public override bool HandleError(MessageException me)
        {
            // Reports the error as message 12011 before the base error handling runs.
            SendMsg(new ObjectMessage(12011, me));
            return base.HandleError(me);
        }

        public void RegisterUI(string name, MsgUIBehaviour obj)
        {
            if (objdic.ContainsKey(name))
            {
                // The first registration for a name wins; later ones are logged and dropped.
                UnityEngine.Debug.LogError("The GameObejct: " + name + " has already register");
                return;
            }

            objdic.Add(name, obj);
        }

        public void UnRegisterUI(string name, MsgUIBehaviour obj)
        {
            if (objdic.ContainsKey(name))
            {
                objdic.Remove(name);
            }
            else
            {
                UnityEngine.Debug.LogError("The GameObejct: " + name + " has not be registered");
            }
        }

        public MsgUIBehaviour GetUI(string path)
        {
            if (objdic.ContainsKey(path))
            {
                return objdic[path];
            }
            UnityEngine.Debug.LogError("The GameObejct: " + path + " has not be registered");
            // A missing path returns null, so callers have to check the result.
            return null;
        }

        public void SetCurPanel(PanelUIBehaviour panel)
        {
            curPanels.Add(panel);
        }

        /// <summary>
        /// 返回上一个panel
        /// </summary>
        public void BackCurPanel()
        {
            if (curPanels.Count > 0)
            {
                // Remove takes the first occurrence, so if a panel was pushed twice, its earlier
                // entry goes and the later one stays.
                curPanels.Remove(curPanels[curPanels.Count - 1]);
            }
        }
    }
}
