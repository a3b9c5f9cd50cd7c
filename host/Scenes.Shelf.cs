// Shelf part of the host: the catalogue and error-prompt controllers, the shelf scene "BrowserSceneugui"
// (main panel with tabs, shelf, shop web view, account page, detail/update panels, prompts, small panels),
// the tile and preview-image prefabs with the tiles' shaders, and the touch commands on tiles and lists.
using System;
using System.Linq;
using ObdaZa;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Only factories and commands are registered here; nothing is built until the scene loads
        /// or one of these Resources paths is asked for.
        /// </summary>
        static partial void RegisterShelf()
        {
            Controllers.AddRange(new[] { typeof(SubAppDataController), typeof(NetAppInfoController), typeof(ErrorCenterController), typeof(TipErrorCtrl) });
            // These prefabs carry InstanceMonoBehavior themselves (their Awake does not add it), so scene switches keep them.
            foreach (var t in new[] { typeof(NetAppInfoController), typeof(ErrorCenterController), typeof(TipErrorCtrl) })
            {
                var type = t;
                // Each factory makes an object named after its type that carries that controller
                // plus InstanceMonoBehavior, for example "TipErrorCtrl".
                ControllerPrefabs[type] = () => new GameObject(type.Name, type, typeof(InstanceMonoBehavior));
            }
            SceneManager.RegisterScene("BrowserSceneugui", scene => ShelfScene());
            // TilePrefab builds the object that this path gives.
            Resources.Register("Prefabs/controllers/UI/subappui", TilePrefab);
            Resources.Register("Prefabs/controllers/UI/SteamDataImage", () => new GameObject("SteamDataImage", typeof(RectTransform), typeof(RawImage), typeof(SteamDataImage)));
            // The two shader paths give materials whose shaders are named "grey" and "normal".
            Resources.Register("Shaders/grey", () => new Material(new Shader { name = "grey" }));
            Resources.Register("Shaders/normal", () => new Material(new Shader { name = "normal" }));
            AppHost.Commands["tile"] = (w, o) => Tile(w, o);
            AppHost.Commands["press"] = (w, o) => Pointer(AppHost.Find(w[1]), true);
            AppHost.Commands["release"] = (w, o) => Pointer(AppHost.Find(w[1]), false);
            // The syntax is "pull <path> [dy]". The last word counts as the distance only when it
            // parses as a number, so paths with spaces still work. "pull Canvas/X/Scroll View 120"
            // pulls by 120, and "pull Canvas/X/Scroll View" pulls by 300.
            AppHost.Commands["pull"] = (w, o) =>
            {
                var line = string.Join(" ", w.Skip(1));
                int i = line.LastIndexOf(' ');
                // i is -1 for a one-word path, which then becomes the whole path.
                bool dy = i > 0 && float.TryParse(line.Substring(i + 1), out _);
                Pull(AppHost.Find(dy ? line.Substring(0, i) : line), dy ? float.Parse(line.Substring(i + 1)) : 300);
            };
            // "network N" sets the value that getNetworkType returns from then on.
            AppHost.Commands["network"] = (w, o) => AndroidJavaObject.Returns["getNetworkType"] = int.Parse(w[1]);
            AndroidJavaObject.Returns["getNetworkType"] = NetWorkState.WIFI; // the device is on Wi-Fi until "network N" (0 none, 1 Wi-Fi, 2 mobile)
        }

        // "tile <appid> click|press|release|delete": input on the shelf tile that shows that sub-app.
        static void Tile(string[] w, System.IO.TextWriter o)
        {
            // w[2] holds every word after the appid, and no words means a click. So "tile 1001"
            // clicks the tile and "tile 1001 delete" clicks its delete button.
            var args = w.Length > 2 ? w[2].Split(' ') : new string[0];
            // Only active SubAppMsgUI objects with data are searched, and if several show the
            // appid the first one found is used.
            var tile = UnityEngine.Object.FindObjectsOfType<SubAppMsgUI>().FirstOrDefault(t => t.data != null && t.data.appid == w[1]);
            if (tile == null) { o.WriteLine("no tile " + w[1]); return; }
            switch (args.FirstOrDefault() ?? "click")
            {
                case "press": Pointer(tile.gameObject, true); break;
                case "release": Pointer(tile.gameObject, false); break;
                // This clicks the first Button under the delete overlay, which is the "delete"
                // node from TilePrefab. The overlay's transparent CanvasGroup doesn't stop it,
                // because the click is invoked directly.
                case "delete": AppHost.Click(tile.delmodel.GetComponentInChildren<Button>().gameObject); break;
                // Any other word, "click" included, clicks the tile's own button.
                default: AppHost.Click(tile.button.gameObject); break;
            }
        }

        /// <summary>
        /// Only handlers on the object itself get the event; children are not reached.
        /// </summary>
        static void Pointer(GameObject go, bool down)
        {
            var e = new PointerEventData(EventSystem.current);
            if (down) foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(e);
            else foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(e);
        }

        // A finger pulling a list down by dy and letting go: the content is dragged, then the drag ends.
        static void Pull(GameObject go, float dy)
        {
            // An object without a ScrollRect throws here, and Command reports it.
            var view = go.GetComponent<ScrollRect>();
            var p = view.content.localPosition;
            // The content moves down by dy in local units before the end-drag handlers run, so
            // they read the pulled position. For example, y 0 with dy 300 becomes -300.
            view.content.localPosition = new Vector3(p.x, p.y - dy, p.z);
            foreach (var h in go.GetComponents<IEndDragHandler>()) h.OnEndDrag(new PointerEventData(EventSystem.current));
        }

        /// <summary>
        /// Everything is built under one canvas. Each Panel starts hidden and is shown by its own
        /// code.
        /// </summary>
        static void ShelfScene()
        {
            // listenerLists starts as an empty list, not null.
            new GameObject(nameof(BrowserSceneController)).AddComponent<BrowserSceneController>().listenerLists = new System.Collections.Generic.List<MonobehaviorListener>();
            var canvas = Node(null, "Canvas", null, typeof(Canvas), typeof(CanvasScaler), typeof(CanvasUIBehaviour)).transform;
            MainPanel(canvas);
            DetailPanel(canvas);
            var update = Panel(canvas, nameof(UpdatePanelUI), typeof(UpdatePanelUI));
            View(update, "content/insScrollView/Viewport/intruduction", typeof(Text));
            Label(View(update, "bottom/UpdateButton", typeof(Image), typeof(Button)), "更新");
            DialogView(canvas, nameof(DialogTipUI));
            var notify = Panel(canvas, nameof(NotifyTipsUI), typeof(NotifyTipsUI));
            Node(Node(notify.transform, "Button", null, typeof(Image), typeof(Button)).transform, "errormsg", null, typeof(Text));
            // One CustomTipsUI is made per id, and each is named with its id so the two stay
            // apart.
            foreach (var id in new[] { UITip.Id.CUSTOM_TIP_2, UITip.Id.CUSTOM_TIP_NETWORKTIP })
            {
                var tip = Panel(canvas, "CustomTipsUI" + id, typeof(CustomTipsUI)).GetComponent<CustomTipsUI>();
                tip.id = id;
                // The title and message sit under "anim", the CanvasGroup that the tip keeps as
                // animctrl.
                tip.animctrl = Node(tip.transform, "anim", null, typeof(CanvasGroup));
                tip.title = Node(tip.animctrl.transform, "title", null, typeof(Text)).GetComponent<Text>();
                tip.message = Node(tip.animctrl.transform, "message", null, typeof(Text)).GetComponent<Text>();
            }
            Panel(canvas, nameof(HelpPanelUI), typeof(HelpPanelUI));
            var qa = Panel(canvas, nameof(QAPanelUI), typeof(QAPanelUI));
            Node(qa.transform, "CopyButton", null, typeof(Image), typeof(Button));
            Node(qa.transform, "CallButton", null, typeof(Image), typeof(Button));
            View(Panel(canvas, nameof(AuthPanelUI), typeof(AuthPanelUI)), "buttom/SettingButton", typeof(Image), typeof(Button));
            var custom = Panel(canvas, nameof(CustomSubAppPanelUI), typeof(CustomSubAppPanelUI));
            View(custom, "list/UriInputField", typeof(InputField));
            View(custom, "list/SubAppidInputField", typeof(InputField));
            View(custom, "SubmitButton", typeof(Image), typeof(Button));
            var orient = Panel(canvas, nameof(ScreenOrientationPanelUI), typeof(Image), typeof(ScreenOrientationPanelUI));
            Node(orient.transform, "RawImage", null, typeof(RawImage));
            Node(orient.transform, "Text", null, typeof(Text));
            Node(Panel(canvas, nameof(LoadingPanel), typeof(LoadingPanel)).transform, "Image", null, typeof(Image));
        }

        // The main panel: title bar, bottom tabs, the shelf list, the shop page (web view) and the account page.
        static void MainPanel(Transform canvas)
        {
            // Unlike the Panel calls, the main panel is not hidden, so it shows first.
            var main = Node(canvas, nameof(BrowserMainPanelUI), null, typeof(BrowserMainPanelUI));
            var title = View(main, "titlePanel");
            View(main, "titlePanel/text", typeof(Text)).GetComponent<Text>().text = "我的书架";
            // "cancle" is made with Node, so it gets no view id.
            Hidden(Node(title.transform, "cancle", null, typeof(Image), typeof(Button), typeof(CustomUIBehaviour)));
            Hidden(View(main, "titlePanel/Back", typeof(Image), typeof(Button)));
            var bottom = View(main, "bottomPanel");
            // The cloud tab starts selected. ShopButton starts inactive, so Find and click can't
            // reach it until it is activated.
            Node(bottom.transform, "CloudButton", null, typeof(Toggle)).GetComponent<Toggle>().isOn = true;
            Node(bottom.transform, "ShopButton", null, typeof(Toggle)).SetActive(false);
            Node(bottom.transform, "SettingButton", null, typeof(Toggle));

            var shelf = Node(main.transform, "Scroll View", null, typeof(ScrollRect), typeof(SubAppUI));
            var viewport = Node(shelf.transform, "Viewport");
            var content = Node(viewport.transform, "Content", null, typeof(GridLayoutGroup));
            // ScrollRect's viewport and content are set by hand, because the objects are built in
            // code.
            shelf.GetComponent<ScrollRect>().viewport = (RectTransform)viewport.transform;
            shelf.GetComponent<ScrollRect>().content = (RectTransform)content.transform;
            // View ids use the root's name, so this one is "Scroll View/refreshport", and it gets
            // an Animator child named "anim".
            Node(Hidden(View(shelf, "refreshport")).transform, "anim", null, typeof(Animator));
            Hidden(View(shelf, "Viewport/error"));
            View(shelf, "Viewport/error/errormsg", typeof(Text));
            Label(View(shelf, "Viewport/error/Button", typeof(Image), typeof(Button)), "");

            var shop = Node(main.transform, nameof(UniWebViewUI), null, typeof(UniWebViewUI));
            Hidden(View(shop, "error"));
            View(shop, "error/Button", typeof(Image), typeof(Button));

            var menu = MenuUIView(main.transform);
            // The Wi-Fi-only switch goes under the account page's userdomain, found by relative
            // path, and starts at 0 for the OnlyWiFiDown key.
            SwitchView(menu.transform.Find("content/userdomain"), "OnlyWiFiSwitch", "OnlyWiFiDown", 0);
        }

        // DialogTipUI's view (yes/no buttons that close it, title, message) under the canvas; its view ids start with name.
        internal static void DialogView(Transform canvas, string name)
        {
            // The view ids start with name, so the login scene's dialog gets
            // "LoginDialogTipUI/div/YesButton".
            var dialog = Panel(canvas, name, typeof(DialogTipUI));
            var ui = dialog.GetComponent<DialogTipUI>();
            // Each button's scene wiring closes the dialog; DialogTipUI adds the messages at runtime.
            foreach (var button in new[] { "div/YesButton", "div/NoButton" })
                Label(View(dialog, button, typeof(Image), typeof(Button)), "").GetComponent<Button>().onClick.AddPersistentListener(() => ui.close());
            // These View calls reuse the "div" node that the button loop created.
            View(dialog, "div/errortitle", typeof(Text));
            View(dialog, "div/errormsg", typeof(Text));
        }

        // The detail panel of one sub-app (ObdaZa.SubAppPanelCtrl): header texts and icon, introduction, buttons.
        static void DetailPanel(Transform canvas)
        {
            var panel = Panel(canvas, nameof(SubAppPanelCtrl), typeof(ScrollRect), typeof(SubAppPanelCtrl));
            var content = Node(Node(panel.transform, "viewport").transform, "content");
            panel.GetComponent<ScrollRect>().content = (RectTransform)content.transform;
            // Find returns the "viewport" node created two lines up.
            panel.GetComponent<ScrollRect>().viewport = (RectTransform)panel.transform.Find("viewport");
            View(panel, "viewport/content/info/icon", typeof(RawImage));
            // "info" exists only because the View call above made it, so this line must come after
            // that call. "t_icon" gets no view id.
            Node(content.transform.Find("info"), "t_icon");
            foreach (var block in new[] { "text", "anim" })
            {
                // Both blocks get the same six text nodes, as plain children without view ids.
                var b = View(panel, "viewport/content/info/" + block);
                foreach (var t in new[] { "SubApptitle", "subappversion", "subappsize", "subappreleaseid", "subappreleasedate", "subappauthorname" })
                    Node(b.transform, t, null, typeof(Text));
            }
            View(panel, "viewport/content/insScrollView/Viewport/intruduction", typeof(Text));
            View(panel, "preview/list");
            View(panel, "title/backButton", typeof(Image), typeof(Button));
            Label(View(panel, "bottom/DownButton", typeof(Image), typeof(Button)), "下载");
            // Label runs after Hidden, because both return the same object. The update and start
            // buttons start hidden, and the download button shows.
            Label(Hidden(View(panel, "bottom/UpdateButton", typeof(Image), typeof(Button))), "更新");
            Label(Hidden(View(panel, "bottom/StartButton", typeof(Image), typeof(Button))), "开始");
            Hidden(View(panel, "bottom/downmodel"));
            Node(View(panel, "bottom/downmodel/downloadProgressBar", typeof(Slider)).transform, "FillArea", null, typeof(Image));
            View(panel, "bottom/downmodel/progresssize", typeof(Text));
            View(panel, "bottom/downmodel/stopdownButton", typeof(Image), typeof(Button));
            // Of the download controls only the stop button starts visible; pause, resume and
            // replay are hidden.
            foreach (var b in new[] { "pausedownButton", "resumedownButton", "replayButton" })
                Hidden(View(panel, "bottom/downmodel/" + b, typeof(Image), typeof(Button)));
        }

        // A shelf tile (SubAppMsgUI): icon, name, and the download, unpack, error and delete overlays.
        static GameObject TilePrefab()
        {
            var go = Node(null, "subappui", null, typeof(Image), typeof(Button));
            var tile = go.AddComponent<SubAppMsgUI>();
            // The tile's root object is both the Button and the SubAppMsgUI, so tile.button is
            // that same Button.
            tile.button = go.GetComponent<Button>();
            tile.icon = Node(go.transform, "icon", null, typeof(RawImage));
            tile.nametext = Node(go.transform, "name", null, typeof(Text)).GetComponent<Text>();
            // Each overlay is hidden and stored as its CustomUIBehaviour.
            tile.downmodel = Overlay(go, "downmodel");
            tile.progressBar = Node(tile.downmodel.transform, "progress", null, typeof(Image)).GetComponent<Image>();
            tile.ziptotalsize = Node(tile.downmodel.transform, "ziptotalsize", null, typeof(Text)).GetComponent<Text>();
            tile.curzipsize = Node(tile.downmodel.transform, "curzipsize", null, typeof(Text)).GetComponent<Text>();
            tile.decompressmodel = Overlay(go, "decompressmodel");
            tile.errormodel = Overlay(go, "errormodel");
            Node(tile.errormodel.transform, "message", null, typeof(Text));
            tile.delmodel = Overlay(go, "delmodel");
            // This is the Button that "tile <appid> delete" clicks.
            Node(tile.delmodel.transform, "delete", null, typeof(Image), typeof(Button));
            return go;
        }

        static CustomUIBehaviour Overlay(GameObject tile, string name) =>
            Hidden(Node(tile.transform, name, null, typeof(CustomUIBehaviour))).GetComponent<CustomUIBehaviour>();

        // A panel (PanelUIBehaviour) under the canvas, hidden until opened; uictrl is its own CustomUIBehaviour.
        static GameObject Panel(Transform canvas, string name, params Type[] components)
        {
            // CustomUIBehaviour comes first, then the given components. One of them must derive
            // from PanelUIBehaviour, or the next line has no component to set.
            var go = Hidden(Node(canvas, name, null, new[] { typeof(CustomUIBehaviour) }.Concat(components).ToArray()));
            go.GetComponent<PanelUIBehaviour>().uictrl = go.GetComponent<CustomUIBehaviour>();
            return go;
        }

        // The object at root/path (made as needed) with the components and the view id "<root name>/<path>".
        static GameObject View(GameObject root, string path, params Type[] components)
        {
            Transform t = root.transform;
            // Each path part is found or created, so calls share nodes; "div/YesButton" and then
            // "div/NoButton" use one "div".
            foreach (var n in path.Split('/')) t = t.Find(n) ?? Node(t, n).transform;
            // A component already on the object is not added again.
            foreach (var c in components) if (t.GetComponent(c) == null) t.gameObject.AddComponent(c);
            // Only the last object of the path gets an id, made from the root's name. View(dialog
            // "DialogTipUI", "div/errormsg") gives "DialogTipUI/div/errormsg".
            t.gameObject.AddComponent<MsgUIBehaviour>().id = root.name + "/" + path;
            return t.gameObject;
        }

        /// <summary>
        /// Label adds a Text child named "Text" and returns the button, so calls can nest around
        /// it.
        /// </summary>
        static GameObject Label(GameObject button, string text)
        {
            Node(button.transform, "Text", null, typeof(Text)).GetComponent<Text>().text = text;
            return button;
        }
    }
}
