// The app's own type and tag codes used by the root controllers (SubAppBean.type, TagBase groups, menu and network codes).

/// <summary>SubAppBean.type codes (tag group 0), as SubAppDataController and ErrorCenterController set them.</summary>
public static class AppTypes
{
    public const ushort cloud = 1, local = 2, download = 3, pendingdown = 4, update = 5, decompress = 6, error = 7, redownload = 8;
}

/// <summary>The same codes as AppTypes, as the detail panel's download state names them.</summary>
public static class StateType
{
    public const ushort local = AppTypes.local, error = AppTypes.error, pendingdown = AppTypes.pendingdown, decompress = AppTypes.decompress;
}

/// <summary>Where a shelf entry came from (tag group 400; 403 shows "install" on the detail panel).</summary>
public enum SubAppOriginType { custom = 401, cloud = 402, import = 403 }

/// <summary>What a packet's install-state tag (group 300) says is pending, as the detail panel reads it: 302 an update
/// found by the check, 301 downloaded but not unpacked, 306 a download started (SubAppDataController maps 301/306 the same way).</summary>
public enum UpdateType { updateData = 302, updateBinary = 301, downloadAsset = 306 }

/// <summary>PacketResConfig update-check tags: an installed packet (state tag 303) waits for the check;
/// one found too old gets the tile's "update" type, which SubAppUITrans reads from resconfig.Tags.</summary>
public static class SubAppTypes
{
    public const ushort waitApp = 303, updateApp = AppTypes.update;
}

/// <summary>Which info files a SubAppBean's origin tag asks for (SubAppDataController sends 6037 with beans tagged by origin):
/// remote files for cloud and imported apps, local ones for custom apps.</summary>
public enum DataSeriveCfgType { subAppConfig = SubAppOriginType.cloud, subAppicon = SubAppOriginType.import, localsubAppConfig = SubAppOriginType.custom }

/// <summary>Network codes of the native getNetworkType: 0 none, 1 Wi-Fi, 2 mobile, 3 other.</summary>
public static class NetWorkState
{
    public const int WIFI = 1;
}

/// <summary>Login menu entries; the same numbers as UserType (sent as the 24004 value).</summary>
public enum MainmenuType { MainmenuTypeBRAVALIX = 0, MainmenuTypeCoreApp = 1, MainmenuTypeZentedex = 2 }
