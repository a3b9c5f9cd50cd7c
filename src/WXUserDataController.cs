/*
 * Owns the logged-in user's record. It loads the last stored user, saves a fresh login, keeps the
 * only-Wi-Fi setting in PlayerPrefs per user, and shares the record under the "userbean" DataBase
 * key. initUserInfo, run on 18096, registers the settings messages 18075, 18077 and 18078, and
 * 18100 clears the shared record and unregisters them. saveUserInfo, run on 18098, saves the user
 * and queues a head image load whose result comes back on 18104.
 */
using UnityEngine;
using ObdaZa;
using System;

public class WXUserDataController : DataControllerBase
{
    /// <summary>
    /// Holds the current user under the "userbean" key. It is null until a user is loaded or saved,
    /// and null again after 18100.
    /// </summary>
    private DataBase data;
    private UserInfoBean curUserBean;
    void Awake()
    {
        this.msgids = new ushort[] { 18096, 18100, 18101, 18098 , 18102  , 18105,18104 };
        RegisterSelf(this, this.msgids);
        ConvertInstance();
    }

    public override bool HandleMessage(MessageBase msg)
    {

        switch (msg.msgID)
        {
            case 18096:
                initUserInfo();
                break;
            case 18098:
                ObjectMessage _msg = msg as ObjectMessage;
                UserInfoBean _bean = _msg.value as UserInfoBean;
                saveUserInfo(_bean);
                break;
            case 18100:
                this.clearCurUserInfo();
                UnRegisterSelf(this, 18075, 18078, 18077);
                break;
            case 18101:
                break;
            case 18105:
                StringMessage msg105 = msg as StringMessage;
                string _snstr = msg105.value;
                // The string becomes the flag through Convert.ToInt32. It is stored in PlayerPrefs
                // under the unionid followed by ONLYWIFI, the same key that initUserInfo and
                // saveUserInfo read.
                this.curUserBean.isonlywifi =Convert.ToInt32(_snstr);
                Debug.LogWarning("isonleywifi  setting = " + _snstr);
                PlayerPrefs.SetInt(curUserBean.unionid + "ONLYWIFI", curUserBean.isonlywifi);
                break;
            case 18075:
                ObjectMessage msg75 = msg as ObjectMessage;
                PlayerPrefsBean bean = msg75.value as PlayerPrefsBean;
                //切换wifi设置
                Debug.LogWarning("SystemConfigDataSwitch");
                if (bean.Key.Equals("OnlyWiFiDown"))
                {
                    curUserBean.isonlywifi = bean.IntValue;
                    Debug.LogWarning("isonleywifi  setting = " + curUserBean.unionid + "ONLYWIFI");
                    PlayerPrefs.SetInt(curUserBean.unionid + "ONLYWIFI", curUserBean.isonlywifi);
                }
                break;
            case 18104:
                ObjectMessage _sendmObject = msg as ObjectMessage;
                ResloadInfo info = _sendmObject.value as ResloadInfo;
                // Only the texture tagged by CreateUserConfigdataOrder is taken as the head image.
                if (info.Tag.Contains("@userhead"))
                {
                    this.curUserBean.headImgTexture = info.data as Texture2D;
                }
                break;
            case 18102:
                EventMessage eventmsg = msg as EventMessage;
                // Element 0 of the caller's array is replaced by the shared user record, and that
                // array is passed to the callback.
                eventmsg.datas[0] = this.data.Value;
                eventmsg.callback(eventmsg.datas);
                break;
            case 18077:
            case 18078:
                // 18077 and 18078 arrive only while initUserInfo has them registered, and both
                // just send 24003.
                SendMsg(new MessageBase(24003));
                break;
            default:
                break;
        }
        return true;
    }

    void Start()
    {

    }

    void Update()
    {

    }
    
