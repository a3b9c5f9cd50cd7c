/*
 * Empty component; RequireComponent makes Unity add ProjectEditor to the same GameObject.
 */
using UnityEngine;

namespace BraraRo.IV.Test
{
    [RequireComponent(typeof(ProjectEditor))]
    public class ModelTool : MonoBehaviour
    {
    }
}
