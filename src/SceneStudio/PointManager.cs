/*
 * PointData stores a description and lists of image, audio and movie paths on a GameObject, and
 * PointManager applies ComponentManager's operations to it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SceneStudio
{
    //自动播放点Tag组件
    public class PointData : MonoBehaviour
    {
        [SerializeField]
        protected string description = string.Empty;

        /// <summary>
        /// Each list starts empty rather than null.
        /// </summary>
        [SerializeField]
        protected List<string> imagePath = new List<string>();

        [SerializeField]
        protected List<string> audioPath = new List<string>();

        [SerializeField]
        protected List<string> moviePath = new List<string>();

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// The getters return the live lists, so callers can add paths in place. The setters
        /// replace the list reference and accept null.
        /// </summary>
        public List<string> ImagePath
        {
            get { return imagePath; }
            set { imagePath = value; }
        }

        public List<string> AudioPath
        {
            get { return audioPath; }
            set { audioPath = value; }
        }

        public List<string> MoviePath
        {
            get { return moviePath; }
            set { moviePath = value; }
        }
    }

    //自动播放点管理器
    //管理当前所有已添加PointData脚本的物体
    public class PointManager : ComponentManager<PointData>
    {

    }
}
