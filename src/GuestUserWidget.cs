/*
 * Guest user variant of the user widget, which maps init, settings, login, logout and user-data
 * requests onto fixed message IDs. Unlike the admin variant it keeps no logged state, so every
 * login call resends its messages.
 */
using ObdaZa;
using UnityEngine;

public class GuestUserWidget : UserWidgetBase
{
    public GuestUserWidget()
    {
        type = UserType.GuestUser;
    }
    public override void init()
    {
        SendMsg(new MessageBase(18107));
        initialized = true;
    }
    public override void UpdateUserSetting(string setting)
    {
        SendMsg(new StringMessage(18116, setting));
    }

    public override void loginlast(string refreshtoken)
    {
        login();
    }
    public override void getToken()
    {
    }
    public override void reqUserInfo()
    {
    }

    public override void login()
    {
        // 15052 goes out before 18110. It is the same ID the WeChat widget sends before it starts
        // its login.
        SendMsg(new MessageBase((ushort)15052));
        SendMsg(new MessageBase(18110));
        Debug.Log("Guest Login");
    }

    public override void logout()
    {
        SendMsg(new MessageBase(18111));
    }
    public override void logup()
    {

    }
    public override void getUserData(System.Action<object[]> onfinish, object userdata)
    {
        EventMessage msg = new EventMessage(18113, onfinish, userdata);
        SendMsg(msg);
    }
}
