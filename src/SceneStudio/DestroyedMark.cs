using UnityEngine;

namespace SceneStudio
{
    //删除标记组件: an object carrying it, and its subtree, is left out of selection and saving
    public class DestroyedMark : MonoBehaviour
    {

    }
}
