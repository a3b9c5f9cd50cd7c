/*
 * Describes a scene to load: its name, type, file path, id, UI and orientation settings, AR
 * support and hotfix script assets. By default it is portrait, with forced orientation and the
 * system UI shown. Each instance gets a fresh id from IdWorker.
 */
using UnityEngine;

namespace ObdaZa
{
  public  class SceneBean
    {
        public SceneType type;
        public string name = string.Empty;
        public bool isShowSystemUi = true;
        public ScreenOrientation screenOrientation = ScreenOrientation.Portrait;
        public bool forceScreenOrientation = true;
        public string filepath;
        public bool isSupportAR = true;
        public string fid;
        public long id;
     public   TextAsset[] hotfixScrpits;

        public SceneBean()
        {
            id = new IdWorker().nextId();
        }
        /// <summary>
        /// type is inbulid when omitted.
        /// </summary>
        public SceneBean(string name , SceneType type = SceneType.inbulid)
        {
            this.name=name;
            this.type = type;
            id = new IdWorker().nextId();
        }
    }
}
