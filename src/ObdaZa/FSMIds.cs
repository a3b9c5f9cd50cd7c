// ObdaZa's FSM state and transition ids (ushort, 0 = none, below 256; a transition's value is its target state's id).
namespace ObdaZa
{
    // Download runners (Http, WWW, StreamData) share one family: 1-10.
    public enum DownloaderTranID
    {
        /// <summary>
        /// A transition's value equals its target state's id, so error (3) leads to
        /// DownloaderStateID.error (3) and downfinish (7) to finish (7); init (1) and download (8)
        /// have no member in DownloaderStateID.
        /// </summary>
        init = 1, active = 2, error = 3, pause = 4, stop = 5, save = 6, downfinish = 7, download = 8,
        /// <summary>
        /// Because both names are 5, ToString on a value of 5 may show either name.
        /// </summary>
        timeout = stop, // HTTP runners reach their stop state by timeout; a stop request is the same transition
        resumebroken = 10
    }

    public enum DownloaderStateID { active = 2, error = 3, pause = 4, stop = 5, save = 6, finish = 7 }

    public static class HttpWorkStateID
    {
        public const ushort init = 1, active = 2, error = 3, pause = 4, stop = 5, save = 6, finish = 7;
    }

    public enum DownloadHandlerStateID { ActiveState = 2, ErrorState = 3, PauseState = 4, StopState = 5, SaveState = 6, FinishState = 7 }

    /// <summary>
    /// start takes the value of DownloaderTranID.download (8), which has no matching
    /// DownloadHandlerStateID.
    /// </summary>
    public enum DownloadHandlerTranID { error = 3, pause = 4, stop = 5, save = 6, finish = 7, start = DownloaderTranID.download }

    // Resource runners (WWW load, decompress, file load): 51-56.
    public enum FSMStateID { InitState = 51, ActiveState = 52, ErrorState = 53, PauseState = 54, StopState = 55, FinishState = 56 }

    /// <summary>
    /// Each transition carries the id of the FSMStateID it leads to, as start 52 to ActiveState and
    /// finish 56 to FinishState; InitState 51 has no transition.
    /// </summary>
    public enum ResHandlerTranID { start = 52, error = 53, pause = 54, stop = 55, finish = 56 }

    public static class ResWorkStateID
    {
        public const ushort active = 52, error = 53, pause = 54, stop = 55, finish = 56;
    }

    // Book detail panel (ObdaZa.SubAppPanelCtrl): 100-110.
    public enum SubAppPanelTranID
    {
        open = 101, close = 102, local = 103, cloud = 104, update = 105, download = 106, pendingdown = 107,
        /// <summary>
        /// decompress is an alias of zip (108), so both names lead to the same state,
        /// SubAppPanelStateID.Zip.
        /// </summary>
        zip = 108, decompress = zip, error = 109, loading = 110
    }

    public static class SubAppPanelStateID
    {
        public const ushort Open = (ushort)SubAppPanelTranID.open, Update = (ushort)SubAppPanelTranID.update,
            Zip = (ushort)SubAppPanelTranID.zip, PendingDown = (ushort)SubAppPanelTranID.pendingdown;
    }

    // Shelf tile (SubAppMsgUI): 111-118.
    public enum SubAppUITranID { init = 111, cloud, download, update, error, local, delete, decompress }

    /// <summary>
    /// Same values as SubAppUITranID from 111 to 117, with del matching delete; 118 (decompress)
    /// has no member here.
    /// </summary>
    public enum SubAppUIID { init = 111, cloud, download, update, error, local, del }

    public static class SubAppUIStateID
    {
        public const ushort Init = 111, Cloud = 112, Down = 113, Update = 114, Error = 115, Local = 116, Del = 117, Zip = 118;
    }

    // Application (151-152) and scene controllers (201-206; the literals 202/203/204/206 in root code).
    public enum ApplicationTranID { init = 151, active = 152 }

    public enum SceneTranID { init = 201, change = 202, exit = 203, pause = 204, active = 206 }

    /// <summary>State ids of the root state classes.</summary>
    public static class StateID
    {
        public const ushort app_init = (ushort)ApplicationTranID.init, app_active = (ushort)ApplicationTranID.active;

        public const ushort browserscene_init = (ushort)SceneTranID.init, browserscene_change = (ushort)SceneTranID.change,
            browserscene_exit = (ushort)SceneTranID.exit, browserscene_pause = (ushort)SceneTranID.pause, browserscene_active = (ushort)SceneTranID.active;
        /// <summary>
        /// Main and extend scene states reuse the browser scene numbers (201-206), so a state id
        /// alone does not tell which scene kind it belongs to.
        /// </summary>
        public const ushort mainscene_init = browserscene_init, mainscene_change = browserscene_change,
            mainscene_exit = browserscene_exit, mainscene_pause = browserscene_pause, mainscene_active = browserscene_active;
        public const ushort extendscene_init = browserscene_init, extendscene_change = browserscene_change,
            extendscene_exit = browserscene_exit, extendscene_pause = browserscene_pause, extendscene_active = browserscene_active;

        /// <summary>
        /// subapp_init is the only literal here (100); the other subapp ids take the panel
        /// transition values.
        /// </summary>
        public const ushort subapp_init = 100, subapp_close = (ushort)SubAppPanelTranID.close, subapp_cloud = (ushort)SubAppPanelTranID.cloud,
            subapp_local = (ushort)SubAppPanelTranID.local, subapp_loading = (ushort)SubAppPanelTranID.loading,
            subapp_down = (ushort)SubAppPanelTranID.download, subapp_error = (ushort)SubAppPanelTranID.error;
    }
}
