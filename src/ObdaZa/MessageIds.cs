// ObdaZa's message ids: one ushort space, category = id / MessageDef.MsgSpan (3000). Names that are the
// same message are defined from one another; unconstrained names take free ids at block + 500 and up.
namespace ObdaZa
{
    public static class MessageID
    {
        // Category blocks, compared with MessageBase.getMessageID().
        public const ushort CenterMsg = 0, DownMsg = 3000, ResourceMsg = 6000, NetMsg = 9000, ErrorMsg = 12000,
            UIMsg = 15000, DataMsg = 18000, SceneMsg = 21000, UserMsg = 24000, ApplicationMsg = 27000,
            HotfixMsg = 30000, IAPMsg = 33000, ViewModelMsg = 36000;

        // Managers' error broadcasts (ErrorCenterController listens to them as C2C.*).
        public const ushort DownMsgErr = 12001, ResourceMsgErr = 12002, DataMsgErr = 12004;

        // Download runners (ResDownloadCtrl registers 3001-3010).
        public const ushort DldFinish = 3008, DldErr = 3009, DldPeopleNumber = 3006;
        public const ushort DldFail = 18034;                       // as WWWDownRunnerFinishState's failure id

        // Shelf (ObdaZa.SubAppUI) and detail panel (ObdaZa.SubAppPanelCtrl).
        public const ushort UPDATE_ADD_SUBAPP = 15042;             // SubAppDataController sends tiles on 15042
        public const ushort PANELACTION_ENTEASYMODEL = CS_StartSubApp, PANELACTION_LEAVEEASYMODEL = CS_RelDelState; // delete mode on / off
        public const ushort PANEL_SELETYPE_UPDATE = 15503, SUBAPP_REFRESH = 15504, SUBAPP_UIINITED = 15505, SUBAPP_UIUPDATED = 15506;
        public const ushort SUBAPP_UIUNFEPARED = 15035;            // SubAppDataController: the list is still empty after the merge
        public const ushort COMMAND_GET_SUBAPPLIST = 18085;        // SubAppDataController: request the list from the server
        public const ushort RE_LOCAL_SUBAPP_SELECTED = 15044;      // SubAppMsgUI tap sends 15044 with the SubAppBean
        public const ushort SUBAPP_TAG_UPDATED = 15036;            // SubAppDataController sends 15036 with the bean after each info file
        public const ushort SUBAPP_BUTTON_DOWN_UPDATED = 15509, PANELACTION_EVENT = 15510;
        public const ushort TERM_PANELACTION_EVENT = 15047;        // UpdatePanelUI sends 15047 with a SubAppPanelTranID
        public const ushort COMMAND_SUBAPP_PAUSEDOWN = 18032;      // SubAppDataController pauses an install by appid on 18032
        public const ushort DELETE_UNZIPFILE = 6022, COMMAND_REMOVE_LOCALSUBAPP = 18090; // SubAppMsgUI uninstall: 18090, 6022, 18021
        public const ushort COMMAND_OPEN_TIPS = 15004;             // DialogTipUI (TipsBean)
        public const ushort INTER_UPDATE_DETERMINE = MsgIDUtils.PacketResHotfixCtrl_clear; // the packet leaves the update check
        public const ushort SUBAPP_OPTION_EVENT = 18091;           // UpdatePanelUI: 18091, 18030, 15047(download)
        public const ushort COMMAND_RESUME_DOWN = 18030;
        public const ushort COMMAND_LOCAL_ADDSUBAPP = CoreMsgID.DownlaodSubAppOrder;
        public const ushort TO_NETWORK_SETTING = (ushort)GlobalDefine.Application_systemSetting;
        public const ushort COMMAND_UI_LOADSCENE = (ushort)GlobalDefine.Application_reloadscene;

