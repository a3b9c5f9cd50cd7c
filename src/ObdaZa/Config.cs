/*
 * Central static settings for the download and update system. Config builds local cache paths and
 * remote URLs from an app id joined to a fixed suffix. ExtConfig holds the build's identity,
 * version and timing values. WebConfig describes each web request as a nested class with a static
 * root URL, a static WebHelper request type and, for some, a bean that each instance creates to
 * hold its parameters. The path fields read Application.persistentDataPath when Config is first
 * used. The version rewriters read ExtConfig.VERSION and FREEVERSION on each call, so changing
 * those statics changes the URLs built afterwards.
 */
using System;
using System.IO;
using UnityEngine;

namespace ObdaZa
{
    public class Config
    {
        /// <summary>
        /// Suffix added after "_" to an app id in the packet ids, folders and file names built
        /// below; for example, appid "heph" gives "heph_android".
        /// </summary>
        public static string DEVICE = "android";

        /// <summary>
        /// Used by packetidToConfig in place of DEVICE, so "heph" gives "heph_config".
        /// </summary>
        public static string CONFIG = "config";

        /// <summary>
        /// Root for the per-packet folders and their .ver.txt and .listfile.txt records; it ends in
        /// '/' so the helpers below can append names directly.
        /// </summary>
        public static string CACHE_PATH = Application.persistentDataPath + "/vercache/";

        public static string CACHE_ROOTPATH = Application.persistentDataPath;

        public static string RESCACHE_PATH = Application.persistentDataPath + "/res_cache/";

        /// <summary>
        /// Staging root for compressed downloads: RemoteVersion saves files whose compressType
        /// isn't None under packetidToTempPath instead of the final save path.
        /// </summary>
        public static string TEMP_PATH = Application.persistentDataPath + "/vercache_temp/";
        
        public static bool ISIPHONEX = false;

        public static string PlatformPacketid(string appid)
        {
            return appid + "_" + DEVICE;
        }

        public static string urlToGroupUrlBase(string url, string appid)
        {
            return Path.Combine(url, appid + "_" + DEVICE);
        }

        public static string packetidToConfig(string appid)
        {
            return appid + "_" + CONFIG;
        }

        public static string packetidToTempPath(string appid)
        {
            return TEMP_PATH + appid + "_" + DEVICE +"/";
        }

        /// <summary>
        /// Folder for one packet's cached files, with a trailing slash; "heph" gives
        /// persistentDataPath + "/vercache/heph_android/".
        /// </summary>
        public static string packetidToCachePath(string appid)
        {
            return CACHE_PATH + appid + "_" + DEVICE +"/";
        }

        public static string packetidToConfigPath(string appid)
        {
            return CACHE_PATH + appid+ "_" + DEVICE +"/" + "subapp_config.json";
        }
        
        /// <summary>
        /// The version record and the list record (next method) sit beside the packet folder, not
        /// inside it, for example ".../vercache/heph_android.ver.txt".
        /// </summary>
        public static string packetidToVerInfoPath(string appid)
        {
            return CACHE_PATH + appid+"_" + DEVICE + ".ver.txt";
        }

        public static string packetidToListInfoPath(string appid)
        {
            return CACHE_PATH + appid+"_" + DEVICE + ".listfile.txt";
        }

        public static string appidToSceneFile(string appid)
        {
            return CACHE_PATH + appid + "_" + DEVICE + "/scene.unity3d";
        }
        
        public static string appidToHotfixFile(string appid)
        {
            return CACHE_PATH + appid+ "_" + DEVICE +"/" + "xlua" +".bundle";
        }

        /// <summary>
        /// String.Replace rewrites every occurrence, including one inside a longer segment, so
        /// ".../vercache_3/x" becomes ".../update_vercache_3/x".
        /// </summary>
        public static string baseURLToUpdateURL(string url)
        {
            return url.Replace("vercache", "update_vercache");
        }
        
