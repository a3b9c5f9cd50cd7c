// Stand-in for Unity's AudioClip and VideoPlayer: plain asset/component types; nothing is heard or shown.
namespace UnityEngine
{
    public class AudioClip : Object { }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour { }
}