        // Shelf tile and panel states (root SubAppUITrans.cs).
        public const ushort CS_GetSubAppResConfig = 18015;         // PacketDataController: EventMessage appid -> PacketResConfig
        public const ushort CS_ReloadPreviewPicItemListSlide = 15016; // SteamDataImage: reload its uri
        public const ushort CS_DownSubAppResFiles = 18538;         // SubAppDataController starts the update order the check queued
        public const ushort CS_StopDownSubAppReplace = 18087;      // SubAppDataController pauses running installs
        public const ushort CS_RefreshDownLocalList = 18088;       // SubAppDataController sends every app to the shelf again
        public const ushort CS_StartSubApp = 15038, CS_RelDelState = 15039, CS_DelApp = RE_LOCAL_SUBAPP_SELECTED; // as SubAppMsgUI's click: 15039 + 15044
        public const ushort SS_GetDownSubAppReplaceProgress = (ushort)C2O.Order_GetDownloadOrderProgressByCreatorID;
    }

    /// <summary>Ids of the application, scene and panel states (root code).</summary>
    public static class MsgID
    {
        public const ushort app_open_start_scene = 27501, app_load_next_scene = SceneMsgID.showScene, app_init_camera = 27503, // next scene loaded (SceneBean)
            app_reload_application = 27504, app_gl_isnotsupport_ar = 27505;
        public const ushort show_sys_mess = (ushort)WindowMsgID.DialogMsgTip, show_tips = (ushort)WindowMsgID.OpenMsgTip;
        public const ushort pack_error = (ushort)ErrorMsgID.TipError;  // carries the app's ErrorTipsBean
        public const ushort ui_hot_updata = (ushort)C2C.Hotfix_StartGetConfig, ui_activate = 15514, ui_after_activate = 15515, ui_before_deactivate = 15516;
        public const ushort mainscene_refresh = 15050, update_application = 15064;
        public const ushort extendscene_change_main_scene = 21501, extendscene_change_change_lightmanager = 21502;
        public const ushort getDataHotConfig = MessageID.CS_GetSubAppResConfig, getHotPercent = MessageID.SS_GetDownSubAppReplaceProgress;
        public const ushort stop_app_down = 15517, hot_down_fail = 15518;
    }

    public static class MsgIDUtils
    {
        public const ushort t_NETWORK = 9001, t_NETWORK_WXREQACCESSTOKEN = 9008, t_NETWORK_WXREFRESHTOKEN = 9009,
            t_NETWORK_WXREQUSERINFO = 9010, t_NETWORK_GETALLUSERAPP = 9013, t_NETWORK_GETFREEUSERAPP = 9014;
        public const ushort t_NETWORK_NETPACKETRESCONFIG_ADD = 30501, t_NETWORK_NETPACKETRESCONFIG_DEQUEUE = 30015,
            PacketResHotfixCtrl_clear = 30016, PacketResHotfixCtrl_clear_all = 30502;
        public const ushort AssetLoadModle = MessageCenter.RESOURCE_PACKET_CHECK_UPDATE_INFO;
        public const ushort StreamDataOrder = OrderMsgID.AddAndAssignOrder;
        public const ushort UnloadSceneOrder = (ushort)GlobalDefine.Application_loadscene;
        public const ushort XluaHotfixCtrl_InitScript = 30503, XluaHotfixCtrl_ClearScene = 30504, XluaHotfixCtrl_Require = 30505,
            XluaHotfixCtrl_RegisterClass = (ushort)global::IDDefine.LuaController_Register,
            XluaHotfixCtrl_UnRegisterClass = (ushort)global::IDDefine.LuaController_Unregister,
            XluaHotfixCtrl_Require_assetbundle = MessageCenter.XLUA_LOAD_XLUA_COMPLETE; // the xlua.bundle load order, finished
    }

