/*
 * Pairs a CustomUIBehaviour with UIManager's panel stack: open pushes this panel and shows the
 * control, and close pops the top entry and hides it. BackCurPanel pops whichever panel is last,
 * not necessarily this one.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ObdaZa
{
    [RequireComponent(typeof(CustomUIBehaviour))]
    public class PanelUIBehaviour : UIControllerBase
    {
        public CustomUIBehaviour uictrl;

        /// <summary>
        /// UIManager's Escape handling closes this panel only while this is true and the panel is
        /// on top.
        /// </summary>
        public bool isEnableBackButton = true;

        protected virtual void Reset()
        {
            // Unity calls Reset in the editor when the component is added or reset, which fills
            // uictrl from the required component.
            uictrl = GetComponent<CustomUIBehaviour>();
        }

        protected override void Awake()
        {
            base.Awake();
        }

        public virtual void open(bool turnblockedRaycast = true)
        {
            setCurPanel();
            uictrl.show(turnblockedRaycast);
        }

        public virtual void close(bool turnblockedRaycast = true)
        {
            backCurPanel();
            uictrl.hide(turnblockedRaycast);
        }

        public void setCurPanel()
        {
            UIManager.Instance.SetCurPanel(this);
        }

        public void backCurPanel()
        {
            UIManager.Instance.BackCurPanel();
        }
    }
}
