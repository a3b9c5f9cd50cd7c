/*
 * Drives the main menu's user area. At start it reads the stored user record and shows either the
 * user name and head image or a login prompt, then wires the logout, help, QA and version buttons.
 * A missing head image is requested through a resource load order whose result comes back as
 * message 15056, and HandleMessage places it in the title. Messages 15057 and 15058 switch the
 * title back to the login prompt or mark the version button as having an update. Logout and the
 * update prompt both use a MsgTransction whose check step sets allow to false and sends a
 * confirmation tip that carries the follow-up messages as its yes-messages.
 */
using System;
using DG.Tweening;
using ObdaZa;
using SimpleSQL;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MenuUI: UIControllerBase
{

  
    private string setting;

    void Awake()
    {
        setting = string.Empty;
        // Registering in Awake, before Start calls init, means the ids are in place before init
        // can request the avatar that returns as 15056.
        msgids = new ushort[] { 15056, 15058, 15057 };
        RegisterSelf(this, msgids);
    }
    void Start()
    {
        init();
    }

    void init()
    {
        // Without a stored user record init returns here, so none of the buttons below get
        // listeners and the help button is never hidden.
        var db=new ObdaZa.DataBase("userbean");
        if(db.Value == null)
            return ;
       
        var ub = db.Value as UserInfoBean;
        GetUI("content/userdomain/LogoutButton").GetComponent<Button>().onClick.AddListener(logout);
        
      
        // A tokenexpired value of 0 is treated as a valid login; any other value shows the login
        // prompt instead.
        if (ub.tokenexpired == 0)
        {
            GetUI("title/username").GetComponent<Text>().text = ub.username;
            if (ub.headImgTexture != null) //判断贴图是否已存在
            {
                GetUI("title/userimg/img").GetComponent<RawImage>().texture = ub.headImgTexture as Texture2D;
            }
            else
            {
                // With no cached texture the head image is loaded from headimgurl, and the title
                // image keeps its current texture until 15056 delivers the new one.
                CreateUserConfigdataOrder(ub);
            }
        }
        else
        {
         
            GetUI("title/username").GetComponent<Text>().text = "点击登录";
            // Tapping the prompt sends 18033 and then 24006, in that order; the same pair is wired
            // again in HandleMessage for 15057 and 15056.
            GetUI("title/username").GetComponent<Button>().onClick.AddListener(() =>
            {
                SendMsg(new MessageBase(18033));
                SendMsg(new MessageBase(24006));
            });
        }

        // PlayerPrefs.GetString returns an empty string for a missing key, so the label then shows
        // only the prefix.
        GetUI("buttom/versionButton").GetComponentInChildren<Text>().text = string.Format("版本号:{0}", PlayerPrefs.GetString("version"));
       
        
          
         Button helpbtn = transform.Find("content/userdomain/helpButton").GetComponent<Button>(); 
         helpbtn.onClick.AddListener((() =>
         {
             SendMsg(new MessageBase(15074));
         }));

        Button qabtn =transform.Find("content/userdomain/QAButton").GetComponent<Button>(); 
        qabtn.onClick.AddListener((() =>
        {
            // 15069 is the id that QAPanelUI opens its panel on.
            SendMsg(new MessageBase(15069));
        }));
        
        // The help button is hidden only when both the channel id and the user type equal 1.
        if (ExtConfig.channelid==1 && ub.type==1)
        {  
            transform.Find("content/userdomain/helpButton").gameObject.SetActive(false);
        }
    }

    void logout()
    {
        MsgTransction trans=new MsgTransction();
        trans.AddMessage(new MessageBase(24006));
        trans.onCheck += ()=>
        {
          
            // In the check step allow is set to false, and the queued 24006 is copied into the
            // tip's yes-messages before the tip is sent as 15004.
            trans.allow = false;
            TipsBean tipbean=new TipsBean();
            tipbean.buttonNames=new string[]{"切换","取消"};
            tipbean.title="确认切换？";
            tipbean.message="切换帐号会结束子应用的下载";
            tipbean.yesmsgs = trans.messageQueen.ToArray();
            SendMsg(new ObjectMessage(15004,tipbean));
        };
        trans.Start();
    }
    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
          
        
            case 15058: //显示有更新
                ObjectMessage omss = msg as ObjectMessage;
                var info = omss.value as AppConfigInfo;
                // Each 15058 shows the tip marker on the version button and adds a click listener
                // that builds the update prompt from this message's AppConfigInfo.
                MsgUIBehaviour btn= GetUI("buttom/versionButton") ;
                
                btn.transform.Find("tip").gameObject.SetActive(true);
                btn.GetComponent<Button>().onClick.AddListener((() =>
                {
                   
                    MsgTransction trans=new MsgTransction();
                    trans.AddMessage(new MessageBase(24006));
                    trans.onCheck += ()=>
                    {
                      
                        trans.allow = false;
                        TipsBean tipbean=new TipsBean();
                        tipbean.buttonNames=new string[]{"现在更新","以后再说"};
                        tipbean.title="版本更新";
                        // Example: Version "2.1" and DownSize "30M" give "版本更新  2.1     大小  30M",
                        // then a newline and the instruction text.
                        tipbean.message=string.Concat("版本更新  ",info.Version,"     大小  ",info.DownSize,"\n",info.instruction);
                        // Here the yes-message is 30024, not the transaction's own queued 24006.
                        tipbean.yesmsgs = new MessageBase[1] { new MessageBase(30024) };
                        SendMsg(new ObjectMessage(15004,tipbean));
                    };
                    trans.Start();
                    
                }));

                // 30025 is sent as soon as 15058 is handled, not when the button is clicked.
                SendMsg(new MessageBase(30025));
                break;
            case 15057: //账户数据过期。需要重新登录
              
                GetUI("title/username").GetComponent<Text>().text = "点击登录";
                GetUI("title/username").GetComponent<Button>().onClick.AddListener(() =>
                {   
                   
                    SendMsg(new MessageBase(18033));
                    SendMsg(new MessageBase(24006));
                    
                });
                break;
          
          case 15056: //更新头像图片
          {
              var objmsg = msg as ObjectMessage;
              var resinfo = objmsg.value as ResloadInfo;
              var tex = resinfo.data as Texture2D;

              // The login listeners are removed first, so a valid token leaves the title with no
              // click action; an expired token gets the login listener added back below.
              GetUI("title/username").GetComponent<Button>().onClick.RemoveAllListeners();
              var db=new ObdaZa.DataBase("userbean");
              // With no stored user record the handler stops here, after the title's listeners
              // have already been removed.
              if(db.Value == null)
                  return true;
       
              var ub = db.Value as UserInfoBean;
              if (ub.tokenexpired == 0)
              {
                  GetUI("title/username").GetComponent<Text>().text = ub.username;
                  // The downloaded texture is shown only while the token is still valid.
                  GetUI("title/userimg/img").GetComponent<RawImage>().texture =tex;
              }
              else
              {
                  GetUI("title/username").GetComponent<Text>().text = "点击登录";
                  GetUI("title/username").GetComponent<Button>().onClick.AddListener(() =>
                  {
                      SendMsg(new MessageBase(18033));
                      SendMsg(new MessageBase(24006));
                  });
              }
          }
          break;
           
          
                

        }
        return true;
    }

    ResLoadOrder CreateUserConfigdataOrder(UserInfoBean bean)
    {
        Debug.Log("CreateUserConfigdataOrder\n bean.Headimgurl=" + bean.headimgurl);
        var ro = new ResLoadOrder();
        // Tag is appended with +=, so "@userhead" is added to whatever value ResloadInfo starts
        // with.
        ro.CreatorID = gameObject.name + "@icon";
        ResloadInfo ri = new ResloadInfo();
        ri.path = bean.headimgurl;
        ri.Tag += "@userhead";
        ri.type = InfoType.TextureInfo;
        ro.needhandleRes.Add(ri);
        // The order is set to assign and start itself, and its updates are addressed to 15056,
        // which this class handles; 18024 hands the order on for loading.
        ro.autoAssignTask = true;
        ro.autoStartTask = true;
        ro.updateOrderTargetMsgID.Add(15056);

        var msg = new ObjectMessage(18024, ro);
        SendMsg(msg);
        return ro;
    }

    void Update()
    {
    }
}