    public static class SceneMsgID
    {
        // One id per scene step for whichever scene controller is loaded: shown (SceneBean), left (change), exit.
        public const ushort enterBrowserScene = 21001, launchSubApp = showScene, SubAppToFront = 21003, SubAppToBack = 21005,
            SubAppReLaunch = 21006; // 21004 is BrowserSceneController's own exit id
        public const ushort enterMainScene = 21011, showScene = 21012, disableScene = 21013, enableScene = 21014,
            changeMainScene = SubAppReLaunch, exitMainScene = 21004;
        public const ushort enterExtendScene = 21021, changeExtendScene = SubAppReLaunch, exitExtendScene = 21004;
    }

    public static class CoreMsgID
    {
        public const ushort DownlaodSubAppDataOrder = 6037, DownlaodSubAppOrder = 6038;
        public const ushort LoadSubAppConfigOrder = MessageCenter.RESOURCE_APPLICATION_NEED_INIT_PACKET_APP,
            LoadSubAppSceneOrder = MessageCenter.RESOURCE_APPLICATION_INIT_PACKET_SCENE,
            LoadSubAppHotfixOrder = MessageCenter.RESOURCE_APPLICATION_INIT_PACKET_APP;
        public const ushort LoadSubAppConfigOrderSucceed = MessageCenter.RESOURCE_APPLICATION_INIT_PACKET_CONFIG_FINISH,
            LoadSubAppHotfixOrderSucceed = MessageCenter.XLUA_LOAD_XLUA_COMPLETE,
            FilePreprocessSucceeded = MessageCenter.ORDER_FINISHED_GET_ONLINEAPP_INFO,
            CheckSubAppDataSucceed = MessageCenter.ORDER_FINISHED_GET_ONLINEAPP_CONFIG,
            OrderCompletedMsgId = OrderMsgID.OrderFinish;
    }

    public static class UIMsgID
    {
        public const ushort AuthMsg = 15519, CloseAuthPanel = 15520;
        public const ushort AddOrder = OrderMsgID.AddAndAssignOrder;
    }

    /// <summary>Order bookkeeping (OrderCenterController and the order controllers; Data block).</summary>
    public static class OrderMsgID
    {
        public const ushort AddAndAssignOrder = 18024, AddOrder = 18502, OrderFinish = 18026, CancleOrder = 18027;
        public const ushort RegisterModifyOrder = 18503, RegisterModifyOrderOnlyQueue = 18504, RegisterModifyOrderSucceed = 18505,
            RegisterModifyOrderEnd = 18506, RegisterModifyOrderContinue = 18507, SubmitOrder = 18508;
        public const ushort TaskSucceed = 18072, TaskError = 18070; // decompress runner finish (task) / failure (CreatorID)
    }

    /// <summary>Resource task control (ResourceTaskCtrl; Resource block).</summary>
    public static class TaskMsgID
    {
        public const ushort CreateTask = 6001, StartTask = 6002, PautseTask = 6003, ExitTask = 6004,
            TaskError = 6005, ExitAllTask = 6006, ContinueTask = 6007; // 6005: decompress runner error with the task
    }

    /// <summary>OrderCenterController's dispatch ids and the load runner's outcomes.</summary>
    public static class MainMsgID
    {
        public const ushort MainFinish = 18509;
        public const ushort AssignTask = (ushort)C2O.Order_HandleContinueDownloadTask,
            HandleStreamData = (ushort)C2O.StreamOrder_HandleContinueDownloadTask,
            HandelResMd = OrderMsgID.RegisterModifyOrderOnlyQueue,
            HandleResLoad = MessageCenter.ORDER_PROXY_CREATE;
        public const ushort ResLoadFinish = 18062, ResLoadFailed = 18060; // as FrameTaskRunner's finish/fail ids
    }

    public static class ResMsgID
    {
        public const ushort LoadError = TaskMsgID.TaskError;
    }

