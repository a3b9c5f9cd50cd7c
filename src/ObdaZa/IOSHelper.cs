using System.Runtime.InteropServices;
using LitJson;
using UnityEngine;
using Application = UnityEngine.Application;

namespace ObdaZa
{
    /// <summary>
    /// Thin bindings to functions linked into the iOS build ("__Internal"). They only resolve
    /// there, so callers must choose this class or AndroidHelper by platform.
    /// </summary>
    public class IOSHelper
    {
        /// <summary>
        /// 微信授权
        /// </summary>
        [DllImport("__Internal")]
        public static extern void sendAuthRequest();

        /// <summary>
        /// 检查微信是否安装
        /// </summary>
        [DllImport("__Internal")]
        public static extern void isWXinsteall();

        /// <summary>
        /// 初始化APPID
        /// </summary>
        /// <param name="appid"></param>
        [DllImport("__Internal")]
        public static extern void initWeChat(string appid);

        /// <summary>
        /// 检查是否授权
        /// </summary>
        [DllImport("__Internal")]
        public static extern void loginlast();

        /// <summary>
        /// 退出帐号
        /// </summary>
        [DllImport("__Internal")]
        public static extern void ioslogout();

        /// <summary>
        /// 拨号
        /// </summary>
        /// <param name="number"></param>
        [DllImport("__Internal")]
        public static extern void CallPhone(string number);

        /// <summary>
        /// 拷贝文本
        /// </summary>
        /// <param name="text"></param>
        [DllImport("__Internal")]
        public static extern void CopyText(string text);
        
        /// <summary>
        /// 权限开启
        /// </summary>
        [DllImport("__Internal")]
        public static extern void OpenAuthSetting();
        
        /// <summary>
        /// 网络设置开启
        /// </summary>
        [DllImport("__Internal")]
        public static extern void OpenNetSetting();

        /// <summary>
        /// 状态栏的开关
        /// </summary>
        [DllImport("__Internal", EntryPoint = "_ShowStatusBar")]
        private static extern void _ShowStatusBar(bool isShow);

        /// <summary>
        /// 状态栏字体开关
        /// </summary>
        [DllImport("__Internal", EntryPoint = "_SetStatusBarStyle")]
        private static extern void _SetStatusBarStyle(int style);

        /// <summary>
        /// 状态栏动画
        /// </summary>
        [DllImport("__Internal", EntryPoint = "_SetStatusBarAnimation")]
        private static extern void _SetStatusBarAnimation(int anim);

        /// <summary>
        /// [启用/不启用]状态栏
        /// </summary>
        /// <param name="isShow"></param>
        public static void ShowStatusBar(bool isShow)
        {
            // Public wrappers keep the raw entry points private.
            IOSHelper._ShowStatusBar(isShow);
        }

        /// <summary>
        /// 状态栏字体style切换
        /// </summary>
        /// <param name="style">0白字 1黑字</param>
        public static void BarStyle(int style)
        {
            IOSHelper._SetStatusBarStyle(style);
        }

        /// <summary>
        /// 状态栏动画
        /// </summary>
        /// <param name="anim"></param>
        public static void BarAnim(int anim)
        {
            // The anim value is passed to native code unchanged.
            IOSHelper._SetStatusBarAnimation(anim);
        }
    }
}
