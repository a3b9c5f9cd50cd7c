/// <summary>
/// 微信信息获取
/// </summary>
using ObdaZa;
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Sends access-token, token-refresh and user-info requests for the messages it receives, and
/// forwards only successful replies to the caller's callback.
/// </summary>
public class NetWXUserController : NetControllerBase
{

    void Awake()
    {
        // t_NETWORK is registered too, but HandleMessage does nothing for it.
        msgids = new ushort[] { MsgIDUtils.t_NETWORK,
         MsgIDUtils.t_NETWORK_WXREQACCESSTOKEN,
         MsgIDUtils.t_NETWORK_WXREQUSERINFO,
         MsgIDUtils.t_NETWORK_WXREFRESHTOKEN,
        };
        RegisterSelf(this, msgids);
        ConvertInstance();
    }
    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case MsgIDUtils.t_NETWORK:

                break;
            // param must be a string code here and a string refresh token in the refresh case, and
            // a wxreqUserInfo bean in the user-info case. The original msg is passed on, not the
            // NetMessage cast, so an error entry can refer to it.
            case MsgIDUtils.t_NETWORK_WXREQACCESSTOKEN:
                {
                    NetMessage nm = msg as NetMessage;
                    reqAccessToken(msg, nm.param as string, nm.callback);
                }
                break;
            case MsgIDUtils.t_NETWORK_WXREFRESHTOKEN:
                {
                    NetMessage nm = msg as NetMessage;
                    refreshToken(msg, nm.param as string, nm.callback);
                }

                break;
            case MsgIDUtils.t_NETWORK_WXREQUSERINFO:
                {
                    NetMessage nm = msg as NetMessage;
                    reqUserInfo(msg, nm.param as RequestBean.wxreqUserInfo, nm.callback);
                }
                break;


            default:
                break;

        }
        return true;

    }
    public void reqAccessToken(MessageBase msg, string wxcode, Action<System.Object> callback)
    {
        // The app id and secret come from ExtConfig; only the code changes from call to call.
        RequestBean.wxAccessTokenBean wxb = new RequestBean.wxAccessTokenBean();
        wxb.appid = ExtConfig.WX_APPID;
        wxb.code = wxcode;
        wxb.secret = ExtConfig.WX_SECRET;


        Action<List<ResponseBean.wxAccessTokenBean>> onResult = delegate (List<ResponseBean.wxAccessTokenBean> ufbs)
        {
            // A reply counts as failed when the list is empty or its first element has a nonzero
            // errcode. The error entry records the original message and this controller's node for
            // its ID, and the callback is skipped, so the caller gets no call on failure.
            if (ufbs.Count == 0 || ufbs[0].errcode != 0)
            {
                MessageException e = new ObdaZa.MessageException();
                e.errorentry = new ObdaZa.ErrorHandleEntry();
                e.errorentry.errormsg = msg;
                e.errorentry.errornode = GetSelfNode(msg.msgID);
                HandleError(e);
                return;
            }
            // On success the whole reply list is passed, not just its first element.
            callback(ufbs);
        };
        WebHelper.wxreqAccessToken(this.GetInstanceID().ToString(), wxb, onResult);
    }
    public void refreshToken(MessageBase msg, string refreshtoken, Action<System.Object> callback)
    {
        // A refresh request carries the app id and the refresh token, but no secret.
        RequestBean.refreshTokenBean wxb = new RequestBean.refreshTokenBean();
        wxb.appid = ExtConfig.WX_APPID;
        wxb.refresh_token = refreshtoken;
        Action<List<ResponseBean.refreshTokenBean>> onResult = delegate (List<ResponseBean.refreshTokenBean> ufbs)
        {
            // Same failure test and error path as reqAccessToken.
            if (ufbs.Count == 0 || ufbs[0].errcode != 0)
            {
                MessageException e = new ObdaZa.MessageException();
                e.errorentry = new ObdaZa.ErrorHandleEntry();
                e.errorentry.errormsg = msg;
                e.errorentry.errornode = GetSelfNode(msg.msgID);
                HandleError(e);
                return;
            }
            callback(ufbs);
        };
        WebHelper.wxrefreshToken(this.GetInstanceID().ToString(), wxb, onResult);
    }
    /// <summary>
    /// The caller builds the request bean and it is sent unchanged; the reply is checked the same
    /// way as the token replies.
    /// </summary>
    public void reqUserInfo(MessageBase msg, RequestBean.wxreqUserInfo wxb, Action<System.Object> callback)
    {
        Action<List<ResponseBean.wxreqUserInfoBean>> onResult = delegate (List<ResponseBean.wxreqUserInfoBean> ufbs)
        {
            if (ufbs.Count == 0 || ufbs[0].errcode != 0)
            {
                MessageException e = new ObdaZa.MessageException();
                e.errorentry = new ObdaZa.ErrorHandleEntry();
                e.errorentry.errormsg = msg;
                e.errorentry.errornode = GetSelfNode(msg.msgID);
                HandleError(e);
                return;
            }
            callback(ufbs);
        };
        // As with the other requests, the instance ID string is the first argument.
        WebHelper.wxreqUserInfo(this.GetInstanceID().ToString(), wxb, onResult);
    }
}