    public partial class MessageCenter
    {
        public const ushort ORDER_ADD_PREPROCESS = OrderMsgID.AddAndAssignOrder;
        // ResLoadOrderCtrl (Data block).
        public const ushort ORDER_CREATE_RESLOAD = 18510, ORDER_START_RESLOAD = 18511, ORDER_PAUSE_RESLOAD = 18512,
            ORDER_STOP_RESLOAD = (ushort)C2O.Order_StopReasourceDownloadOrder, ORDER_PROXY_CLEAR = 18513, ORDER_PROXY_CREATE = 18514;
        public const ushort ORDER_UPDATE_RESLOAD = 18062, ORDER_DISPOSED_RESLOAD = 18060;
        public const ushort ORDER_SCHEDULE_REGIST = TaskMsgID.CreateTask, ORDER_SCHEDULE_START = TaskMsgID.StartTask,
            ORDER_SCHEDULE_PAUSE = TaskMsgID.PautseTask, ORDER_SCHEDULE_STOP = TaskMsgID.ExitTask;
        public const ushort ORDER_SCHEDULE_ORDER_FINISH = OrderMsgID.OrderFinish, ORDER_SCHEDULE_ORDER_REMOVE = OrderMsgID.CancleOrder,
            ORDER_FINISHED_CLEARALLORDER = 18515;
        // PacketResCtrl (Resource block) and its outputs.
        public const ushort RESOURCE_PACKET_INIT_INITINSTALLPACKETINFO = 6019, RESOURCE_PACKET_CHECK_UPDATE_INFO = 6501,
            ORDER_FINISHED_LOADORDERCTRL = 6502, ORDER_FINISHED_DOWNLOADORDER_PACKETRES = MessageID.DELETE_UNZIPFILE,
            ORDER_FINISHED_GET_ONLINEAPP_INFO = 6503, RESOURCE_PACKET_NEEDDELETREPACKETID = 6504;
        public const ushort ORDER_FINISHED_DECOMPRESS = 18017, ORDER_INIT_INSTALLPACKET_START = 18016,
            ORDER_UPDATE_PACKETRES_TASKPRODUCE = 18019 /* update order produced: PacketDataController tags 302 */, ORDER_FINISHED_GET_ONLINEAPP_CONFIG = 18086;
        // ApplicationResCtrl (Resource block).
        public const ushort RESOURCE_APPLICATION_INIT_PACKET_APP = 6505, RESOURCE_APPLICATION_NEED_INIT_PACKET_APP = 6506,
            RESOURCE_APPLICATION_INIT_PACKET_SCENE = 6507, RESOURCE_APPLICATION_DOWNLOADRES = CoreMsgID.DownlaodSubAppOrder;
        public const ushort RESOURCE_APPLICATION_INIT_PACKET_CONFIG_FINISH = 18020, XLUA_LOAD_XLUA_COMPLETE = 30509;
    }

    public enum SYSTEM_MSG : ushort
    {
        CONTEXTMESSAGE = 1, OBJECTMESSAGE = 2, // MessageCenter's own (Center block, never routed)
        DOWNMSG_ERROR = MessageID.DownMsgErr, RESOURCEMSG_ERROR = MessageID.ResourceMsgErr, NETMSG_ERROR = 12003,
        DATAMSG_ERROR = MessageID.DataMsgErr, APPMSG_ERROR = 12005, USERMSG_ERROR = 12008, SCENEMSG_ERROR = 12010,
        UIMSG_ERROR = 12011, HOTFIXMSG_ERROR = 12012, IAPMSG_ERROR = 12014, VIEWMODELMSG_ERROR = 12016
    }

    public enum ErrorMsgID : ushort
    {
        NetError = (ushort)SYSTEM_MSG.NETMSG_ERROR, HotfixError = (ushort)SYSTEM_MSG.HOTFIXMSG_ERROR,
        TipError = 12020, ErrorMessage = 12021, ErrorBeanNodeMessage = 12022, OpenErrorReport = 12023
    }

    /// <summary>The prompt windows: DialogTipUI 15004, NotifyTipsUI 15003, CustomTipsUI 15005.</summary>
    public enum WindowMsgID : ushort { NotifyMsgTip = 15003, DialogMsgTip = 15004, OpenMsgTip = 15005 }

