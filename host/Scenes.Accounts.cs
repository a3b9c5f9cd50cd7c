// Accounts part of the host: the user/WeChat/native controllers, the boot object's SQLite managers, the
// login scene "mainSceneugui", and view builders (MenuUI's account page, switches) other scenes reuse.
using System;
using System.IO;
using ObdaZa;
using SimpleSQL;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Host
{
    public static partial class Scenes
    {
        // The database the shipped code works on (ExtConfig.sqlversion) and the one an older version left.
        public const string WorkingDatabase = "ARBrowser3", OldDatabase = "ARBrowser2";

        static partial void RegisterAccounts()
        {
            Controllers.AddRange(new[]
            {
                typeof(UserInfoController), typeof(AdminUserDataController), typeof(GuestUserDataController),
                typeof(WXUserDataController), typeof(NetWXUserController), typeof(NativeDataController),
            });
            ControllerPrefabs[typeof(BrowserDataController)] = () =>
            {
                var go = new GameObject(nameof(BrowserDataController));
                var schema = new TextAsset(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, WorkingDatabase + ".sql"))) { name = WorkingDatabase };
                foreach (var db in new[] { OldDatabase, WorkingDatabase })
                {
                    var m = go.AddComponent<SimpleSQLManager>();
                    m.workingName = db;
                    m.databaseFile = schema;
                }
                go.AddComponent<BrowserDataController>();
                return go;
            };
            SceneManager.RegisterScene("mainSceneugui", scene => MainScene());
        }

        // The login menu: the scene controller, MainLayerUI with its carousel and login buttons, and the dialog.
        static void MainScene()
        {
            new GameObject(nameof(MainSceneController)).AddComponent<MainSceneController>();
            var canvas = Node(null, "Canvas", null, typeof(Canvas));
            var layer = Node(canvas.transform, nameof(MainLayerUI), null, typeof(MainLayerUI));
            var panel = Node(layer.transform, "Panel");
            var snap = Node(panel.transform, "ScrollSnap", "MainLayerUI/Panel/ScrollSnap", typeof(ScrollRect), typeof(ScrollSnap));
            var pages = Node(snap.transform, "Content");
            snap.GetComponent<ScrollRect>().content = (RectTransform)pages.transform;
            for (int i = 0; i < 4; i++) Node(pages.transform, "Page" + i, null, typeof(Image));
            Hidden(Node(panel.transform, "WXLoginButton", "MainLayerUI/Panel/WXLoginButton", typeof(Image), typeof(Button)));
            Hidden(Node(panel.transform, "GuestLoginButton", "MainLayerUI/Panel/GuestLoginButton", typeof(Image), typeof(Button)));
            // The login-failure dialog, named apart from the shelf's DialogTipUI so their view ids don't clash while the scenes change.
            DialogView(canvas.transform, "Login" + nameof(DialogTipUI));
        }

        // MenuUI's account page (name, avatar, logout/help/Q&A buttons, version with its update tip), under parent.
        internal static GameObject MenuUIView(Transform parent)
        {
            var menu = Node(parent, nameof(MenuUI), null, typeof(MenuUI));
            var title = Node(menu.transform, "title");
            Node(title.transform, "username", "MenuUI/title/username", typeof(Text), typeof(Button));
            Node(Node(title.transform, "userimg").transform, "img", "MenuUI/title/userimg/img", typeof(RawImage));
            var domain = Node(Node(menu.transform, "content").transform, "userdomain");
            Node(domain.transform, "LogoutButton", "MenuUI/content/userdomain/LogoutButton", typeof(Image), typeof(Button));
            Node(domain.transform, "helpButton", null, typeof(Image), typeof(Button));
            Node(domain.transform, "QAButton", null, typeof(Image), typeof(Button));
            var version = Node(Node(menu.transform, "buttom").transform, "versionButton", "MenuUI/buttom/versionButton", typeof(Image), typeof(Button));
            Node(version.transform, "Text", null, typeof(Text));
            Node(version.transform, "tip", null, typeof(Image)).SetActive(false);
            return menu;
        }

        // A SwitchMsgUI slide toggle for the PlayerPrefs key (e.g. "OnlyWiFiDown"), starting at defaultValue.
        internal static SwitchMsgUI SwitchView(Transform parent, string name, string key, int defaultValue = 1, bool maxOn = true)
        {
            var go = Node(parent, name, null, typeof(Image), typeof(Button));
            ((RectTransform)go.transform).sizeDelta = new Vector2(120, 50);
            var slider = Node(go.transform, "slider", null, typeof(Image));
            ((RectTransform)slider.transform).sizeDelta = new Vector2(50, 50);
            var s = go.AddComponent<SwitchMsgUI>();
            s.slider = (RectTransform)slider.transform;
            s.spacing = 5;
            s.key = key;
            s.defaultValue = defaultValue;
            s.maxOn = maxOn;
            return s;
        }

        // A UI object under parent with the given components; with an id, a MsgUIBehaviour view GetUI finds by it.
        internal static GameObject Node(Transform parent, string name, string id = null, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var t in components) go.AddComponent(t);
            if (id != null) go.AddComponent<MsgUIBehaviour>().id = id;
            return go;
        }

        // A view that starts hidden (its CanvasGroup transparent and click-through) until the code shows it.
        internal static GameObject Hidden(GameObject go)
        {
            var g = go.GetComponent<CanvasGroup>() ?? go.AddComponent<CanvasGroup>();
            g.alpha = 0;
            g.blocksRaycasts = false;
            return go;
        }
    }
}
