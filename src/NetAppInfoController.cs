/// <summary>
/// 获取app列表
/// </summary>
using ObdaZa;
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Handles two app-list requests that arrive as messages, and turns each server reply into a list
/// of AppInfoBean that the caller's callback receives.
/// </summary>
public class NetAppInfoController : NetControllerBase
{

    void Awake()
    {
        // t_NETWORK is registered along with the two request IDs, but HandleMessage does nothing
        // for it.
        msgids = new ushort[] { MsgIDUtils.t_NETWORK,
         MsgIDUtils.t_NETWORK_GETALLUSERAPP,
         MsgIDUtils.t_NETWORK_GETFREEUSERAPP,
        };
        RegisterSelf(this, msgids);
    }
    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case MsgIDUtils.t_NETWORK:

                break;
            // Each request ID must arrive as a NetMessage whose param is the matching bean. A
            // message of another type makes nm null, so the param access throws; a param of the
            // wrong type is passed on as null.
            case MsgIDUtils.t_NETWORK_GETALLUSERAPP:
                {
                    NetMessage nm = msg as NetMessage;
                    getAllUserApp(nm, nm.param as RequestBean.LoginBean, nm.callback);
                }
                break;
            case MsgIDUtils.t_NETWORK_GETFREEUSERAPP:
                {
                    NetMessage nm = msg as NetMessage;
                    getFreeUserApp(nm, nm.param as RequestBean.FreeAppBean, nm.callback);
                }
                break;
            default:
                break;

        }
        // True is returned for every ID, whether handled or not.
        return true;

    }
    /// <summary>
    /// 加载所有app
    /// </summary>
    /// <param name="param"></param>
    /// <param name="callback"></param>
    public void getAllUserApp(MessageBase msg, RequestBean.LoginBean param, Action<System.Object> callback)
    {
        // WebHelper delivers the reply later. This wrapper converts the raw list first, so the
        // caller's callback receives a List<AppInfoBean> typed as object.
        Action<List<ResponseBean.getallUserAppBean>> onResult = delegate (List<ResponseBean.getallUserAppBean> list)
        {
            callback(getAllUserAppFinish(msg, list));
        };
        // The instance ID, as a string, is the first argument of the WebHelper call.
        WebHelper.getAllUserApp(this.GetInstanceID().ToString(), param, onResult);
    }
    /// <summary>
    /// 获取app 返回的资源列表后，需要将AppInfoBean 重新封装
    /// </summary>
    /// <param name="userapps"></param>
    /// <returns></returns>
    private List<AppInfoBean> getAllUserAppFinish(MessageBase msg, List<ResponseBean.getallUserAppBean> userapps)
    {
        List<AppInfoBean> ls = new List<AppInfoBean>();
        for (ushort i = 0; i < userapps.Count; i++)
        {
            ResponseBean.getallUserAppBean ufb = userapps[i];
            // Conversion stops at the first null entry or entry with an empty mid and returns what
            // was built so far. For replies [A, B with empty mid, C], only A's bean comes back.
            if (ufb == null || string.IsNullOrEmpty(ufb.mid))
            {
                return ls;
            }
            AppInfoBean appInfo = new AppInfoBean();
            appInfo.Cid = ufb.cid;
            appInfo.Mid = ufb.mid;
            appInfo.Cname = ufb.cName;
            appInfo.Url = ufb.url;
            appInfo.ActivateTime = ufb.activateTime;
            appInfo.LastUseTime = ufb.lastUseTime;
            appInfo.UseProgress = ufb.useProgress;
            appInfo.UsedTime = ufb.usedTime;
            appInfo.Openid = ufb.openid;
            appInfo.Other = ufb.other;
            // Has is true for entries built from this list; getFreeUserAppFinish sets it false for
            // its entries.
            appInfo.Has = true;
            ls.Add(appInfo);
        }
        return ls;
    }
    /// <summary>
    /// 获取管理的app列表
    /// </summary>
    /// <param name="param"></param>
    /// <param name="callback"></param>
    private void getFreeUserApp(MessageBase msg, RequestBean.FreeAppBean param, Action<System.Object> callback)
    {
        Debug.Log("getFreeUserAppBean");
        // Same flow as getAllUserApp: the wrapper converts the reply, then calls the caller's
        // callback with the converted list.
        Action<List<ResponseBean.getFreeUserAppBean>> onResult = delegate (List<ResponseBean.getFreeUserAppBean> list)
        {
            Debug.Log("getFreeUserAppBean = " + list.Count);
            callback(getFreeUserAppFinish(msg, list));
        };
        WebHelper.getFreeUserApp(this.GetInstanceID().ToString(), param, onResult);
    }
    /// <summary>
    /// 获取管理的app列表  后，需要将AppInfoBean 重新封装
    /// </summary>
    /// <param name="freeapps"></param>
    /// <returns></returns>
    private List<AppInfoBean> getFreeUserAppFinish(MessageBase msg, List<ResponseBean.getFreeUserAppBean> freeapps)
    {
        List<AppInfoBean> ls = new List<AppInfoBean>();
        for (ushort i = 0; i < freeapps.Count; i++)
        {
            ResponseBean.getFreeUserAppBean ufb = freeapps[i];
            // Same cut-off rule as the user list: the first null or mid-less entry ends the
            // result.
            if (ufb == null || string.IsNullOrEmpty(ufb.mid))
            {
                return ls;
            }
            // Only Cid, Mid, Cname and Url are copied here; the time, progress, openid and other
            // fields stay at their defaults.
            AppInfoBean appInfo = new AppInfoBean();
            appInfo.Cid = ufb.cid;
            appInfo.Mid = ufb.mid;
            appInfo.Cname = ufb.cName;
            appInfo.Url = ufb.url;
            appInfo.Has = false;
            ls.Add(appInfo);
        }
        Debug.Log("getFreeUserAppBean");
        return ls;
    }

    /// <summary>
    /// Errors are passed straight to the base handler.
    /// </summary>
    public override void HandleError(MessageException e)
    {
        base.HandleError(e);
    }
}
