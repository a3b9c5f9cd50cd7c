/*
 * Holds the scene-tour page records and a singleton, PageInfoManager, that loads them from
 * AllPageInfo.json. LoadAllPageInfo takes its base path from the EzStoryboardPlayer on the same
 * GameObject and fetches the JSON with WWW, blocking until it arrives. It deserializes the text
 * with Json.NET into AllPageInfo and then raises OnAllPageInfoLoaded. CustomTileViewDataSource
 * later reads AllPageInfo and AssetPath to build tiles and cover URLs, so loading must come first.
 * PointInfo and FileAsset describe a named point with lists of image, audio and video files.
 */
using System;
using System.Collections.Generic;
using EzComponents;
using UIWidgets;
using UnityEngine;
using Newtonsoft.Json;
using SceneStudio;
using UnityEngine.Networking;

namespace SubScene
{
    public class PageInfo
    {
        public string ProjectPath { get; set; }

        public string SceneGuid { get; set; }

        public string SceneName { get; set; }

        public string PageName { get; set; }

        public string FigureNumber { get; set; }

        public string ModelName { get; set; }

        public string MarkerName { get; set; }

        public string SortingName { get; set; }

        public string CoverName { get; set; }

        /// <summary>
        /// Sent as haveMulModel in the page-select message.
        /// </summary>
        public bool HaveModels { get; set; }

        public bool AutoShowPoint { get; set; }

    }

    public class PointInfo
    {
        public string name;

        public Guid id;

        public string description;

        public List<FileAsset> imageList;

        public List<FileAsset> audioList;

        public List<FileAsset> videoList;

    }

    public class FileAsset
    {
        public string name;

        public string uri;

    }
    /// <summary>
    /// 管理场景导览的单页信息
    /// </summary>
    internal class PageInfoManager : Singleton<PageInfoManager>
    {
        /// <summary>
        /// both SceneStudio and EzStoryboard saved the scene asset
        /// </summary>
        public String AssetPath { get; set; } = string.Empty;

        /// <summary>
        /// 管理所有的page信息
        /// </summary>
        public Dictionary<string, List<PageInfo>> AllPageInfo { get; private set; } = new Dictionary<string, List<PageInfo>>();

        /// <summary>
        /// Raised at the end of every LoadAllPageInfo call, even when the download failed or type
        /// is 1, so listeners cannot tell whether data arrived.
        /// </summary>
        public UnityEvent OnAllPageInfoLoaded = new UnityEvent();

        /// <summary>
        /// 加载场景导览的所有page信息，并保存至字典 AllPageInfo
        /// 所有的单页数据都存储在单一的一个json里
        /// </summary>
        public void LoadAllPageInfo(int type = 0)
        {
            // Cleared first, so a failed load leaves AllPageInfo empty rather than stale.
            AllPageInfo.Clear();
            // File names are appended directly to this path, so it has to end with a separator.
            AssetPath = GetComponent<EzStoryboard.Player.EzStoryboardPlayer>().Path.Trim();

            string wwwHeadPath = string.Empty;
            wwwHeadPath = "file:///";
            if (AssetPath.Contains("jar:file:///"))
                wwwHeadPath = string.Empty;

            switch (type)
            {
                case 0:
                    //一个json存储所有page数据
                    WWW www1 = new WWW(wwwHeadPath + AssetPath + "AllPageInfo.json");
                    // Loops on the calling thread until the request completes.
                    while (!www1.isDone) { }
                    if (string.IsNullOrEmpty(www1.error))
                    {
                        // Replaces the dictionary wholesale. The JSON must be an object mapping
                        // each key to an array of PageInfo objects, whose property names Json.NET
                        // matches without regard to case.
                        AllPageInfo = JsonConvert.DeserializeObject<Dictionary<string, List<PageInfo>>>(www1.text);
                        Debug.Log("Loaded AllPageInfo from AllPageInfo.json~");
                    }
                    break;

                // Type 1 loads nothing, but the event below still fires.
                case 1:
                    break;

                default:
                    Debug.LogError("There's no such choice!");
                    break;
            }

            OnAllPageInfoLoaded.Invoke();
        }

    }


}