    /// <summary>
    /// 初始化用户信息
    /// 存库中最新的登陆的账户
    /// </summary>
    public void initUserInfo()
    {
        // The 2 matches the type that saveUserInfo stores. The only-Wi-Fi flag defaults to 1 when
        // no preference has been saved.
        this.curUserBean = DBHelper.GetLastUser(2);
        if (this.curUserBean != null)
        {
            Debug.Log("curUserBean != null");
            this.curUserBean.isonlywifi = PlayerPrefs.GetInt(curUserBean.unionid + "ONLYWIFI", 1);
            try
            {
                // lasttime is read as seconds since the Unix epoch. With lasttime 1000, a current
                // time of 5000 and an expiry of 3600, the difference is 4000, and 4000 >= 3600
                // marks the token expired. A lasttime that fails to parse also marks it expired.
                double lasttoken = Double.Parse(this.curUserBean.lasttime);
                if ((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds - lasttoken >= ExtConfig.TOKEN_EXPIRED_TIME)
                {
                    this.curUserBean.tokenexpired = 1;
                }
            }
            catch (Exception)
            {
                this.curUserBean.tokenexpired = 1;
            }
            this.data = new DataBase("userbean", this.curUserBean);
            this.RegisterSelf(this, 18075 , 18078, 18077);
            this.SendMsg(new ObjectMessage(24005, this.curUserBean));
        }
    }

    private void saveUserInfo(UserInfoBean userbean)
    {
        if (this.curUserBean == null)
            this.curUserBean = new UserInfoBean();
        // The refresh token and its timestamp are replaced together, and only when a new refresh
        // token is given, so a save without one keeps the old pair.
        if (!string.IsNullOrEmpty(userbean.refreshtoken))
        {
            this.curUserBean.refreshtoken = userbean.refreshtoken;
            this.curUserBean.lasttime = userbean.lasttime;
        }
        this.curUserBean.username = userbean.username;
        this.curUserBean.unionid = userbean.unionid;
        this.curUserBean.headimgurl = userbean.headimgurl;

        this.curUserBean.Country = userbean.Country;
        this.curUserBean.Sex = userbean.Sex;
        this.curUserBean.Province = userbean.Province;
        //存库时设置为用户最新的用户名
        this.curUserBean.lastuser = 1;
        // Each save also clears the expired flag and sets type 2, the value initUserInfo's lookup
        // asks for.
        this.curUserBean.tokenexpired = 0;
        this.curUserBean.type = 2;
        this.curUserBean.Privilege = userbean.Privilege;

        this.curUserBean.isonlywifi = PlayerPrefs.GetInt(curUserBean.unionid + "ONLYWIFI", 1);
        // Sets the value on the existing holder, or creates a holder when there is none, as after
        // 18100.
        if (this.data != null)
            this.data.Value = this.curUserBean;
        else
            this.data = new DataBase("userbean", this.curUserBean);

        DBHelper.CreateUserinfo(this.curUserBean);
        this.CreateUserConfigdataOrder(this.curUserBean);
    }

    public void clearCurUserInfo()
    {
        // Clears the value before dropping the holder; curUserBean itself stays set.
        if (this.data == null)
            return;
        this.data.Value = null;
        this.data = null;
    }

    //加载完登陆信息之后，更新用户Data文件的请求
    private ResLoadOrder CreateUserConfigdataOrder(UserInfoBean bean)
    {
        Debug.Log("CreateUserConfigdataOrder");
        Debug.Log("CreateUserConfigdataOrder\n bean.Headimgurl=" + bean.headimgurl);
        ResLoadOrder _resOrder = new ResLoadOrder();
        // The order's CreatorID is the GameObject name plus @icon. Its single texture request has
        // @userhead appended to its tag, which 18104 checks for. Updates go to 18104 and 15056,
        // and the order is sent on 18024.
        _resOrder.CreatorID = this.gameObject.name+"@icon";

        ResloadInfo _resinfo = new ResloadInfo();
        _resinfo.path = bean.headimgurl;
        _resinfo.Tag += "@userhead";
        _resinfo.type = InfoType.TextureInfo;
        _resOrder.needhandleRes.Add(_resinfo);

        _resOrder.autoAssignTask = true;
        _resOrder.autoStartTask = true;

        _resOrder.updateOrderTargetMsgID.Add(18104);
        _resOrder.updateOrderTargetMsgID.Add(15056);

        ObjectMessage _msg = new ObjectMessage(18024, _resOrder);
        SendMsg(_msg);
        return _resOrder;
    }

    
    
}
