/*
 * Turns error messages into tip settings. HandleMessage expects an ObjectMessage whose value is a
 * MessageException, wraps it in an ErrorTipsBean, and DispatchError picks a handler by the outer
 * message id. Each handler then switches on the msgID inside the exception's errorentry and fills
 * the tip type, title, text, button names and follow-up messages. A bean that keeps isSystemCtrl
 * true is forwarded as Tip_AnalysysTip; handlers that set it false instead hand the bean to a
 * sub-app state object through message 18089.
 */
using UnityEngine;
using System;
using ObdaZa;

namespace ObdaZa
{
    public class ErrorCenterController : ErrorControllerBase
    {
        public ErrorCenterController()
        {
        }
        void HandleApplicationError(TipsBean msg)
        {
            MessageException errorexpection = (msg as ErrorTipsBean).messageException;
            int value = errorexpection.errorentry.errormsg.msgID;
            switch (value)
            {
                case (int)ErrorID.ApplicationDataError:

                    break;
                default:
                    break;
            }
        }
        void HandleDataError(TipsBean msg)
        {
            // The cast is to ErrorTipsBean, which HandleMessage always builds, so the exception is
            // reachable from every handler.
            MessageException errorexpection = (msg as ErrorTipsBean).messageException;
            int value = errorexpection.errorentry.errormsg.msgID;
            switch (value)
            {
                case (int)(C2D.Login_Account):
                case (int)(C2D.Login_GetModuleDataFromServer):
                // 18103 is matched as a raw number alongside the two login ids and gets the same
                // retry and cancel dialog.
                case 18103:
                    errorexpection.errorentry.tiptype = ErrorTipType.dialogTip;
                    msg.buttonNames = new string[] { "重试", "取消" };

                    msg.message = TipString.errors.LOGIN_ERROR;
                    msg.title = "登陆失败";

                    break;
                // The sub-app list failure uses a custom tip with only its text changed; its title
                // and buttons stay as the bean was built.
                case (ushort)C2D.UserCtrl_GetUserBelongsSubAppListfromServer:
                    errorexpection.errorentry.tiptype = ErrorTipType.customTip;
                    msg.message = TipString.errors.GETSUBAPP_ERROR;

                    
                    break;
                default:
                    break;
            }

        }
        void HandleDownloadError(TipsBean msg)
        {

            ErrorTipsBean errorbean = (msg as ErrorTipsBean);
            MessageException errorexpection = errorbean.messageException;
            int value = errorexpection.errorentry.errormsg.msgID;
            switch (value)
            {
                case (int)(ErrorID.NetworkFetchDataError):
                    {
                        DownResTask task = errorexpection.errorentry.info as DownResTask;
                        // Only tasks whose tag contains "packet" are turned into custom tips here;
                        // any other fetch failure leaves the bean unchanged.
                        if (task.tag.Contains("packet"))
                        {
                            errorexpection.errorentry.tiptype = ErrorTipType.customTip;
                            errorbean.id = UITip.Id.CUSTOM_TIP_2;

                            // The text follows the downloader's error id; an id outside these four
                            // leaves whatever message the bean already had.
                            switch (task.errorid)
                            {
                                case DownloaderErrorID.reserror:
                                    errorbean.message = TipString.errors.HTTP_RES_ERROR;
                                    break;
                                case DownloaderErrorID.httperror:
                                    errorbean.message = TipString.errors.HTTP_ERROR;
                                    break;
                                case DownloaderErrorID.timeout:
                                    errorbean.message = TipString.errors.HTTP_TIMEOUT;
                                    break;
                                case DownloaderErrorID.rangeerror:
                                    errorbean.message = TipString.errors.HTTP_RANGE_ERROR;
                                    break;
                                default:
                                    break;
                            }
                            string creatorid = task.CreatorID;

                            // A "verinfo" task reports to the part of CreatorID before the first
                            // '@', e.g. "app1@verinfo" becomes "app1"; other packet tasks use the
                            // full CreatorID.
                            if (task.tag.Contains("verinfo"))
                            {
                                errorbean.title = "配置文件下载错误";
                                creatorid = task.CreatorID.Split(new char[] { '@' })[0];
                            }
                            else
                            {
                                errorbean.title = "网络错误";
                            }
                            // Message 18089 carries the creator id and a callback; when called
                            // back with a SubAppBean first, that bean gets type 7 and a reference
                            // to this error bean, so field writes made after this call are still
                            // visible through it.
                            SendMsg(new EventMessage(18089, (object[] objs) => {
                                SubAppBean substatebean = objs[0] as SubAppBean;
                                if (substatebean != null)
                                {
                                    substatebean.type = 7;
                                    substatebean.errorbean = errorbean;
                                }
                            }, creatorid));

                            // Set false so HandleMessage does not also forward this bean as a
                            // Tip_AnalysysTip.
                            errorbean.isSystemCtrl = false;
                        }
                    }
                    break;
                default:
                    break;
            }

        }
        void HandleNetError(TipsBean msg)
        {

            MessageException errorexpection = (msg as ErrorTipsBean).messageException;
            int value = errorexpection.errorentry.errormsg.msgID;
            switch (value)
            {
                case (int)ErrorID.NetworkToken:
                    {
                        // An expired token is recorded on the stored user info and saved locally
                        // before the tip is shown.
                        DataBase db = new DataBase("userbean");
                        UserInfoBean userinfo = db.Value as UserInfoBean;
                        userinfo.tokenexpired = 1;
                        SendMsg(new MessageBase((int)U2C.UserCtrl_SaveUserInfoToLocal));
                        errorexpection.errorentry.tiptype = ErrorTipType.notifyTip;

                        msg.message = TipString.errors.LOGIN_ERROR;
                        msg.title = "登陆失败";
                        // With yesmsgs cleared, the notification's confirm action sends nothing.
                        msg.yesmsgs = null;

                        // When the network state reads 0 the text switches to the no-network tip;
                        // title and tip type stay as set above.
                        if (Config.getNetState() == 0)
                        {
                            msg.message = TipString.errors.NONETWORK_TIP;
                        }
                    }
                    break;
                case (int)ErrorID.NetworkParseHttpError:
                case (int)ErrorID.NetworkConnect:
                    errorexpection.errorentry.tiptype = ErrorTipType.dialogTip;
                    msg.buttonNames = new string[] { "重试", "取消" };

                    msg.message = TipString.errors.LOGIN_ERROR;
                    msg.title = "登陆失败";

                    // Offline, both buttons re-check the network state and confirming also sends
                    // Check_Config_Net_HandleTryAgin; online, only nomsgs re-checks and yesmsgs is
                    // left as the bean was built.
                    if (Config.getNetState() == 0)
                    {
                        msg.message = TipString.errors.NONETWORK_TIP;
                        msg.buttonNames = new string[] { "设置网络", "取消" };
                        msg.nomsgs = new MessageBase[] {
                        new MessageBase((int)C2C.Check_Config_Net_AsynCheckNetState) };
                        msg.yesmsgs = new MessageBase[]
                         {  new MessageBase((int)C2C.Check_Config_Net_AsynCheckNetState),
                            new MessageBase((int)C2C.Check_Config_Net_HandleTryAgin) };
                    }
                    else
                    {
                        msg.nomsgs = new MessageBase[] {
                        new MessageBase((int)C2C.Check_Config_Net_AsynCheckNetState) };
                    }

                    break;
                case (int)ErrorID.NetworkParseIPAdressError:
                case (int)ErrorID.NetworkNotFoundHost:
                    {

                        errorexpection.errorentry.tiptype = ErrorTipType.customTip;
                        // Unresolvable hosts and addresses get a dedicated network tip id rather
                        // than text set here.
                        msg.id = UITip.Id.CUSTOM_TIP_NETWORKTIP;
                    }
                    break;
                default:
                    break;
            }

        }
        void HandleResError(TipsBean msg)
        {
            ErrorTipsBean errorbean = (msg as ErrorTipsBean);
            MessageException errorexpection = errorbean.messageException;
            int value = errorexpection.errorentry.errormsg.msgID;
            switch (value)
            {
                case (int)ErrorID.BundleError:
                    {
                        // errorentry.info is treated as a TaskBase here; the task type and tag
                        // choose the tip.
                        TaskBase task = errorexpection.errorentry.info as TaskBase;

                        switch (task.type)
                        {
                            case TaskType.DecompressTask:
                                if (task.tag.Contains("packet"))
                                {
                                    // Same hand-off as in HandleDownloadError, but always to the
                                    // CreatorID prefix before '@'.
                                    SendMsg(new EventMessage(18089, (object[] objs) => {
                                        SubAppBean substatebean = objs[0] as SubAppBean;
                                        if (substatebean != null)
                                        {
                                            substatebean.type = 7;
                                            substatebean.errorbean = errorbean;
                                        }
                                    }, task.CreatorID.Split(new char[] { '@' })[0]));


                                    errorexpection.errorentry.tiptype = ErrorTipType.customTip;
                                    errorbean.id = UITip.Id.CUSTOM_TIP_2;
                                    errorbean.title = "安装无法进行";
                                    errorbean.message = "继续或取消会清除错误资源";
                                    errorbean.isSystemCtrl = false;
                                }
                                break;
                            case TaskType.WWWLoadTask:
                                // Scene config and scene hotfix loads become custom install-error
                                // tips with empty text; a "userhead" load keeps system control and
                                // only gets new text and no yes messages.
                                if (task.tag.Contains("sceneconfig") || task.tag.Contains("scenehotfix"))
                                {
                                    SendMsg(new EventMessage(18089, (object[] objs) => {
                                        SubAppBean substatebean = objs[0] as SubAppBean;
                                        if (substatebean != null)
                                        {
                                            substatebean.type = 7;
                                            substatebean.errorbean = errorbean;
                                        }
                                    }, task.CreatorID.Split(new char[] { '@' })[0]));

                                    errorexpection.errorentry.tiptype = ErrorTipType.customTip;
                                    errorbean.id = UITip.Id.CUSTOM_TIP_2;
                                    errorbean.title = "安装配置错误";
                                    errorbean.message = string.Empty;
                                    errorbean.isSystemCtrl = false;
                                }
                                else if (task.tag.Contains("userhead"))
                                {
                                    errorbean.message = "用户信息获取失败";
                                    errorbean.yesmsgs = null;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                default:
                    break;
            }

        }

        void Awake()
        {
            msgids = new ushort[] {
            (ushort)C2C.Error_ApplicationError,
            (ushort)C2C.Error_DataError,
            (ushort)C2C.App_Count_Error_CounterAppDataEvent,
            (ushort)C2C.DecompressError,
            (ushort)C2C.Error_FileError,
            (ushort)C2C.Fetch_DataFromServer_Fail,
            (ushort)C2C.Error_NetError,
            (ushort)C2C.Error_ResError,
            (ushort)C2C.Check_Config_File_Fail};
            RegisterSelf(this, msgids);
        }
        public override bool HandleMessage(MessageBase msg)
        {
            ObjectMessage sgsg = msg as ObjectMessage;
            MessageException errorexpection = sgsg.value as MessageException;
            // The bean is built before dispatch and edited in place by the handler, so the
            // isSystemCtrl test below sees the handler's result.
            TipsBean bean = new ErrorTipsBean(errorexpection);
            DispatchError(msg, bean);
            if (bean.isSystemCtrl)
            {
                SendMsg(new ObjectMessage((int)C2C.Tip_AnalysysTip, bean));
            }

            return true;
        }

        private void DispatchError(MessageBase msg, TipsBean bean)
        {
            switch (msg.msgID)
            {
                case (int)C2C.Error_ApplicationError:
                    HandleApplicationError(bean);
                    break;
                case (int)C2C.Error_DataError:
                    HandleDataError(bean);
                    break;

                // These three ids leave the bean as constructed, so whether they reach
                // Tip_AnalysysTip rests only on the ErrorTipsBean's initial isSystemCtrl.
                case (int)C2C.App_Count_Error_CounterAppDataEvent:
                    break;
                case (int)C2C.DecompressError:
                    break;
                case (int)C2C.Error_FileError:
                    break;
                case (int)C2C.Fetch_DataFromServer_Fail:
                    HandleDownloadError(bean);
                    break;
                case (int)C2C.Error_NetError:

                    HandleNetError(bean);
                    break;
                case (int)C2C.Error_ResError:
                    HandleResError(bean);
                    break;
                // Config file check failures share the resource handler, so their inner ids are
                // matched against ErrorID.BundleError.
                case (int)C2C.Check_Config_File_Fail:
                    HandleResError(bean);
                    break;
                default:
                    break;
            }
        }
    }
}
