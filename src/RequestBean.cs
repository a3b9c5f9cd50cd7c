/*
 * Field-only data holders for the requests listed in WebConfig and for their replies. The nested
 * request types carry parameters, and the ResponseBean types mirror reply fields. The mid defaults
 * copy ExtConfig values when each bean is constructed, so they reflect any change made to those
 * statics before that point.
 */
using ObdaZa;
using UnityEngine;

public class RequestBean
{
    public RequestBean()
    {}

    /// <summary>
    /// The parameterless constructor leaves reqid null and errorPriority at its default value.
    /// </summary>
    public RequestBean(string reqid, ErrorPriority errorPriority)
    {
        this.reqid = reqid;
        this.errorPriority = errorPriority;
    }
    public class wxAccessTokenBean
    {
        public string appid = string.Empty;

        public string code = string.Empty;

        public string secret = string.Empty;

    }
    
    public class refreshTokenBean
    {
        public string appid = string.Empty;
      
        public string refresh_token = string.Empty;

    }

    /// <summary>
    /// mid takes ExtConfig.APPID at construction; WebConfig.getAllUserApp and getAppUserInfo each
    /// create one of these.
    /// </summary>
    public class GetAppUserInfoBean
    {
        public string mid = ExtConfig.APPID;

        public string cid = string.Empty;

        public string union_id = string.Empty;

    }
    
    public class UploadAppUserInfoBean
    {
        public string mid = ExtConfig.APPID;

        public string cid = string.Empty;

        public string unionId = string.Empty;

        public string openId = string.Empty;

        public string useProgress = string.Empty;

        public string usedTime = string.Empty;
        
        public string other = string.Empty;

    }

    
    public class LoginBean
    {
        public string mid = ExtConfig.APPID;

        public string union_id = string.Empty;

        public bool isVideo = false;

        public bool isFree = false;
    }
    
    public class SaveLogBean
    {
        public string mid = ExtConfig.APPID;

        public string union_id = string.Empty;

        public string file_id = string.Empty;
        
    }

    public class wxreqUserInfo
    {
        public string access_token = string.Empty;

        public string openid = string.Empty;
    }

    /// <summary>
    /// mid comes from ExtConfig.FREEBUCKET rather than APPID, unlike the other request beans.
    /// </summary>
    public class FreeAppBean
    {
        public string mid = ExtConfig.FREEBUCKET;
    }

    public string reqid;

    public ErrorPriority errorPriority;
}

public class ResponseBean
{
    public ResponseBean()
    {
    }

    public class GetAppInfoBean
    {
        public string openId;

        public string activateTime;

        public string lastUseTime;

        public string usedTime;

        public string useProgress;
        
        public string percent;

        public string other;
    }
    
    public class UploadLogFileBean
    {
        public int id;
        
        public int size;
        
        public string md5;
    }

    /// <summary>
    /// If a reply omits errcode, this int stays at 0.
    /// </summary>
    public class wxAccessTokenBean
    {
        public int errcode;
        
        public string errmsg;
        
        public string access_token;
        
        public string openid;
        
        public string refresh_token;

        public string unionid;
    }
    
   
    
    /// <summary>
    /// Unlike wxAccessTokenBean, this also carries expires_in and scope.
    /// </summary>
    public class refreshTokenBean
    {
        public int errcode;
        
        public string errmsg;
        
        public string access_token;
        
        public string openid;
        
        public int expires_in;
        
        public string refresh_token;
        
        public string scope;

    }

    public class wxreqUserInfoBean
    {
        public int errcode;

        public string errmsg;

        public int sex;

        public string openid;

        public string province;

        public string city;

        public string country;

        public string headimgurl;

        /// <summary>
        /// A string array here, whereas UserInfoBean.Privilege is an ArrayList, so one can't be
        /// assigned directly to the other.
        /// </summary>
        public string[] privilege;

        public string unionid;
        
        public string nickname;
    }
    
    public class getallUserAppBean
    {
        public string uid;
        
        public string mid;

        public string cid;
        
        public string openid;

        public string activateTime;

        public string lastUseTime;

        public string usedTime;

        public string useProgress;
        
        public string other;
        
        public string url;
        
        public string cName;
    }
    
    public class getFreeUserAppBean
    {
        public string mid;

        public string cid;
        
        public string url;
        
        public string cName;
    }
}
