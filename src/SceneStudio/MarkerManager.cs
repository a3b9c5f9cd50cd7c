/*
 * MarkerData stores a marker type string, an original size and a size on a GameObject, and
 * MarkerManager applies ComponentManager's operations to it.
 */
using UnityEngine;

namespace SceneStudio
{
    //标记型AR识别点Tag组件
    public class MarkerData : MonoBehaviour
    {
        [SerializeField]
        protected string marker = string.Empty;

        /// <summary>
        /// Both sizes default to (1, 1), and the setters store any value unchecked.
        /// </summary>
        [SerializeField]
        protected Vector2 originalSize = Vector2.one;

        [SerializeField]
        protected Vector2 size = Vector2.one;

        public string MarkerType
        {
            get { return marker; }
            set { marker = value; }
        }

        public Vector2 OriginalSize
        {
            get { return originalSize; }
            set { originalSize = value; }
        }

        public Vector2 Size
        {
            get { return size; }
            set { size = value; }
        }
    }

    //标记管理器
    //管理当前所有已添加MarkerData脚本的物体
    public class MarkerManager : ComponentManager<MarkerData>
    {

    }
}
