/*
 * Shows and hides a UI element through its CanvasGroup, setting alpha to 1 or 0 and usually
 * switching raycast blocking with it. Awake first sets the blockedRaycast flag when the group
 * starts fully visible but letting raycasts through. While that flag is set, show leaves raycasts
 * passing. blocksRaycasts and unBlocksRaycasts set raycast blocking and clear or set the flag.
 * ToggleVisiable flips a pair of linked elements, and RectTransform size changes are forwarded to
 * a UnityEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace ObdaZa
{
[RequireComponent(typeof(CanvasGroup))]
public class CustomUIBehaviour : UIBehaviour
{
    private CanvasGroup canvasGroup;
    [HideInInspector]
    [SerializeField]
    public CustomUIBehaviour on = null;
    [HideInInspector]
    [SerializeField]
    public CustomUIBehaviour off = null;
    public UnityEvent RectTransformDimensionsChange;

    /// <summary>
    /// When true, show makes the group visible but leaves blocksRaycasts unchanged, so clicks pass
    /// through.
    /// </summary>
    private bool blockedRaycast;
    //实现显示和渐隐效果
    [ContextMenu("SwitchVisiable")]
    public void SwitchVisiable()
    {
        // Reads the CanvasGroup afresh and ignores blockedRaycast, so it can turn blocking on even
        // after unBlocksRaycasts. Alpha 0 becomes 1 with blocking on. Any other alpha, even 0.5,
        // counts as visible and becomes 0.
        CanvasGroup cg = GetComponent<CanvasGroup>();
        if (cg.alpha == 0f)
        {
            cg.alpha = 1;
            cg.blocksRaycasts = true;
        }
        else
        {
            cg.alpha = 0;
            cg.blocksRaycasts = false;
        }
    }

    protected override void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        // Example: alpha 1 with blocksRaycasts off gives true. Alpha 0.5, or blocking already on,
        // gives false.
        blockedRaycast = canvasGroup.alpha == 1 && !canvasGroup.blocksRaycasts;
    }
    public void SwitchVisiable(bool visiable)
    {
        CanvasGroup cg = GetComponent<CanvasGroup>();
        if (visiable)
        {
            cg.alpha = 1;
            cg.blocksRaycasts = true;
        }
        else
        {
            cg.alpha = 0;
            cg.blocksRaycasts = false;
        }
    }

    public void ToggleVisiable(bool ison)
    {
        // Both halves of the pair must be set; with either missing, neither element changes.
        if (on == null || off == null)
        {
            return;
        }
        
        if (ison)
        {
            on.show();
            off.hide();
        }
        else
        {
            on.hide();
            off.show();
        }
    }

    //渐隐不消失
    public virtual void hide(bool turnblockedRaycast = true)
    {
        canvasGroup.alpha = 0;
        // Passing false keeps raycast blocking, so the invisible element still intercepts clicks.
        if (turnblockedRaycast)
             canvasGroup.blocksRaycasts = false;
    }
    //渐现
    public virtual void show(bool turnblockedRaycast = true)
    {
        canvasGroup.alpha = 1;
        // The flag is checked before the argument, so after unBlocksRaycasts even show(true)
        // leaves raycasts passing.
        if (blockedRaycast)
        {
            return;
        }
        if (turnblockedRaycast)
            canvasGroup.blocksRaycasts = true;
    }

    /// <summary>
    /// 阻塞射线，防止在APP的特殊的时刻点击按钮产生效果
    /// 如启动缩放动画阶段
    /// </summary>
    public void blocksRaycasts()
    {
        canvasGroup.blocksRaycasts = true;
        blockedRaycast = false;
    }
    /// <summary>
    /// 放开对射线的阻塞
    /// </summary>
    public void unBlocksRaycasts()
    {
        canvasGroup.blocksRaycasts = false;
        blockedRaycast = true;
    }
    /// <summary>
    /// 允许与UI交互，与射线阻塞不同的是射线阻塞对UI不做任何事件的响应了。
    /// </summary>
    public void enableInteract()
    {
        canvasGroup.interactable = true;
    }
    /// <summary>
    /// 不允许与UI交互
    /// </summary>
    public void unableInteract()
    {
        canvasGroup.interactable = false;
    }

    protected override void OnDestroy()
    {
    }
   protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();
        RectTransformDimensionsChange.Invoke();
    }
}
}
