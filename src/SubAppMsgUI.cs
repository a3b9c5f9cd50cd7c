/*
 * Controls one sub-app tile in the menu. It holds the tile's SubAppBean and UI parts, turns clicks
 * on the icon and on the delete button into messages, and keeps its name, data and icon in step
 * with database updates for its own appid. The tile's states (init, local, cloud, update,
 * download, decompress, error and delete) are objects in an FSMSystem built in Start; ChangeState
 * performs a transition by id, and Update calls Reason and then Act on the current state every
 * frame. Deleting goes through a MsgTransction whose check step shows a confirmation tip, and
 * DestorySelf unregisters the tile, releases the FSM and destroys the tile.
 */
using SimpleSQL;
using ObdaZa;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class SubAppMsgUI : UIControllerBase, IPointerDownHandler,IPointerUpHandler,IPointerExitHandler  
{
    //子应用的数据
    public SubAppBean data;
    
    //下载UI
    public CustomUIBehaviour downmodel;

    //删除UI
    public CustomUIBehaviour delmodel;
    
    //图标
    public GameObject icon;
    //点击状态的按钮
    public Button button;
    
    //下载进度条
    public Image progressBar;
    
    //解压UI
    public CustomUIBehaviour decompressmodel;

    //错误UI
    public CustomUIBehaviour errormodel;
    
    //下载文件大小
    public Text ziptotalsize;
    //当前下载大小
    public Text curzipsize;
    //子应用名字
    public Text nametext;
    
    //子应用的用户资源
    public PacketResConfig resconfig;
    
    /// <summary>
    /// Created in initFSM during Start; ChangeState and getCurState depend on it and must not be
    /// called before Start has run.
    /// </summary>
    private FSMSystem fsm;

    /// <summary>
    /// curtime holds the Time.time of the first pointer-down in a press.
    /// </summary>
    public float curtime;
    /// <summary>
    /// pressed stays true from pointer-down until pointer-up or pointer-exit.
    /// </summary>
    public bool pressed = false;

    void Awake()
    {
        // SUBAPP_TAG_UPDATED and 15040 carry a bean for some appid, so each tile filters by appid
        // in HandleMessage.
        msgids = new ushort[3] { 15037,MessageID.SUBAPP_TAG_UPDATED,15040};
        RegisterSelf(this, msgids);
    }

    void Start()
    {
        ///点击图标跳转到主场景
       button.onClick.AddListener(() =>
       {
           // The click sends 15039 first and then 15044 with this tile's data.
           SendMsg(new MessageBase(15039));
           SendMsg(new ObjectMessage(15044,data));
       });
        ///点击删除按钮卸载子应用
        delmodel.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            deleteSubApp();
        });
      
       
        
        // data and icon must be assigned before Start, because the icon's current texture is
        // written into data here.
        data.iconTexture = icon.GetComponent<RawImage>().texture as Texture2D;

       

        initFSM();

    }

 

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case 15037:  //执行下载
              ChangeState(SubAppUITranID.download);
                break;
            case 15038:  //触发删除
                ChangeState(SubAppUITranID.delete);
                break;
            case 15039:  //触发再打开
                ChangeState(SubAppUITranID.local);
                break;
            case MessageID.SUBAPP_TAG_UPDATED:  //子应用数据库更新同步
                ObjectMessage oup1 = msg as ObjectMessage;
                SubAppBean cloudbean = oup1.value as SubAppBean;
                // A bean for a different appid is ignored, so only the matching tile updates.
                if (cloudbean.appid != data.appid)
                {
                    return true;
                }

                nametext.text = cloudbean.name;
                // The stored bean is replaced by the incoming one rather than merged with it.
                data = cloudbean;
                break;
            case 15040:  //子应用数据库图片更新
                ObjectMessage oup2 = msg as ObjectMessage;
                SubAppBean ubean = oup2.value as SubAppBean;

                if ((data.appid != ubean.appid))
                {
                    return true;
                }
                // As above, the whole bean is replaced; the icon is then refreshed from the new
                // bean's texture.
                data = ubean;
                Texture2D iconTexture =ubean.iconTexture;
                RefreshRawImageTexture(icon.GetComponent<RawImage>(),iconTexture);
                break;
        }

        return true;
    }

    void initFSM()
    {
        //初始化状态
        fsm = new FSMSystem();
        // Every state is constructed with this tile.
        SubAppUIInitState stateInit = new SubAppUIInitState(this);
        SubAppUILocalState stateLocal = new SubAppUILocalState(this);
        SubAppUICloudState stateCloud = new SubAppUICloudState(this);
        SubAppUIUpdateState stateUpdate = new SubAppUIUpdateState(this);
        SubAppUIDownState stateDown = new SubAppUIDownState(this);
        SubAppUIZipState stateZip = new SubAppUIZipState(this);
        SubAppUIErrorState stateError = new SubAppUIErrorState(this);
        SubAppUIDelState stateDel= new SubAppUIDelState(this);
        
        
        // Each AddTransition maps a transition id to the state it leads to from this state; for
        // example, from init a decompress transition leads to the Zip state.
        stateInit.AddTransition((ushort)SubAppUITranID.init, (ushort)SubAppUIID.init);
        stateInit.AddTransition((ushort)SubAppUITranID.cloud, (ushort)SubAppUIID.cloud);
        stateInit.AddTransition((ushort)SubAppUITranID.download, (ushort)SubAppUIID.download);
        stateInit.AddTransition((ushort)SubAppUITranID.update, (ushort)SubAppUIID.update);
        stateInit.AddTransition((ushort)SubAppUITranID.error, (ushort)SubAppUIID.error);
        stateInit.AddTransition((ushort)SubAppUITranID.local, (ushort)SubAppUIID.local);
        stateInit.AddTransition((ushort)SubAppUITranID.decompress, SubAppUIStateID.Zip);
        
        stateLocal.AddTransition((ushort)SubAppUITranID.update, (ushort)SubAppUIID.update);
        stateLocal.AddTransition((ushort)SubAppUITranID.init, (ushort)SubAppUIID.init);
        stateLocal.AddTransition((ushort)SubAppUITranID.delete, (ushort)SubAppUIID.del);
        stateLocal.AddTransition((ushort)SubAppUITranID.cloud, (ushort)SubAppUIID.cloud);

        //状态 删除 
        stateDel.AddTransition((ushort)SubAppUITranID.init, (ushort)SubAppUIID.init);
        stateDel.AddTransition((ushort)SubAppUITranID.cloud, (ushort)SubAppUIID.cloud);
        stateDel.AddTransition((ushort)SubAppUITranID.local, (ushort)SubAppUIID.local);
        
        
        // The cloud state has only the download transition registered.
        stateCloud.AddTransition((ushort)SubAppUITranID.download, (ushort)SubAppUIID.download);
        
        stateDown.AddTransition((ushort)SubAppUITranID.cloud, (ushort)SubAppUIID.cloud);
        stateDown.AddTransition((ushort)SubAppUITranID.init, (ushort)SubAppUIID.init);
        stateDown.AddTransition((ushort)SubAppUITranID.error, (ushort)SubAppUIID.error);
        stateDown.AddTransition((ushort)SubAppUITranID.local, (ushort)SubAppUIID.local);
        stateDown.AddTransition((ushort)SubAppUITranID.decompress, SubAppUIStateID.Zip);

      
        
        stateUpdate.AddTransition((ushort)SubAppUITranID.cloud, (ushort)SubAppUIID.cloud);
        stateUpdate.AddTransition((ushort)SubAppUITranID.download, (ushort)SubAppUIID.download);
        stateUpdate.AddTransition((ushort)SubAppUITranID.init, (ushort)SubAppUIID.init);
        stateUpdate.AddTransition((ushort)SubAppUITranID.delete, (ushort)SubAppUIID.del);
        stateUpdate.AddTransition((ushort)SubAppUITranID.local, (ushort)SubAppUIID.local);
        
        stateZip.AddTransition((ushort)SubAppUITranID.cloud, (ushort)SubAppUIID.cloud);
        stateZip.AddTransition((ushort)SubAppUITranID.init, (ushort)SubAppUIID.init);
        stateZip.AddTransition((ushort)SubAppUITranID.local, (ushort)SubAppUIID.local);
        stateZip.AddTransition((ushort)SubAppUITranID.error, (ushort)SubAppUIID.error);
       
      
        
        
        
        
        stateError.AddTransition((ushort)SubAppUITranID.update, (ushort)SubAppUIID.update);
        stateError.AddTransition((ushort)SubAppUITranID.init, (ushort)SubAppUIID.init);
        // The error state also lists error itself as a target.
        stateError.AddTransition((ushort)SubAppUITranID.error, (ushort)SubAppUIID.error);
        stateError.AddTransition((ushort)SubAppUITranID.download, (ushort)SubAppUIID.download);
        stateError.AddTransition((ushort)SubAppUITranID.local, (ushort)SubAppUIID.local);
        stateError.AddTransition((ushort)SubAppUITranID.cloud, (ushort)SubAppUIID.cloud);
        stateError.AddTransition((ushort)SubAppUITranID.decompress, SubAppUIStateID.Zip);

        // All eight states go to the FSM in one call, with init first.
        RegisterState(stateInit, stateLocal, stateZip, stateCloud, stateUpdate, stateDown, stateError,stateDel);
    }

    public  void deleteSubApp()
    {
        // Without data nothing is queued and no tip is shown.
        if (data == null)
        {
            Debug.LogError("This SubAppbean is null");
            return;
        }

        MsgTransction trans=new MsgTransction();
        // All three messages carry the appid and become the tip's yes-messages in this order:
        // COMMAND_REMOVE_LOCALSUBAPP, 6022, 18021.
        trans.AddMessage(new StringMessage(MessageID.COMMAND_REMOVE_LOCALSUBAPP, data.appid),new StringMessage(6022,data.appid), new StringMessage(18021, data.appid));
        trans.onCheck += ()=>
        {trans.allow=false;
            TipsBean bean=new TipsBean();
            bean.buttonNames = new string[2] {"删除", "取消"};
            bean.title="卸载子应用？";
            bean.message="卸载的子应用可以重新下载";
            bean.yesmsgs = trans.messageQueen.ToArray();
            SendMsg(new ObjectMessage(15004,bean));
            
        };
        trans.Start();
    }

    public void DestorySelf()
    {
        Debug.Log("DestorySelf");
        data = null;
        // Unregistering must happen before msgids is set to null, since the same array is passed
        // to UnRegisterSelf.
        UnRegisterSelf(this, msgids);
        msgids = null;
        fsm.release();
        Destroy(gameObject);
    }

    public void OnPointerDown(PointerEventData data)
    {
        // Repeated pointer-downs within one press keep the time of the first one.
        if (!pressed)
        {
           
            curtime=Time.time;
        }
        pressed = true;
    }

    public void OnPointerUp(PointerEventData data)
    {
        OnReleased();
    }
    public void OnPointerExit(PointerEventData data)
    {
        OnReleased();
    }

    public void OnReleased()
    {
        pressed = false;
       
    }

    public void RegisterState(params FSMStateBase[] states)
    {
        fsm.AddState(states);
    }

    public void ChangeState(SubAppUITranID tranID)
    {
        fsm.PerformTransition((ushort)tranID);
    }

    public ushort getCurState()
    {
        return fsm.CurrentStateID;
    }
    void Update()
    {
        // CurrentState is read again after Reason, so if Reason changes the state, Act runs on the
        // new state.
        fsm.CurrentState.Reason();
        fsm.CurrentState.Act();
    }
}
