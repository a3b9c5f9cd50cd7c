// The IV part: the sub-app scene "IVScene" holds the IV studio's StudioDataManager (a scene object, named after its class).
using BraraRo.IV;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static partial class Scenes
    {
        public const string IVScene = "IVScene";

        static partial void RegisterIV()
        {
            SceneManager.RegisterScene(IVScene, s => new GameObject(nameof(StudioDataManager), typeof(StudioDataManager)));
        }
    }
}
