/*
 * Gives each MonoBehaviour type T one lazily created component, kept on its own GameObject that
 * survives scene loads. Static fields belong to each closed generic type, so every T has its own
 * instance and quitting flag.
 */
namespace ObdaZa
{
    using UnityEngine;
    
    public abstract class SingletonMonoBehaviour<T> : MonoBehaviour
        where T : MonoBehaviour
    {
        private static T _instance;
        /// <summary>
        /// Once set, Instance stops creating objects and returns whatever _instance holds, possibly
        /// null.
        /// </summary>
        private static bool _applicationIsQuitting = false;
        protected SingletonMonoBehaviour()
        {
        }

        public static T Instance
        {
            get
            {
                if (_instance == null && _applicationIsQuitting == false)
                    _instance = SingletonMonoBehaviour<T>.Create();

                return _instance;
            }
        }

        private static T Create()
        {
            // The GameObject is named after T and gets T added at construction, so GetComponent
            // finds it at once.
            GameObject obj = new GameObject(typeof(T).Name, typeof(T));
            DontDestroyOnLoad(obj);
            return obj.GetComponent<T>();
        }

        protected virtual void OnApplicationQuit()
        {
            // Destroying the object and clearing the field here means later Instance reads return
            // null instead of building a new object during shutdown.
            SingletonMonoBehaviour<T>._applicationIsQuitting = true;
            if (null == _instance)
                return;

            Destroy(_instance.gameObject);
            _instance = null;
        }

        protected virtual void OnDestory()
        {
            SingletonMonoBehaviour<T>._applicationIsQuitting = true;
        }

    }
}
