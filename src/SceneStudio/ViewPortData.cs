using UnityEngine;

namespace SceneStudio
{
    //视角Tag组件: marks an object as a camera viewport
    public class ViewPortData : MonoBehaviour
    {

    }
}
