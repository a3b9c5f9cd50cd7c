using UnityEngine;

namespace SceneStudio
{
    //灯光管理器
    //管理当前所有已添加Light脚本的物体
    public class LightManager : ComponentManager<Light>
    {
    }
}
