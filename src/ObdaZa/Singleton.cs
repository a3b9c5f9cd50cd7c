/*
 * Gives each class T one lazily created, shared instance, built through T's public parameterless
 * constructor.
 */
namespace ObdaZa
{
    public class Singleton<T> where T : class, new()
    {
        private static readonly object syslock = new object();
        private static T _instance;
		
        public static T Instance
        {
            // double checked locking, only one thread instantiates it.
            get
            {
                // The outer check skips the lock once the instance exists, and the inner check
                // stops two waiting threads from both creating one.
                if (_instance == null)
                {
                    lock (syslock)
                    {
                        if (_instance == null)
                            _instance = new T();
                    }
                }
                return _instance;
            }
        }
    }
}