    /// <summary>The id of the message whose handler failed, as ErrorCenterController tells them apart.</summary>
    public enum ErrorID
    {
        NetworkFetchDataError = MessageID.DldErr,          // ResDownloadCtrl throws on 3009 with the task
        BundleError = TaskMsgID.TaskError,                 // ResourceTaskCtrl throws on TaskError with the task
        NetworkConnect = MsgIDUtils.t_NETWORK_WXREQACCESSTOKEN, NetworkToken = MsgIDUtils.t_NETWORK_WXREFRESHTOKEN,
        NetworkParseHttpError = MsgIDUtils.t_NETWORK_WXREQUSERINFO,
        NetworkParseIPAdressError = MsgIDUtils.t_NETWORK_GETALLUSERAPP, NetworkNotFoundHost = MsgIDUtils.t_NETWORK_GETFREEUSERAPP,
        ApplicationDataError = 27506
    }

    public enum C2C : ushort
    {
        // ErrorCenterController's inputs: the managers' error broadcasts.
        Fetch_DataFromServer_Fail = MessageID.DownMsgErr, Error_ResError = MessageID.ResourceMsgErr,
        Error_NetError = (ushort)ErrorMsgID.NetError, Error_DataError = MessageID.DataMsgErr, Error_ApplicationError = (ushort)SYSTEM_MSG.APPMSG_ERROR,
        App_Count_Error_CounterAppDataEvent = 12030, DecompressError = 12031, Error_FileError = 12032, Check_Config_File_Fail = 12033,
        Check_Config_Net_AsynCheckNetState = 12034, Check_Config_Net_HandleTryAgin = 12035,
        Tip_AnalysysTip = (ushort)ErrorMsgID.TipError,
        // AppHotfixCtrl (Hotfix block) and what it sends.
        Base_Config_DisableHotfix = 30510, Hotfix_StartGetConfig = 30511, Hotfix_ConfigGetEnd = 30512,
        Request_App_Hotfix_UpdateApp = 30024, Base_Config_DisableCheckUpdate = 30025, Base_Config_AbletoCheckUpdate = 30513,
        App_State_AppBeforeUpdate = 30514, Base_UpdateAppConfigInfo = 15058, Dialog_ShowDialogTip = (ushort)WindowMsgID.DialogMsgTip
    }

    public enum C2D : ushort { Login_Account = 18102, Login_GetModuleDataFromServer = 18096, UserCtrl_GetUserBelongsSubAppListfromServer = 18085 }

    public enum U2C : ushort { UserCtrl_SaveUserInfoToLocal = 24501 }

    /// <summary>Download (C2O.Order_*) and stream (C2O.StreamOrder_*) order controllers; Data block.</summary>
    public enum C2O : ushort
    {
        Order_CheckContainOrderByCreatorID = 18520, Order_DeleteAll = 18522, Order_StopReasourceDownloadOrder = 18031,
        Order_GetTaskByCreatorIDAndResid = MessageID.COMMAND_RESUME_DOWN,   // StringMessage appid: start the queued order's tasks
        Order_GetOrderState = MessageID.COMMAND_SUBAPP_PAUSEDOWN,           // StringMessage appid: pause them
        Order_RegisterReasourceDownloadOrder = 18041, // ResDownloadCtrl turns runner progress 3008 into 18041
        Order_GetDownloadOrderProgress = 18524, Order_HandleContinueDownloadTask = 18525,
        Order_DeleteOrder = MessageID.DldFail,              // a download runner stopped or failed reports its CreatorID: the order is dropped
        Order_SetOrderProgessChangedEvent = 18527, Order_GetDownloadOrderProgressByCreatorID = 18528, Order_ClearCache = 18529,
        Order_HandleOrder = OrderMsgID.AddAndAssignOrder,
        StreamOrder_CheckContainOrderByCreatorID = 18530, StreamOrder_GetTaskByCreatorIDAndResid = 18531, StreamOrder_DeleteAll = 18532,
        StreamOrder_StopReasourceDownloadOrder = Order_StopReasourceDownloadOrder, StreamOrder_GetOrderState = 18533,
        StreamOrder_RegisterReasourceDownloadOrder = 18052, // ...and stream progress into 18052
        StreamOrder_HandleContinueDownloadTask = 18534, StreamOrder_ClearCache = 18536,
        StreamOrder_DeleteOrder = 18049,                    // the stream runner reports a failed last task by CreatorID on 18049: the order is dropped
        Order_StreamUpdate2 = 18537
    }

