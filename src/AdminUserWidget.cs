/*
 * Admin user variant of the user widget: init, setting updates, login, logout and user-data
 * requests each become one message with a fixed ID. Login is guarded by the inherited logged flag.
 */
using ObdaZa;
using UnityEngine;

public class AdminUserWidget : UserWidgetBase
{
    public AdminUserWidget()
    {
        type =UserType.AdminUser;
    }
    public override void init()
    {
        SendMsg(new MessageBase(18118));
        initialized = true;
    }
    public override void UpdateUserSetting(string setting)
    {
        SendMsg(new StringMessage(18126,setting));
    }
    public override void getToken()
    {
    }
    public override void reqUserInfo()
    {
    }

    /// <summary>
    /// The refresh token is ignored, so restoring a previous session is the same as a fresh login.
    /// </summary>
    public override void loginlast(string refreshtoken)
    {
        login();
    }

    public override void login()
    {
        // After the first login only a logout, which resets logged to 0, lets the next login send
        // 18121 again.
        if (logged==1)
        {
            return;
        }
        logged = 1;
        SendMsg(new MessageBase(18121));
        Debug.Log("Admin Login");
    }

    public override void logout()
    {
        logged = 0;
        SendMsg(new MessageBase(18122));
    }
    public override void logup()
    {

    }
    public override void getUserData(System.Action<object[]> onfinish,object userdata)
    {
        var msg = new EventMessage(18124, onfinish, userdata);
        SendMsg(msg);
    }
}
