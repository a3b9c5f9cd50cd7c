/*
 * Shows and hides a UI element through its CanvasGroup, registers it with UIManager under its id
 * for the object's lifetime, and passes drag-end events to an optional callback. Visibility uses
 * alpha 0 or 1, and raycast blocking follows visibility unless the element is flagged to stay
 * click-through. That flag is set once in Awake and changed afterwards only by blocksRaycasts and
 * unBlocksRaycasts, so show respects it while hide always turns blocking off.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ObdaZa
{
    [RequireComponent(typeof(CanvasGroup))]
    public class MsgUIBehaviour : UIBehaviour, IEndDragHandler
    {
        [SerializeField]
        public string id;

        private CanvasGroup canvasGroup;

        /// <summary>
        /// Called from OnEndDrag when set; while null, drag ends are ignored.
        /// </summary>
        public Action<PointerEventData> onEndDrag;

        private bool blockedRaycast;

        [ContextMenu("SwitchVisible")]
        private void SwitchVisible()
        {
            // Toggles from the editor context menu by fetching the component each time, and
            // ignores the blockedRaycast flag.
            if (GetComponent<CanvasGroup>().alpha == 0)
            {
                GetComponent<CanvasGroup>().alpha = 1;
                GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
            else
            {
                GetComponent<CanvasGroup>().alpha = 0;
                GetComponent<CanvasGroup>().blocksRaycasts = false;
            }
        }

        protected override void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            // True when the element starts visible but not blocking raycasts; for example, alpha 1
            // with blocksRaycasts false means a later hide then show brings alpha back to 1 while
            // raycasts stay off.
            blockedRaycast = (canvasGroup.alpha == 1) & !(canvasGroup.blocksRaycasts);

            // If the id is already registered, UIManager logs it and keeps the first element, so
            // lookups by this id return that one.
            UIManager.Instance.RegisterUI(id, this);
        }

        public void hide()
        {
            canvasGroup.alpha = 0;
            canvasGroup.blocksRaycasts = false;
        }

        public void show()
        {
            canvasGroup.alpha = 1;
            if (blockedRaycast)
                return;
            canvasGroup.blocksRaycasts = true;
        }

        public void open()
        {
            RectTransform panel = GetComponent<RectTransform>();
            if (panel != null)
            {
                // Making the panel the last sibling draws it above its siblings before it becomes
                // visible.
                panel.SetAsLastSibling();
            }

            show();
        }

        public void close()
        {
            hide();
        }

        public void blocksRaycasts()
        {
            this.canvasGroup.blocksRaycasts = true;
            blockedRaycast = false;
        }

        public void unBlocksRaycasts()
        {
            this.canvasGroup.blocksRaycasts = false;
            blockedRaycast = true;
        }

        public void enableInteract()
        {
            this.canvasGroup.interactable = true;
        }

        public void unableInteract()
        {
            this.canvasGroup.interactable = false;
        }

        protected override void OnDestroy()
        {
            // Removal is keyed only by id.
            UIManager.Instance.UnRegisterUI(id, this);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (onEndDrag != null)
            {
                onEndDrag(eventData);
            }
        }
    }
}
