namespace BraraRo.IV.Common
{
    /// <summary>
    /// The IV studio's component singleton: the same auto-created, scene-persistent instance as
    /// ObdaZa.SingletonMonoBehaviour.
    /// </summary>
    public abstract class Singleton<T> : ObdaZa.SingletonMonoBehaviour<T> where T : UnityEngine.MonoBehaviour
    {
    }
}