        /// <summary>
        /// Points a URL at the version folder named by ExtConfig.VERSION; when VERSION is empty or
        /// "1", the URL is returned unchanged.
        /// </summary>
        public static string baseURLToNewestURL(string url)
        {
            if (!string.IsNullOrEmpty(ExtConfig.VERSION) && ExtConfig.VERSION != "1")
            {
                if (url.Contains("vercache_")){
                    string first  = url.Substring(0, url.LastIndexOf("vercache_"));
                    string second = url.Substring(url.LastIndexOf("vercache_"));
                    Debug.Log(first);
                    int idx = second.IndexOf('/');
                    if (idx >= 0)
                    {
                        second = second.Substring(idx);
                    }
                    else
                    {
                        second = string.Empty;
                    }
                    string newstr = first + "vercache_" + ExtConfig.VERSION + second;
                    Debug.Log("newstr = " + newstr);
                    return newstr;
                }else{
                    return url.Replace("vercache", "vercache_" + ExtConfig.VERSION);
                }
            }
            return url;
        }
        
        /// <summary>
        /// Same rewrite as baseURLToNewestURL, but driven by ExtConfig.FREEVERSION. That value
        /// defaults to "4", so these URLs are rewritten unless it is set to empty or "1".
        /// </summary>
        public static string FreeURLToNewestURL(string url)
        {
            if (!string.IsNullOrEmpty(ExtConfig.FREEVERSION) && ExtConfig.FREEVERSION != "1")
            {
                if (url.Contains("vercache_")){
                    string first  = url.Substring(0, url.LastIndexOf("vercache_"));
                    string second = url.Substring(url.LastIndexOf("vercache_"));
                    Debug.Log(first);
                    int idx = second.IndexOf('/');
                    if (idx >= 0)
                    {
                        second = second.Substring(idx);
                    }
                    else
                    {
                        second = string.Empty;
                    }
                    string newstr = first + "vercache_" + ExtConfig.FREEVERSION + second;
                    Debug.Log("newstr = " + newstr);
                    return newstr;
                }else{
                    return url.Replace("vercache", "vercache_" + ExtConfig.FREEVERSION);
                }
            }
            return url;
        }

        /// <summary>
        /// Joins custompath onto Application.streamingAssetsPath with Path.Combine; if custompath
        /// is rooted, it replaces the base entirely.
        /// </summary>
        public static string PlatformStreamingAssetPath(string custompath)
        {
            string path = Path.Combine(Application.streamingAssetsPath, custompath);
            Debug.Log("UNITY_ANDROID");
            return path;
        }

        /// <summary>
        /// Only on Android is the check delegated to AndroidHelper.hasEnoughMemory with CACHE_PATH
        /// and filelength; every other platform returns true without checking.
        /// </summary>
        public static bool hasEnoughMemory(long filelength) {
            if (Application.platform == RuntimePlatform.Android) {
                return ObdaZa.AndroidHelper.hasEnoughMemory(ObdaZa.Config.CACHE_PATH, filelength);
            }
            return true;
        }
        
        // Codes of the native getNetworkType: 0 no network, 1 Wi-Fi, 2 mobile, 3 other.
        public const int NOT_NETWORK_REACHABLE = 0, ONLY_WIFI = 1;

        /// <summary>
        /// Returns AndroidHelper's raw code, which callers can compare against
        /// NOT_NETWORK_REACHABLE and ONLY_WIFI.
        /// </summary>
        public static int getNetState() {
            return AndroidHelper.GetNetState();
        }
    }
    
    /// <summary>
    /// Build-wide values held in mutable statics, so a change affects every later read; for
    /// example, new request beans copy APPID into their mid field when they are constructed.
    /// </summary>
    public class ExtConfig
    {
        public static int ISTEST = 0;

        public static string APPID = "heph";

        public static string FREEBUCKET = "ganzhi";

        public static string VERSION = string.Empty;

        public static string FREEVERSION = "4";

        public static string TESTROOTURL = "http://192.168.3.202/vercache";

        public static string BUCKETROOTURL = "http://bucket.cdn.example/";

        public static string WEBVIEWURL = "https://www.baidu.com";

        public static string APPNAME = "职路伴读";

        public static float SUBAPP_CHECK_UPDATE_SPAN = 60.0f;
        
        public static float APP_CHECK_UPDATE_SPAN = 60.0f;

        public static string customappid = string.Empty;

        public static string sqlversion = "ARBrowser3";
        
        public static string QA_QQ = string.Empty;

        public static string QA_TEL = string.Empty;
        public static string WX_APPID = "WX_APPID_PLACEHOLDER";

        public static string WX_SECRET = "WX_SECRET_PLACEHOLDER";
        
        /// <summary>
        /// Thirty days in seconds: 30*24*60*60 = 2,592,000. The product is computed as an int, well
        /// within range, and then stored as a double.
        /// </summary>
        public static double TOKEN_EXPIRED_TIME = 30 * 24 * 60 * 60;
        
