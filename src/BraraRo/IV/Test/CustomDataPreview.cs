/*
 * MonoBehaviour with one public GameObject field for a preview target.
 */
using UnityEngine;
using Debug = System.Diagnostics.Debug;

namespace BraraRo.IV.Test
{
    public class CustomDataPreview : MonoBehaviour
    {
        public GameObject PreviewTarget;
    }
}
