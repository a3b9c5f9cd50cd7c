/*
 * Third-party login widget built on the Android WeChat bridge. init registers the app, sends 18096
 * and asks whether WeChat is installed; that answer, like every login result, comes back as a
 * string through receiveCode. An auth code starts RequsetWX, which trades the code for tokens,
 * fetches the profile, stores it through saveUserinfo as 18098 and reports login as 24004 inside
 * 24008. loglastWX restores a session from a saved refresh token, and reqUserInfo repeats that
 * refresh later. refreshtoken is the state all these paths share and update.
 */
using DG.Tweening;
using ObdaZa;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class WXUserWidget : UserWidgetBase
{
    /// <summary>
    /// Only receiveCode sets this, so login does nothing until an INSTALL answer has arrived.
    /// </summary>
    bool isinstalled = false;//判断微信是否安装
    string wxcode = "YOUR_WX_CODE";
    string tokenrefresh = "YOUR_WX_REFRESH_TOKEN";
    string refreshtoken = string.Empty;
    string tokenReqtime = String.Empty;
    public WXUserWidget()
    {
        type = UserType.ThirdPartyUser;
    }
    public override void init()
    {
        initWeChatLogin();
        SendMsg(new MessageBase((ushort)18096));
        isInstallWeChat();
        initialized = true;
    }

    public override void loginlast(string refreshtoken)
    {
        loglastWX(refreshtoken);
    }
    /// <summary>
    /// 刷新微信服务器的token
    /// </summary>
    public override void getToken()
    {
        // Exchanges the stored wxcode for tokens. Each returned refresh token is written both into
        // this widget and into the user record obtained through 18102.
        SendMsg(new NetMessage(MsgIDUtils.t_NETWORK_WXREQACCESSTOKEN, wxcode, (data) =>
        {
            foreach (var wxat in data as List<ResponseBean.wxAccessTokenBean>)
            {
                EventMessage msg = new EventMessage(18102, (datas) =>
                {
                    var userinfobean = datas[0] as UserInfoBean;
                    refreshtoken = wxat.refresh_token;
                    userinfobean.refreshtoken = wxat.refresh_token;
                }
                );
                SendMsg(msg);
            }
        }));
    }
    public override void UpdateUserSetting(string setting)
    {
        SendMsg(new StringMessage(18105, setting));
    }
    /// <summary>
    /// 请求用户信息
    /// </summary>
    public override void reqUserInfo()
    {
        // With no refresh token from a login or restored session there is nothing to refresh, so
        // no request is sent.
        if (string.IsNullOrEmpty(refreshtoken))
        {
            return;
        }
        SendMsg(new NetMessage(MsgIDUtils.t_NETWORK_WXREFRESHTOKEN, refreshtoken, (data) => {
            foreach (var wxata in data as List<ResponseBean.refreshTokenBean>)
            {
                RequestBean.wxreqUserInfo reqwxinfo = new RequestBean.wxreqUserInfo();
                reqwxinfo.access_token = wxata.access_token;
                reqwxinfo.openid = wxata.openid;
                // The reply's new refresh token replaces the old one before the profile is
                // requested, so saveUserinfo stores the newest token.
                refreshtoken = wxata.refresh_token;
                SendMsg(new NetMessage(MsgIDUtils.t_NETWORK_WXREQUSERINFO, reqwxinfo, (userdata) =>
                {
                    foreach (var userwxinfo in userdata as List<ResponseBean.wxreqUserInfoBean>)
                    {
                        saveUserinfo(userwxinfo);
                    }
                }));
            }

        }));
    }
    public override void login()
    {
        if (isinstalled)
        {
            WeChatLogin();
        }
    }
    public override void logout()
    {
        SendMsg(new MessageBase((ushort)18100));
    }
    public override void logup()
    {

    }
    public override void getUserData(System.Action<object[]> onfinish, object userdata)
    {
        EventMessage msg = new EventMessage(18102, onfinish, userdata);
        SendMsg(msg);
    }

    void initWeChatLogin()
    {
        AndroidHelper.initWeChat(ExtConfig.WX_APPID);
    }

    void isInstallWeChat()
    {
        Debug.Log("isInstallWeChat");
        AndroidHelper.isInstallWeChat();
    }
    /// <summary>
    /// 接收微信调用返回的code
    /// </summary>
    /// <param name="code"></param>
    public void receiveCode(string code)
    {
        Debug.Log(code);
        // Install answers and error codes arrive on the same path as auth codes, so each keyword
        // is tested before the string is taken as a code.
        if (code.Equals("NOT_INSTALL"))
        {
            isinstalled = false;
        }
        else if (code.Equals("INSTALL"))
        {
            isinstalled = true;
            // Appends ThirdPartyUser to the stored type list, so channel 0's [AdminUser,
            // GuestUser] becomes three entries. Channel 3 already lists it, so there it appears
            // twice.
            DataBase db = new DataBase("usertypelist");
            List<UserType> dbutl = new List<UserType>();
            dbutl.AddRange((db.Value as UserType[]));
            dbutl.Add(UserType.ThirdPartyUser);
            db.Value = dbutl.ToArray();

            SendMsg(new IntegerMessage(15051, 2));
        }
        else if (code.Equals("ERR_AUTH_DENIED"))
        {
            // Each of the six error keywords is handled the same way.
            SendMsg(new MessageBase(15053));//取消微信登录后，涉及打开登录界面后关闭等操作
        }
        else if (code.Equals("ERR_USER_CANCEL"))
        {
            SendMsg(new MessageBase(15053));//取消微信登录后，涉及打开登录界面后关闭等操作
        }
        else if (code.Equals("ERR_SENT_FAILED"))
        {
            SendMsg(new MessageBase(15053));//取消微信登录后，涉及打开登录界面后关闭等操作
        }
        else if (code.Equals("ERR_BAN"))
        {
            SendMsg(new MessageBase(15053));//取消微信登录后，涉及打开登录界面后关闭等操作
        }
        else if (code.Equals("ERR_COMM"))
        {
            SendMsg(new MessageBase(15053));//取消微信登录后，涉及打开登录界面后关闭等操作
        }
        else if (code.Equals("ERR_UNSUPPORT"))
        {
            SendMsg(new MessageBase(15053));//取消微信登录后，涉及打开登录界面后关闭等操作
        }
        else if (code != String.Empty && code != null)
        {
            // Any other non-empty string is taken as an auth code; an empty string is ignored.
            wxcode = code;
            RequsetWX();
        }

    }
    /// <summary>
    /// 向微信服务器发送请求
    /// </summary>
    void RequsetWX()
    {
        Debug.Log("RequsetWX");
        SendMsg(new NetMessage(MsgIDUtils.t_NETWORK_WXREQACCESSTOKEN, wxcode, (data) => {
            Debug.Log("reqAccessToken finish");
            // The response is cast to a list of access-token beans, and each entry starts its own
            // profile request.
            foreach (var wxata in data as List<ResponseBean.wxAccessTokenBean>)
            {
                Debug.Log("datas foreach");
                RequestBean.wxreqUserInfo reqwxinfo = new RequestBean.wxreqUserInfo();
                reqwxinfo.access_token = wxata.access_token;
                reqwxinfo.openid = wxata.openid;
                refreshtoken = wxata.refresh_token;
                SendMsg(new NetMessage(MsgIDUtils.t_NETWORK_WXREQUSERINFO, reqwxinfo, (userdata) =>
                {
                    Debug.Log("reqUserInfo finish");
                    foreach (var userwxinfo in userdata as List<ResponseBean.wxreqUserInfoBean>)
                    {
                        saveUserinfo(userwxinfo);
                        // Login is reported once per saved profile, wrapped in 24008, so
                        // UserInfoController sets its user type to 2 and sends 27018.
                        SendMsg(new ContextMessage(24008, new IntegerMessage(24004, 2)));//登录
                    }
                }));
            }

        }));
    }
    /// <summary>
    /// 最后尝试登陆
    /// </summary>
    void loglastWX(string token)
    {
        refreshtoken = token;
        SendMsg(new MessageBase((ushort)15052));//禁止点击
        // Unlike RequsetWX, this reports login before the refresh request is sent, so the
        // controller records the user before any network reply.
        SendMsg(new ContextMessage(24008, new IntegerMessage(24004, 2)));//登录
        SendMsg(new NetMessage(MsgIDUtils.t_NETWORK_WXREFRESHTOKEN, refreshtoken, (data) => {
            foreach (var wxata in data as List<ResponseBean.refreshTokenBean>)
            {
                RequestBean.wxreqUserInfo reqwxinfo = new RequestBean.wxreqUserInfo();
                reqwxinfo.access_token = wxata.access_token;
                reqwxinfo.openid = wxata.openid;
                refreshtoken = wxata.refresh_token;
                SendMsg(new NetMessage(MsgIDUtils.t_NETWORK_WXREQUSERINFO, reqwxinfo, (userdata) =>
                {
                    foreach (var userwxinfo in userdata as List<ResponseBean.wxreqUserInfoBean>)
                    {
                        saveUserinfo(userwxinfo);
                    }
                }));
            }

        }));
    }
    void saveUserinfo(ResponseBean.wxreqUserInfoBean wxub)
    {
        Debug.Log("saveUserinfo");
        UserInfoBean ufb = new UserInfoBean();
        ufb.username = wxub.nickname;
        ufb.unionid = wxub.unionid;
        ufb.headimgurl = wxub.headimgurl;
        ufb.Country = wxub.country;
        // Current UTC time as seconds since the Unix epoch, converted to text.
        tokenReqtime = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds + string.Empty;
        // The token and its time are written only when a refresh token is known.
        if (!string.IsNullOrEmpty(refreshtoken))
        {
            ufb.refreshtoken = refreshtoken;
            ufb.lasttime = tokenReqtime;
        }
        ufb.Sex = wxub.sex;
        ufb.Province = wxub.province;
        // Copies each privilege into the record's own Privilege list.
        for (int i = 0; i < wxub.privilege.Length; i++)
        {
            ufb.Privilege.Add(wxub.privilege[i]);
        }
        // The record is handed off as 18098; this widget keeps only refreshtoken and tokenReqtime.
        SendMsg(new ObjectMessage(18098, ufb));

    }
    /// <summary>
    /// 唤起微信登录界面
    /// </summary>
    public void WeChatLogin()
    {
        // The login screen's result returns later as a string through receiveCode.
        SendMsg(new MessageBase((ushort)15052));//禁止点击
        AndroidHelper.WeChatLogin();
    }
}
