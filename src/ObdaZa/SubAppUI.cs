/*
 * Manages the shelf grid of sub-app tiles. Each UPDATE_ADD_SUBAPP message creates or updates a
 * tile keyed by appid. Pulling the list down past a threshold plays a refresh animation and asks
 * for the list again, except while delete mode, switched by two messages, is on. Layout messages
 * toggle the grid between left-aligned with padding and centred. An error message opens a panel
 * whose button either opens the network settings or requests the list again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;
namespace ObdaZa{

public class SubAppUI : UIControllerBase , IEndDragHandler , IPointerClickHandler {

    ScrollRect view;
    Animator refreshanim;
    GridLayoutGroup grid;
    bool isdelmodel = false; 
    /// <summary>
    /// One tile per appid. Its count decides whether pull-to-refresh is allowed and which grid
    /// layout is used.
    /// </summary>
    Dictionary<string,GameObject> cloudsubapps = new Dictionary<string, GameObject>();

    void Awake(){
        this.msgids = new ushort [] {MessageID.UPDATE_ADD_SUBAPP,MessageID.PANELACTION_ENTEASYMODEL,MessageID.PANELACTION_LEAVEEASYMODEL,
            MessageID.PANEL_SELETYPE_UPDATE,MessageID.SUBAPP_REFRESH,MessageID.SUBAPP_UIINITED,MessageID.SUBAPP_UIUPDATED,MessageID.SUBAPP_UIUNFEPARED};
        RegisterSelf(this,msgids);
        view = this.GetComponent<ScrollRect>();
        grid = view.content.GetComponent<GridLayoutGroup>();
    }

    void Start(){
        refreshanim = this.GetUI("refreshport").GetComponentInChildren<Animator>();
        initcustomtips();
        // The shelf starts with the stored sub-apps, then asks the server for the user's list.
        SendMsg(new MessageBase(18082));
        SendMsg(new MessageBase(MessageID.COMMAND_GET_SUBAPPLIST));
        if(!Config.ISIPHONEX){
            // Cells are enlarged by 1.2 on devices other than ISIPHONEX.
            grid.cellSize = grid.cellSize * 1.2f;
        }
    }

    public void OnEndDrag (PointerEventData data)
    {
        if(!isdelmodel)
            refresh();
    }

    public void OnPointerClick (PointerEventData data)
    {

    }

    public override bool HandleMessage (MessageBase msg)
    {
        switch (msg.msgID) {
        case MessageID.UPDATE_ADD_SUBAPP:
            {
                if(refreshanim != null){
                    // A tile arriving during a refresh ends the refresh animation early.
                    if(refreshanim.GetCurrentAnimatorStateInfo(0).IsName("refresh")){
                        refreshfinish();
                    }
                }

                ObjectMessage om = msg as ObjectMessage;
                SubAppBean b = om.value as SubAppBean;
                createSubApp(b);
            }
            break;
        case MessageID.PANELACTION_ENTEASYMODEL:
            isdelmodel = true;
            break;
        case MessageID.PANELACTION_LEAVEEASYMODEL:
            isdelmodel = false;
            break;
        case MessageID.PANEL_SELETYPE_UPDATE:
            grid.childAlignment = TextAnchor.UpperLeft;
            grid.padding.left = 56;
            break;
        case MessageID.SUBAPP_REFRESH:
            grid.childAlignment = TextAnchor.UpperCenter;
            grid.padding.left = 0;
            break;
        case MessageID.SUBAPP_UIUNFEPARED:
            {
                // With no network, the button first opens the system network settings, then
                // restores the default refresh action. RemoveAllListeners keeps the handlers from
                // piling up when this message repeats.
                this.GetUI("Viewport/error").open();
                if(Config.getNetState() == Config.NOT_NETWORK_REACHABLE){
                    this.GetUI("Viewport/error/errormsg").GetComponent<Text>().text = TipString.errors.WIFI_OPEN_DATASTREAM;
                    this.GetUI("Viewport/error/Button").GetComponentInChildren<Text>().text = "设置";
                    Button bottom = this.GetUI("Viewport/error/Button").GetComponent<Button>();
                    bottom.onClick.RemoveAllListeners();
                    bottom.onClick.AddListener(()=>{
                        AndroidHelper.OpenNetSetting();
                        initcustomtips();
                    });
                }else{
                    initcustomtips();
                }
            }
            break;
        default:
            break;
        }
        return true;
    }

    /// <summary>
    /// Resets the error panel to its default text and a button that hides the panel and requests
    /// the sub-app list again.
    /// </summary>
    void initcustomtips(){
        this.GetUI("Viewport/error/errormsg").GetComponent<Text>().text = TipString.errors.GETSUBAPP_ERROR;
        this.GetUI("Viewport/error/Button").GetComponentInChildren<Text>().text = "刷新";
        Button bottom = this.GetUI("Viewport/error/Button").GetComponent<Button>();
        bottom.onClick.RemoveAllListeners();
        bottom.onClick.AddListener(()=>{
            this.GetUI("Viewport/error").close();
            SendMsg(new MessageBase(MessageID.COMMAND_GET_SUBAPPLIST));
        });
    }

    void refresh(){
        //当子应用为0时不能刷新
        if(cloudsubapps.Count == 0)
            return;
        
        // A refresh starts only when the content has been pulled below y -200 (for example -260)
        // and the refresh animation is not already playing. The content is then pinned at -200
        // while the animation runs.
        if(view.content.GetComponent<RectTransform>().localPosition.y < -200){
            if(!refreshanim.GetCurrentAnimatorStateInfo(0).IsName("refresh")) {
                RectTransform cloudgrid = view.content;
                Vector3 pos = cloudgrid.GetComponent<RectTransform>().localPosition;
                Debug.Log("refresh");
                this.GetUI("refreshport").show();
                refreshanim.Play("refresh");
                cloudgrid.GetComponent<RectTransform>().localPosition = new Vector3(pos.x,-200,pos.z);
                view.StopMovement();
                // The list request goes out after 0.01 s.
                SenseBehaviourHandler.Instance.delaySec(0.01f, ()=>{
                    SendMsg(new MessageBase(MessageID.COMMAND_GET_SUBAPPLIST));
                });

                // Fallback that stops the animation after 10 s if no tile arrives; refreshfinish
                // checks the animator state, so it does nothing if a tile already ended the
                // refresh.
                SenseBehaviourHandler.Instance.delaySec(10, ()=>{
                    refreshfinish();
                });
            }
        }
    }

    /// <summary>
    /// Acts only while the refresh animation is playing: it hides the indicator, returns to idle,
    /// puts the content back at y 0 and makes scrolling elastic.
    /// </summary>
    void refreshfinish(){
        if(refreshanim.GetCurrentAnimatorStateInfo(0).IsName("refresh")) {
            this.GetUI("refreshport").hide();
            refreshanim.Play("idle");
            RectTransform cloudgrid = view.content;
            Vector3 pos = cloudgrid.GetComponent<RectTransform>().localPosition;
            cloudgrid.GetComponent<RectTransform>().localPosition = new Vector3(pos.x,0,pos.z);
            view.movementType = ScrollRect.MovementType.Elastic;
        }
    }

    void createSubApp(SubAppBean bean){
        RectTransform cloudgrid = view.content;
        GameObject g = null;
        Debug.Log("cloudgrid.type = " + cloudgrid.name);
        // A tile is instantiated when the appid is unknown or its GameObject has been destroyed,
        // since a destroyed Unity object compares equal to null.
        if(!cloudsubapps.ContainsKey(bean.appid) || cloudsubapps[bean.appid] == null){
            g = GameObject.Instantiate(Resources.Load("Prefabs/controllers/UI/subappui") as GameObject,cloudgrid.transform);
            cloudsubapps[bean.appid] = g;
            Debug.Log("Create SubAppUI" + bean.appid);
        }

        // A single tile is left-aligned with 56 padding; two or more are centred without padding.
        if(cloudsubapps.Count == 1){
            grid.padding.left = 56;
            grid.childAlignment = TextAnchor.UpperLeft;
        }else{
            grid.padding.left = 0;
            grid.childAlignment = TextAnchor.UpperCenter;
        }
        // The bean is assigned on every call, so repeated messages for the same appid update the
        // existing tile instead of creating another.
        cloudsubapps[bean.appid].GetComponent<SubAppMsgUI>().data = bean;
    }

    public override int MessagePriority(){
        return base.MessagePriority ();
    }

}

}
