/*
 * Central dispatcher for user accounts: it registers for the 2400x messages and routes each one to
 * the user widget of a type. On 24001 the channel ID decides which widgets exist and which user
 * types are stored under usertypelist. userType holds the logged-in type, with -999 meaning none.
 * 24004 logs in only while no type is set, 24005 restores a saved user, 24006 logs out and
 * switches scene, and 24008 records a completed login.
 */
using ObdaZa;
using UnityEngine;

public class UserInfoController : UserControllerBase
{
    bool initialized = false;
    /// <summary>
    /// -999 marks no logged-in user. 24003 and 24006 pass userType to GetUserWidget as it stands.
    /// </summary>
    private int userType=-999;


    private void Awake()
    {
        msgids = new ushort[]
            {
            24001,24002,24008,24004,24006,24007,24009,24005,24003
        };
        name = "UserInfoController";
        RegisterSelf(this, msgids);
        ConvertInstance();
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case 24001:
                init();
                break;
            case 24002:
                IntegerMessage im = (IntegerMessage)msg;
                UserWidgetBase userB = GetUserWidget(im.value);
                userB.getToken();
                break;
            case 24003:
                GetUserWidget(userType).reqUserInfo();
                break;
            case 24004:
                // A login request is ignored once a user type is set, so a second 24004 before
                // logout does nothing.
                if (userType == -999)
                {
                    IntegerMessage im1 = (IntegerMessage)msg;
                    UserWidgetBase userB1 = GetUserWidget(im1.value);
                    userB1.login();
                }
                break;
            case 24005://最后尝试登陆
                ObjectMessage om1 = (ObjectMessage)msg;
                var ufb = (UserInfoBean)om1.value;
                UserWidgetBase userB11 = GetUserWidget(ufb.type);
                userB11.loginlast(ufb.refreshtoken);
                // userType is set as soon as loginlast has been started, before any of its network
                // replies arrive.
                userType = ufb.type;
                break;
            case 24006:
                UserWidgetBase userB2 = GetUserWidget(userType);
                userB2.logout();
                // Resetting to -999 lets the next 24004 log in again.
                userType = -999;
                SendMsg(new ObjectMessage(27014, new SceneBean("mainSceneugui", SceneType.inbulid)));//切换场景
                break;
            case 24007:
                IntegerMessage im3 = (IntegerMessage)msg;
                UserWidgetBase userB3 = GetUserWidget(im3.value);
                userB3.logup();
                break;
            case 24009:
                EventMessage eve = (EventMessage)msg;
                // Answers a query by calling the sender's callback with the current type as its
                // only element.
                eve.callback(new object[] { userType });
                break;
            case 24008:
                handleData(msg);
                break;
        }
        return true;
    }

    void init()
    {
        var nconfig = ExtConfig.channelid;
        DataBase db = null;
        switch (nconfig)
        {
            // Channel -1 logs the admin in at once and stores a one-element array holding the
            // default UserType value.
            case -1:
                var admin1 = CreateUserWidget(UserType.AdminUser);
                admin1.login();//登录管理员账户
                db = new DataBase("usertypelist",new UserType[1]);
                break;
            case 0:
                CreateUserWidget(UserType.GuestUser);
                // Channel 0 creates three widgets but lists only admin and guest. WXUserWidget
                // adds the third-party type to the list once it learns WeChat is installed.
                CreateUserWidget(UserType.ThirdPartyUser);
                CreateUserWidget(UserType.AdminUser);
                db = new DataBase("usertypelist", new UserType[] { UserType.AdminUser, UserType.GuestUser});
                break;
            case 1:
                CreateUserWidget(UserType.GuestUser);
                CreateUserWidget(UserType.ThirdPartyUser);
                db = new DataBase("usertypelist", new UserType[] { UserType.GuestUser });
                break;
            case 2:
                CreateUserWidget(UserType.GuestUser);
                db = new DataBase("usertypelist", new UserType[] { UserType.GuestUser });
                break;
            case 3:
                CreateUserWidget(UserType.ThirdPartyUser);
                db = new DataBase("usertypelist", new UserType[] { UserType.ThirdPartyUser });
                break;
        }

    }
    /// <summary>
    /// 获得微信登录请求Code
    /// </summary>
    /// <param name="code"></param>
    public void receiveWXCode(string code)
    {
        // Casts the third-party widget to WXUserWidget, which is what the factory builds for
        // ThirdPartyUser.
        WXUserWidget wxuser = (WXUserWidget)GetUserWidget((int)UserType.ThirdPartyUser);
        wxuser.receiveCode(code);
    }

    void handleData(MessageBase msg)
    {
        ContextMessage cm = (ContextMessage)msg;
        // 24008 wraps another message, and only a wrapped 24004 is acted on. Its value becomes the
        // new user type, and 27018 is sent.
        switch (cm.value.msgID)
        {
            case 24004:
                Debug.Log("login");
                userType = ((IntegerMessage)cm.value).value;
                SendMsg(new MessageBase(27018));
                break;
        }
    }
}
