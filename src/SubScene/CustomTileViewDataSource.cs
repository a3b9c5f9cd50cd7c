/*
 * Fills the CustomTileView on the same GameObject with one tile per entry of
 * PageInfoManager.Instance.AllPageInfo, in a coroutine started from Start. For each entry it
 * downloads the first page's cover image with WWW and turns it into a Sprite. It then adds a
 * CustomTileViewItem that copies that page's fields together with the sprite. Downloads run one
 * after another, each one suspending the coroutine until it completes. OnTileViewDataLoaded fires
 * once every entry has been added and the list update has ended. AllPageInfo and AssetPath must
 * already be loaded when Start runs.
 */
using EzComponents;
using SceneStudio;
using System;
using System.Collections;
using System.Collections.Generic;
using SubScene;
using UnityEngine;
using UnityEngine.Networking;

namespace SubScene
{
    [RequireComponent(typeof(CustomTileView))]
    public class CustomTileViewDataSource : MonoBehaviour
    {
        public UnityEvent OnTileViewDataLoaded = new UnityEvent();

        protected virtual void Start()
        {
            // AllPageInfo is passed once here, and pages loaded later are not shown unless
            // GenerateItems is started again.
            StartCoroutine(GenerateItems(PageInfoManager.Instance.AllPageInfo));
        }

        public IEnumerator GenerateItems(Dictionary<string, List<PageInfo>> allPageInfo)
        {
            var tiles = GetComponent<CustomTileView>();
            // Init must run before DataSource is used. CustomTileView's guard makes repeated calls
            // do nothing.
            tiles.Init();
            var items = tiles.DataSource;
            items.BeginUpdate();
            // Clearing first means a repeated run replaces the tiles instead of appending to them.
            items.Clear();
            Sprite coverSprite = null;
            // The dictionary keys are not used, and tiles follow the dictionary's enumeration
            // order.
            foreach (var item in allPageInfo.Values)
            {
                // Only the first PageInfo of each list feeds a tile, and an empty list throws
                // here.
                var pageInfo = item[0];
                string wwwHeadPath = string.Empty;
                wwwHeadPath = "file:///";
                if (PageInfoManager.Instance.AssetPath.Contains("jar:file:///"))
                    wwwHeadPath = string.Empty;

                WWW wwwPath;
                if (string.IsNullOrWhiteSpace(pageInfo.ProjectPath) && string.IsNullOrWhiteSpace(pageInfo.SceneGuid))
                {
                    wwwPath = new WWW(wwwHeadPath + PageInfoManager.Instance.AssetPath + pageInfo.SceneName + '/' + pageInfo.CoverName);
                }
                else
                {
                    wwwPath = new WWW(wwwHeadPath + PageInfoManager.Instance.AssetPath + pageInfo.CoverName);
                }

                // Yielding the WWW suspends the coroutine until this download finishes, so only
                // one cover is fetched at a time.
                yield return wwwPath;

                if (string.IsNullOrEmpty(wwwPath.error))
                {
                    // LoadImageIntoTexture sizes the texture to the downloaded image and fills it.
                    Texture2D texture = new Texture2D(2, 2);
                    wwwPath.LoadImageIntoTexture(texture);
                    // The rect covers the whole texture and the pivot is its centre.
                    coverSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                    wwwPath.Dispose();//销毁www
                    wwwPath = null; //清除引用
                }
                else
                {
                    Debug.LogWarning(wwwPath.url + ":" + wwwPath.error);
                    // Resetting to null keeps a failed page from showing the previous page's
                    // cover. The page still gets a tile.
                    coverSprite = null;
                }

                items.Add(new CustomTileViewItem
                {
                    ProjectPath = pageInfo.ProjectPath,
                    SceneGuid = pageInfo.SceneGuid,
                    SceneName = pageInfo.SceneName,
                    CoverIcon = coverSprite,
                    PageName = pageInfo.PageName,
                    ModelName = pageInfo.ModelName,
                    FigureNumber = pageInfo.FigureNumber,
                    HaveModels = pageInfo.HaveModels,
                    AutoShowPoint = pageInfo.AutoShowPoint,
                    SortingName = pageInfo.SortingName
                });

                //free the memory
                GC.Collect();
            }
            // EndUpdate comes before the event, so listeners see the full list.
            items.EndUpdate();
            coverSprite = null;
            GC.Collect();
            Debug.Log("Custom tile view data loaded!");
            OnTileViewDataLoaded.Invoke();
        }
    }
}
