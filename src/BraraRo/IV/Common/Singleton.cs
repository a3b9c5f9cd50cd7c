using UnityEngine;

namespace BraraRo.IV.Common
{
    /// <summary>
    /// The IV studio's component singleton, joined with ObdaZa.SingletonMonoBehaviour: a component already
    /// in the scene (found by type, subclasses included) is used; otherwise the base creates one.
    /// </summary>
    public abstract class Singleton<T> : ObdaZa.SingletonMonoBehaviour<T> where T : MonoBehaviour
    {
        private static T found;

        public static new T Instance
        {
            get
            {
                if (found == null)
                    found = FindObjectOfType<T>();
                return found != null ? found : ObdaZa.SingletonMonoBehaviour<T>.Instance;
            }
        }
    }
}