        //内购产品ID
        public static string IOS_FREE_PRODUCT_ID = "IOS_FREE_PRODUCT_ID_PLACEHOLDER";
        
        public static int open_reporter = 0;
        
        public static int channelid = 0;
    }

    /// <summary>
    /// The nested classes share rooturl and reqType statically, while any bean field is created
    /// fresh for each instance to hold that request's parameters.
    /// </summary>
    public class WebConfig
    {
        /// <summary>
        /// 2*1024*1024 = 2,097,152 bytes.
        /// </summary>
        public static int STREAM_RES_MINSIZE = 2*1024*1024;
        public static bool SUPPORT_STREAM_RES = true;
        public static bool SUPPORT_HTTP_DOWNLOAD = true;
        public static float TIME_OUT = 15f;

        //获取微信用户token
        public class wxreqAccessToken
        {
            public static string rooturl = "https://api.weixin.qq.com/sns/oauth2/access_token?grant_type=authorization_code&";

            /// <summary>
            /// Left unassigned, so it holds RequestType's default value 0, unlike the classes below
            /// that set rawpost or post explicitly.
            /// </summary>
            public static WebHelper.RequestType reqType;
            

            public RequestBean.wxAccessTokenBean wxTokenBean = new RequestBean.wxAccessTokenBean();
        }

        public class wxrefreshToken
        {
            public static string rooturl = "https://api.weixin.qq.com/sns/oauth2/refresh_token?grant_type=refresh_token&";

            public static WebHelper.RequestType reqType;
        }

        //获取微信用户信息
        public class wxreqUserInfo
        {
            public static string rooturl = "https://api.weixin.qq.com/sns/userinfo?";

            public static WebHelper.RequestType reqType;

            public RequestBean.wxreqUserInfo wxUserInfoBean = new RequestBean.wxreqUserInfo();
        }
        
        public class signout
        {
            public static string rooturl = "http:abdi?";
            
            public static WebHelper.RequestType reqType;
        }
        public class signup
        {
            public static string rooturl = "http:abdi?";
            
            public static WebHelper.RequestType reqType;
        }
        public class getAllUserApp
        {
            public static string rooturl = "http://api.service.example/api/weixin/allUserApp";

            public static WebHelper.RequestType reqType = WebHelper.RequestType.rawpost;

            public RequestBean.GetAppUserInfoBean getUserAppBean = new RequestBean.GetAppUserInfoBean();
        }
        
        public class getFreeUserApp
        {
            public static string rooturl = "http://api.service.example/api/weixin/free";

            public static WebHelper.RequestType reqType = WebHelper.RequestType.rawpost;

            public RequestBean.FreeAppBean getFreeAppBean = new RequestBean.FreeAppBean();
        }

        //更新app下载量
        public class updateAppDownloadCount
        {
            public static string rooturl = "http://api.service.example/api/down_count/add?";

            public static WebHelper.RequestType reqType;

            public CountBean countBean = new CountBean();
        }
        //更新app分享量
        public class updateShareVCount
        {
            public static string rooturl = "https://203.0.113.27:8005/api/share/add?";

            public static WebHelper.RequestType reqType;

            public CountBean countBean = new CountBean();
        }
        //获取app用户信息
        public class getAppUserInfo
        {
            public static string rooturl = "https://api.service.example/api/weixin/getOneAppInfo";

            public static WebHelper.RequestType reqType = WebHelper.RequestType.rawpost;

            public RequestBean.GetAppUserInfoBean appinfo = new RequestBean.GetAppUserInfoBean();
        }
        //恢复记忆
        public class updateAppUserInfo
        {
            public static string rooturl = "https://api.service.example/api/weixin/updateAppUseInfo";

            public static WebHelper.RequestType reqType = WebHelper.RequestType.rawpost;

            public RequestBean.UploadAppUserInfoBean appinfo = new RequestBean.UploadAppUserInfoBean();
        }
        //上传应用的日志文件
        public class uploadLogFile
        {
            public static string rooturl = "https://api.service.example/api/file/upload";

            public static WebHelper.RequestType reqType = WebHelper.RequestType.post;
            
        }
        //记录覆盖产品的记录
        public class saveUpdateLog
        {
            public static string rooturl = "https://api.service.example/api/weixin/addLog";

            public static WebHelper.RequestType reqType = WebHelper.RequestType.rawpost;
        }
    }
}
