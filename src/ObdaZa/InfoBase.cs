/*
 * Data holder for a resource: path and URL, save location, file name, numeric id, size, tag and
 * info type.
 */
using UnityEngine;

namespace ObdaZa
{
    public class InfoBase
    {
        public string[] PathList;
        public string path;
        public string url;
        public string resname;
        public string savepath;
        public string FileName;
        public long id { get; set; }
        public long size;

        /// <summary>
        /// Tag starts as an empty string so subclasses can append markers with +=.
        /// </summary>
        private string tag = string.Empty;

        public string Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }

        public InfoType type { get; set; }
    }
}
