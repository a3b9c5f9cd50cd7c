// ObdaZa's task, resource, order, scene and user enums.
namespace ObdaZa
{
    /// <summary>FileLoadTask is 0 so a FrameTask, which never sets its type, is run as a file load.</summary>
    public enum TaskType { FileLoadTask = 0, WWWDownTask, HttpDownTask, StreamDataTask, WWWLoadTask, DecompressTask }

    public enum DownloaderErrorID { reserror, httperror, timeout, rangeerror }

    /// <summary>None and none are one value (root code writes None, ObdaZa none; 0 = not compressed).</summary>
    public enum ZipType { none = 0, None = none, lzma = 1 }

    /// <summary>Record codes "path|size|state": a last digit of 1 or more means work is left.</summary>
    public enum ResState
    {
        ResState_UseDownloaded = 10, ResState_UseRemote = 11, ResState_InDown = 12,
        ResState_NeedUpdate = 21, ResState_InUpdate = 22, ResState_NeedDecompress = 31
    }

    public enum InfoType { TextureInfo, ZipInfo, ABInfo, TextInfo, StreamInfo, PacketInfo }

    public enum OrderType { none, downloadResOrder, StreamDataOrder, ResModifyOrder, ResLoadOrder }

    public enum FrameState { Finish }

    /// <summary>Tag groups (typeID / 100 * 100); 301-306 are the packet install states.</summary>
    public enum TypeID { ResStateType = 300 }

    public enum SceneType { inbulid, extend }

    /// <summary>Same numbers as UserInfoBean.type and the 24004 login value.</summary>
    public enum UserType { AdminUser = 0, GuestUser = 1, ThirdPartyUser = 2, AccountUser = 3 }
}
