/*
 * Singleton holding five page-level name strings as serialized fields, exposed through plain get
 * and set properties.
 */
using UnityEngine;

namespace SceneStudio
{
    public class PageManager : Singleton<PageManager>
    {
        /// <summary>
        /// All five fields default to empty strings, and the setters store values exactly as given,
        /// including null.
        /// </summary>
        [SerializeField]
        private string pageName = string.Empty;

        [SerializeField]
        private string modelName = string.Empty;

        [SerializeField]
        private string markerName = string.Empty;

        [SerializeField]
        private string sortingName = string.Empty;

        [SerializeField]
        private string coverName = string.Empty;

        /// <summary>
        /// No property validates its value or raises an event, so a change is seen only by code
        /// that reads the property afterwards.
        /// </summary>
        public string PageName
        {
            get
            {
                return pageName;
            }
            set
            {
                pageName = value;
            }
        }

        public string ModelName
        {
            get
            {
                return modelName;
            }
            set
            {
                modelName = value;
            }
        }

        public string MarkerName
        {
            get
            {
                return markerName;
            }
            set
            {
                markerName = value;
            }
        }

        public string SortingName
        {
            get
            {
                return sortingName;
            }
            set
            {
                sortingName = value;
            }
        }

        public string CoverName
        {
            get
            {
                return coverName;
            }
            set
            {
                coverName = value;
            }
        }
    }
}
