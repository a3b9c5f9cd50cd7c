// Install part of the host: the sub-app install pipeline's controllers, preloaded by the boot scene.
using ObdaZa;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterInstall()
        {
            Controllers.AddRange(new[]
            {
                typeof(ResDownloadCtrl), typeof(ResDownloadOrderCtrl), typeof(StreamDownOrderCtrl), typeof(ResModifyOrderCtrl),
                typeof(SubAppResCtrl), typeof(PacketResCtrl), typeof(PacketDataController), typeof(PacketResHotfixCtrl), typeof(AppHotfixCtrl),
            });
        }
    }
}
