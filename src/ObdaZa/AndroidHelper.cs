/*
 * Forwards native requests on Android to Java methods of the current Unity player activity through
 * `AndroidJavaObject.Call`. These cover WeChat setup and login, dialing, copying text, storage and
 * network queries, system bars, the splash view and settings screens. The `UnityPlayer` class
 * handle is created lazily and shared by both properties. The activity itself is fetched again on
 * every access. A static flag tracks whether the splash view is shown, so hiding it reaches Java
 * only once per show.
 */
using LitJson;
using UnityEngine;
using Application = UnityEngine.Application;

namespace ObdaZa
{
    /// <summary>
    /// Android下的Native基础交互
    /// </summary>
    public class AndroidHelper
    {
        /// <summary>
        /// Created on first use by either property and reused afterwards; only the class handle is
        /// cached.
        /// </summary>
        private static AndroidJavaClass jc = null;

        /// <summary>
        /// Starts true, so the first `HideSplashView` calls into Java even if `ShowSplashView`
        /// never ran.
        /// </summary>
        private static bool isSplashViewShow = true;

        /// <summary>
        /// 当前Activity
        /// </summary>
        public static AndroidJavaObject CurrentActivity
        {
            get
            {
                if (jc == null)
                {
                    jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                }
                // `currentActivity` is read on every access instead of being stored, so each call
                // targets whichever activity Unity currently reports.
                return jc.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }

        /// <summary>
        /// 当前Activity的Window对象，(全屏，虚拟按键)设置在该win上进行
        /// </summary>
        public static AndroidJavaObject CurrentActivityWindow
        {
            get
            {
                if (jc == null)
                {
                    jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                }
                // The Window is taken from the activity read at this moment, so the bar overloads
                // below always act on the current activity's window.
                return jc.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getWindow");
            }
        }

        /// <summary>
        /// 初始化微信APPID
        /// </summary>
        /// <param name="wxappid"></param>
        public static void initWeChat(string wxappid)
        {
            CurrentActivity.Call("initWeChat", wxappid);
        }

        /// <summary>
        /// 检查微信是否安装
        /// </summary>
        public static void isInstallWeChat()
        {
            // Invoked as a void Java call. The Java method `isWXAppInstalled` is reached, but no
            // value is returned to C#.
            CurrentActivity.Call("isWXAppInstalled");
        }

        /// <summary>
        /// 微信登录
        /// </summary>
        public static void WeChatLogin()
        {
            CurrentActivity.Call("loginByWeChat");
        }

        /// <summary>
        /// 拨号
        /// </summary>
        /// <param name="phoneNumber"></param>
        public static void CallPhone(string phoneNumber)
        {
            CurrentActivity.Call("CallPhone", phoneNumber);
        }

        /// <summary>
        /// 拷贝文本
        /// </summary>
        /// <param name="text"></param>
        public static void CopyText(string text)
        {
            CurrentActivity.Call("CopyText", text);
        }

        public static bool hasEnoughMemory(string path, long filelength)
        {
            // Returns the Java method's boolean for the given path and byte count; the decision is
            // made entirely on the Java side.
            return CurrentActivity.Call<bool>("hasEnoughMemory", path, filelength);
        }

        /// <summary>
        /// 获取网络类型
        /// </summary>
        /// <returns></returns>
        public static int GetNetState()
        {
            // Returns the Java `getNetworkType` result unchanged.
            return CurrentActivity.Call<int>("getNetworkType");
        }


        /// <summary>
        /// 状态栏开关控制
        /// </summary>
        /// <param name="ison"></param>
        public static void SwitchSystemStateBar(bool ison)
        {
            // True shows the system UI; false closes it.
            if (ison)
            {
                CurrentActivity.Call("showSystemUi");
            }
            else
            {
                CurrentActivity.Call("closeSystemUi");
            }
        }

        public static void SwitchSystemStateBar(AndroidBarStates state)
        {
            // The window is assigned before the state, so `AndroidStatusBar` already holds the
            // current window when its state is set.
            AndroidStatusBar.CurControlWindow = CurrentActivityWindow;
            AndroidStatusBar.statusBarState = state;
        }

        public static void SwitchSystemNavigationBar(AndroidBarStates state)
        {
            // Same order as the status bar overload: window first, then the navigation bar state.
            AndroidStatusBar.CurControlWindow = CurrentActivityWindow;
            AndroidStatusBar.navigationBarState = state;
        }

        /// <summary>
        /// 显示启动画面
        /// </summary>
        public static void ShowSplashView()
        {
            // The flag is set before the Java call, which re-arms `HideSplashView`.
            isSplashViewShow = true;
            CurrentActivity.Call("ShowSplashView");
        }

        /// <summary>
        /// 隐藏启动画面
        /// </summary>
        public static void HideSplashView()
        {
            // Repeated hides after the first do nothing until `ShowSplashView` sets the flag
            // again.
            if (isSplashViewShow)
            {
                CurrentActivity.Call("HideSplashView");
                isSplashViewShow = false;
            }
        }

        /// <summary>
        /// 权限开启
        /// </summary>
        public static void OpenAuthSetting()
        {
            CurrentActivity.Call("openAuthSetting");
        }

        /// <summary>
        /// 网络设置开启
        /// </summary>
        public static void OpenNetSetting()
        {
            CurrentActivity.Call("openNetSetting");
        }
    }
}
