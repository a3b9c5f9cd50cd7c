using UnityEngine;

namespace SceneStudio
{
    /// <summary>
    /// MonoBehaviour singleton of the studio managers: the same as the IV studio's (BraraRo.IV.Common.Singleton).
    /// </summary>
    public abstract class Singleton<T> : BraraRo.IV.Common.Singleton<T> where T : MonoBehaviour
    {
    }
}
