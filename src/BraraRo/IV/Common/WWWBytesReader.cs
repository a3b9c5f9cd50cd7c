/*
 * A singleton component that survives scene loads, fetches a URI's bytes with Unity's WWW in a
 * coroutine and passes them to a callback, or passes null on error.
 */
using System;
using System.Collections;
using UnityEngine;

namespace BraraRo.IV.Common
{
    public class WWWBytesReader : Singleton<WWWBytesReader>
    {
        void Start()
        {
            // Keeps the object, and with it any coroutines still running, when a new scene loads.
            DontDestroyOnLoad(gameObject);
        }

        public void Load(Uri uri, Action<byte[]> loadAction)
        {
            StartCoroutine(GetBytesByWWW(uri, loadAction));
        }

        IEnumerator GetBytesByWWW(Uri uri, Action<byte[]> loadAction)
        {
            // The URI is unescaped before the request is made, and the same string appears in the
            // warning.
            WWW www = new WWW(Uri.UnescapeDataString(uri.AbsoluteUri));
            yield return www;
            if (www != null && string.IsNullOrEmpty(www.error))
            {
                loadAction.Invoke(www.bytes);
            }
            else
            {
                Debug.LogWarning("Get bytes by WWW failed, path:" + Uri.UnescapeDataString(uri.AbsoluteUri));
                loadAction.Invoke(null);
            }
        }
    }
}
