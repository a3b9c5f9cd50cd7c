/*
 * DefaultTransformData is an empty marker component, and DefaultTransformManager applies
 * ComponentManager's add, remove and select operations to it.
 */
using UnityEngine;

namespace SceneStudio
{
    //原始位置Tag组件
    public class DefaultTransformData : MonoBehaviour
    {
        public DefaultTransformData()
        {
        }
    }

    //原始位置管理器
    //管理当前所有已添加DefaultTransformData脚本的物体
    public class DefaultTransformManager : ComponentManager<DefaultTransformData>
    {

    }
}
