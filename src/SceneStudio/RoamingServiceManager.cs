using UnityEngine;

namespace SceneStudio
{
    //全景点管理器
    //管理当前所有已添加RoamingServiceData脚本的物体
    public class RoamingServiceManager : ComponentManager<RoamingServiceData>
    {

    }

    //全景点Tag组件
    public class RoamingServiceData : MonoBehaviour
    {

    }
}