    /// <summary>Order controllers to ResDownloadCtrl: 3002 start, 3003 pause, 3004 stop, 3005 stop all.</summary>
    public enum O2T : ushort { Task_StartAllTask = 3002, Task_StopAllTask = 3003, Task_RemoveAllTask = 3004, Task_DeleteAllTask = 3005 }

    public enum O2C : ushort { Order_DeleteOrder_Ret = OrderMsgID.CancleOrder }

    public enum O2S : ushort { Task_StopTask = 30515, Task_StartTask = 30516 }

    public static class UITip
    {
        /// <summary>CustomTipsUI panel ids (TipsBean.id).</summary>
        public static class Id
        {
            public const int CUSTOM_TIP_2 = 2, CUSTOM_TIP_NETWORKTIP = 3;
        }
    }

    public enum GlobalDefine : ushort
    {
        // Data block: BrowserDataController, user data controllers, NativeDataController.
        Data_init = 18001, Config_load = 18002, UnZip_unZipFinish = 18003, UnZip_unZipFail = 18004, Update_unZipFinish = 18005,
        RecoverExtensionOrder = 18006, NetMessage_NetDisconnect = 18007,
        NetMessage_WifiConnect = 18077, NetMessage_MobileConnect = 18078, // WXUserDataController asks for the user again on both; SubAppDataController pauses on mobile
        DownLoad_startload = OrderMsgID.AddAndAssignOrder,
        Config_changeSystemConfig = 18075,                 // SwitchMsgUI's PlayerPrefsBean, as WXUserDataController registers it
        User_guestinit = 18107, User_guestload = 18108, User_guestother = 18109, User_guestsave = 18110, User_guestclear = 18111,
        User_guestheadimg = 18112, User_guestgetdata = 18113, User_guestonlywifi = 18116, // GuestUserWidget's numbers
        User_init = 18118, User_load = 18119, User_other = 18120, User_save = 18121, User_clear = 18122,
        User_getdata = 18124, User_onlywifi = 18126,      // AdminUserWidget's numbers
        // User block: UserInfoController.
        Login_init = 24001, KeyID_userType = 24004, User_saveSuccess = 24005, Network_setHeaderContent = 24008,
        // Application block: BrowserApplicationCtrl.
        Application_init = 27001, Application_active = 27002, Application_pause = 27003, Application_resume = 27004,
        Application_quit = 27005, Application_opensubapp = 27006, Application_reloadscene = 27007,
        Application_systemSetting = 27008, Application_unloadscene = 27009,
        Application_loadscene = 27014, Application_toMain = 27018, // UserInfoController sends 27014 (SceneBean) and 27018
        Scene_afterloadScene = 27010,
        Scene_beforeloadScene = 15085,                     // ScreenOrientationPanelUI (rotate hint for the next scene)
        Loading_loadscene = CoreMsgID.LoadSubAppSceneOrder,
        Reporter_open = (ushort)ErrorMsgID.OpenErrorReport,
        AinmeGeneral_PlayAnime = 15521
    }
}

/// <summary>XLuaBehaviour's (un)register ids, handled by XluaHotfixCtrl (Hotfix block).</summary>
public enum IDDefine : ushort { LuaController_Register = 30506, LuaController_Unregister = 30507 }
