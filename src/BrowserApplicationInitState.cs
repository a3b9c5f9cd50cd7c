/*
 * Startup state of the application controller. On entry it locks the frame rate at 30 and keeps
 * the app running in the background. It sets the controller's orientation-change-end callback to
 * open the start scene and load the next scene. It then registers a Vuforia init-error handler and
 * asks for camera and data setup by message. The handler turns a Vuforia init failure into either
 * a restart dialog or an "AR not supported" message.
 */
using System;
using System.Threading;
using ObdaZa;
using Vuforia;

public class BrowserApplicationInitState : FSMStateBase
{

    public BrowserApplicationCtrl target;

    public BrowserApplicationInitState(BrowserApplicationCtrl ctrl)
    {
        this.target = ctrl;
        stateID = StateID.app_init;
    }

    public override void Act()
    {
    }

    public override void DoBeforeLeaving()
    {
    }

    public override void DoEnter()
    {
        UnityEngine.Application.targetFrameRate = 30;
        System.Threading.Thread.CurrentThread.IsBackground = true;
        UnityEngine.Application.runInBackground = true;
        // Assigning the delegate, rather than adding to it, replaces any earlier handler. The
        // lambda reads target.nextScene when it fires, not when DoEnter runs, so it loads whatever
        // scene is queued at that moment.
        target.onScreenOrientationChangeEnd = new System.Action(() =>
        {
            target.SendMsg(new MessageBase(MsgID.app_open_start_scene));
            target.SendMsg(new ObjectMessage(MsgID.app_load_next_scene, target.nextScene));
        });
        // The error handler is registered before app_init_camera is sent.
        VuforiaRuntime.Instance.RegisterVuforiaInitErrorCallback(vuforiaInitErrorCallback);
        target.SendMsg(new MessageBase(MsgID.app_init_camera));
        // Data_init is a GlobalDefine value cast to ushort so it can travel in the same
        // MessageBase as the MsgID values.
        target.SendMsg(new MessageBase((ushort)GlobalDefine.Data_init));
    }

    /// <summary>
    /// 初始化ar错误回调
    /// </summary>
    void vuforiaInitErrorCallback(VuforiaUnity.InitError error)
    {
        // The dialog is built before the error is examined: a restart/cancel pair, where the yes
        // action sends app_reload_application.
        TipsBean bean = new TipsBean();
        bean.title = "非常抱歉";
        bean.message = "AR功能出错啦，请重启应用";
        bean.buttonNames = new string[2] { "重启应用", "取消" };
        bean.yesmsgs = new MessageBase[1] { new MessageBase(MsgID.app_reload_application) };
        // Only INIT_DEVICE_NOT_SUPPORTED changes the bean, by clearing isSystemCtrl. Every other
        // listed or unlisted error leaves isSystemCtrl as TipsBean set it.
        switch (error)
        {
            case VuforiaUnity.InitError.INIT_EXTERNAL_DEVICE_NOT_DETECTED:
                break;
            case VuforiaUnity.InitError.INIT_LICENSE_ERROR_MISSING_KEY:
                break;
            case VuforiaUnity.InitError.INIT_LICENSE_ERROR_INVALID_KEY:
                break;
            case VuforiaUnity.InitError.INIT_LICENSE_ERROR_NO_NETWORK_PERMANENT:
                break;
            case VuforiaUnity.InitError.INIT_LICENSE_ERROR_NO_NETWORK_TRANSIENT:
                break;
            case VuforiaUnity.InitError.INIT_LICENSE_ERROR_CANCELED_KEY:
                break;
            case VuforiaUnity.InitError.INIT_LICENSE_ERROR_PRODUCT_TYPE_MISMATCH:
                break;
            case VuforiaUnity.InitError.INIT_DEVICE_NOT_SUPPORTED:
                bean.isSystemCtrl = false;
                break;
            case VuforiaUnity.InitError.INIT_NO_CAMERA_ACCESS:
                break;
            case VuforiaUnity.InitError.INIT_ERROR:
                break;
        }
        UnityEngine.Debug.LogError("VuforiaUnity.InitError =" + error);
        // An unsupported device gets app_gl_isnotsupport_ar instead of the dialog. Any other error
        // shows the dialog only if TipsBean's own isSystemCtrl value is true.
        if (bean.isSystemCtrl)
        {
            target.SendMsg(new ObjectMessage(MsgID.show_sys_mess, bean));
        }
        else
        {
            target.SendMsg(new MessageBase(MsgID.app_gl_isnotsupport_ar));
        }
    }

    public override void CopyStateData(FSMStateBase state)
    {
    }

    public override void Reason()
    {
        ThreadsHelper.Update();
    }
}
