using UnityEngine;

namespace SubScene
{
    /// <summary>
    /// 图片跟踪相关信息类
    /// </summary>
    public class MarkerInfo
    {
        /// <summary>
        /// 当前打开场景相对路径
        /// </summary>
        public string projectPath;

        /// <summary>
        /// 当前场景guid
        /// </summary>
        public string sceneGuid;

        /// <summary>
        /// 当前场景名称
        /// </summary>
        public string sceneName;

        /// <summary>
        /// 当前图片跟踪名称
        /// 来自于标注的“图片跟踪配置表”
        /// </summary>
        public string pageName;

        /// <summary>
        /// 当前图片跟踪模型名称(无时为空)
        /// 来自于标注的“图片跟踪配置表”
        /// </summary>
        public string modelName;

        /// <summary>
        /// 当前图片跟踪路径
        /// 相对于“Assets/StreamingAssets/Textures/XXScene/MarkerTexture”路径
        /// 来自于标注的“图片跟踪配置表”
        /// </summary>
        public string markerName;

        /// <summary>
        /// 当前页码排序
        /// 来自于标注的“图片跟踪配置表”
        /// </summary>
        public string sortingName;

        /// <summary>
        /// 当前图片跟踪是否包含模型,文本,动画等
        /// 来自于标注的“图片跟踪配置表”
        /// </summary>
        public bool haveModels;

        /// <summary>
        /// 图片跟踪是否自动弹出的标记信息
        /// 来自于标注的“图片跟踪配置表”
        /// </summary>
        public bool autoShow;
    }
}
