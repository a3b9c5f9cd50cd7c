// Studio part of the host: the `studio3 save|load <folder>`, `preview <step>` and `import <bundle> ...` command (the 3.0 project example) and the page-grid scene.
using System.Linq;
using EzStoryboard.Player;
using SceneStudio;
using SubScene;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        public const string PageGridScene = "SubScenePages";

        static partial void RegisterStudio()
        {
            // Stands in for the studio's open/save dialog (the project folder of a 3.0 scene), its timeline step preview and its bundle import.
            AppHost.Commands["studio3"] = (w, output) =>
            {
                if (w.Length < 3) { output.WriteLine("usage: studio3 save|load <folder>, studio3 preview <step>, studio3 import <bundle> [<bundle> ...]"); return; }
                if (w[1] == "load") { var root = Studio3Example.Load(w[2]); output.WriteLine("loaded " + root.transform.childCount + " objects into " + root.name); return; }
                if (w[1] == "preview") { PreviewManager.Instance.PreviewSceneStepData(int.Parse(w[2]), () => output.WriteLine("previewed step " + w[2])); return; }
                var scene = SceneObjectsManager.Instance.SceneRoot ?? GameObject.Find("SceneRoot");
                if (scene == null) output.WriteLine("no SceneRoot to " + w[1]);
                else if (w[1] == "import") Studio3Example.Import(scene, w[2].Split(' ').ToList(), () => output.WriteLine("imported into " + scene.name));
                else { Studio3Example.Save(w[2], scene); output.WriteLine("saved " + scene.name + " to " + w[2]); }
            };
            // A sub-app scene with the page grid: the storyboard player's object carries PageInfoManager; the grid's
            // panel sits under the *MainController* root, which the sub-app activates once the player has its path.
            SceneManager.RegisterScene(PageGridScene, s =>
            {
                var player = new GameObject("Main Storyboard").AddComponent<EzStoryboardPlayer>();
                player.AutoLoad = false;
                player.gameObject.AddComponent(typeof(CustomTileView).Assembly.GetType("SubScene.PageInfoManager"));
                var main = new GameObject("PagesMainController");
                main.SetActive(false);
                var grid = new GameObject("PageList");
                grid.transform.SetParent(main.transform, false);
                var view = grid.AddComponent<CustomTileView>();
                var tile = new GameObject("Tile").AddComponent<CustomTileViewComponent>();
                tile.transform.SetParent(grid.transform, false);
                tile.CoverIcon = Child<Image>(tile.gameObject, "Cover");
                tile.PageName = Child<Text>(tile.gameObject, "PageName");
                tile.FigureNumber = Child<Text>(tile.gameObject, "FigureNumber");
                tile.SelectedSignal = Child<Transform>(tile.gameObject, "Selected").gameObject;
                view.DefaultItem = tile;
                grid.AddComponent<CustomTileViewDataSource>();
            });
        }

        static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
    }
}
