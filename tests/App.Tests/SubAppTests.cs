/*
 * Xunit tests that boot the program in-process through TestApp, write a sub-app's files (config,
 * zipped scene bundle, zipped Lua bundle), then open it and run frames until its Lua output and
 * scene controller appear. Some tests open the sub-app directly from the cache folder by message.
 * Others serve it from the server folder and go through the shelf's download and Start buttons.
 * Every Unity log message after Boot lands in the per-test log list, which Opened and several
 * asserts search. Boot comes first in each test because it deletes TestApp.Root, which holds the
 * server folder.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using ObdaZa;
using UnityEngine;
using UnityEngine.SceneManagement;
using Vuforia;
using Xunit;

namespace App.Tests
{
    // Opening an installed sub-app: its scene bundle and Lua bundle, the AR scene, tracking, the way back.
    public class SubAppTests
    {
        /// <summary>
        /// The frames counter lives at chunk level, so update prints "subapp update" once per run
        /// of this chunk, on its second call; Opened counts these lines. back is what the Lua-back
        /// test calls to leave the sub-app.
        /// </summary>
        const string Lua = @"
local frames = 0
function start() print('subapp start') end
function update() frames = frames + 1; if frames == 2 then print('subapp update') end end
function back() CS.XLuaLoader.Instance:Back() end";

        /// <summary>
        /// Xunit makes a new instance for each test, so this list starts empty per test; only the
        /// message text is kept.
        /// </summary>
        readonly List<string> log = new List<string>();

        // Boots with the log kept on and waits for the login scene.
        void Boot()
        {
            // Turns "open_reporter": 0 into 1 in the copied extconfig.json before the host reads
            // it; if that text is absent, Replace leaves the file unchanged.
            TestApp.Boot(TestApp.ExtConfig("\"open_reporter\": 0", "\"open_reporter\": 1"));
            // Subscribed after the host has started, so only messages from later frames are
            // caught.
            Application.logMessageReceived += (m, s, t) => log.Add(m);
            // Ctrl is null-checked because the controller may not exist during the first frames;
            // the wait is up to 600 frames.
            Assert.True(TestApp.RunUntil(() => Ctrl != null && Ctrl.curScene?.name == "mainSceneugui"));
        }

        // Boots and installs a sub-app (files the install pipeline leaves in vercache/<appid>_android/), optionally without its scene bundle.
        PacketResConfig Start(string appid, bool withScene = true)
        {
            Boot();
            Files(Config.packetidToCachePath(appid), appid, "bookscene", Lua, withScene);
            // AR is switched off here so the tests can see that opening the sub-app turns it back
            // on.
            VideoBackgroundManager.Instance.SetVideoBackgroundEnabled(false);
            // scenetemplate must match the template written by Files, since the scene bundle's
            // entry is named after it.
            return new PacketResConfig { packetid = appid, scenetemplate = "bookscene" };
        }

        // A sub-app's files in dir: its config naming the scene, the scene bundle whose scene runs main.lua, and the Lua bundle,
        // which also holds a helper script that no scene lists.
        static string Files(string dir, string appid, string template, string lua, bool withScene = true)
        {
            // dir must end with a separator, because file names are appended by plain
            // concatenation; Served adds "/".
            Directory.CreateDirectory(dir);
            // Built by concatenation with no escaping, so appid and template must not contain
            // quotes.
            File.WriteAllText(dir + "subapp_config.json", "{\"appid\":\"" + appid + "\",\"appname\":\"Book\",\"template\":\"" + template + "\",\"icon\":\"\",\"maxver\":3,\"minver\":1}");
            // The scene bundle is a zip holding "<template>.unity", whose text lists main.lua as
            // the scene's script; with withScene false no scene.unity3d exists.
            if (withScene) Zip(dir + "scene.unity3d", (template + ".unity", "main.lua\n"));
            Zip(dir + "xlua.bundle", ("main.lua.txt", lua), ("common.lua.txt", "return {}"));
            return dir;
        }

        // The sub-app's folder on the server stand-in.
        static string Served(string appid) => Path.Combine(TestApp.ServerRoot, "vercache_3", appid + "_android") + "/";

        // Serves the sub-app whose files are in its server folder (free list, info files, version file), then, logged in as
        // a guest, downloads it from its shelf panel and starts it.
        static void Download(string appid)
        {
            // url is the loopback HTTP address of the folder that root names on disk.
            string url = "http://127.0.0.1:" + TestApp.Port + "/vercache_3", root = Path.Combine(TestApp.ServerRoot, "vercache_3");
            Directory.CreateDirectory(Path.Combine(TestApp.ServerRoot, "api"));
            File.WriteAllText(Path.Combine(TestApp.ServerRoot, "api", "apps.json"), "{\"free\":{\"ganzhi\":[{\"mid\":\"ganzhi\",\"cid\":\"" + appid + "\",\"cName\":\"Book\",\"url\":\"" + url + "\"}]}}");
            Directory.CreateDirectory(Path.Combine(root, appid + "_config"));
            File.WriteAllText(Path.Combine(root, appid + "_config", "appinfo.txt"), "appname:Book\nappver:1\nappsize:1MB\n");
            File.WriteAllText(Path.Combine(root, appid + "_config", "releaseinfo.txt"), "authorname:Ann\nreleasedata:2020-01-02\nreleaseid:ISBN-6\n");
            // Lists every file already in the served folder, including subfolders, so all extra
            // files must be written before Download is called.
            var files = Directory.GetFiles(Served(appid), "*", SearchOption.AllDirectories);
            // Header "Ver:1|FileCount:N", then one "relative/path|size" line per file with forward
            // slashes. For the three files Files writes, FileCount is 3.
            File.WriteAllText(Path.Combine(root, appid + "_android.ver.txt"), "Ver:1|FileCount:" + files.Length + "\n"
                + string.Concat(files.Select(f => Path.GetRelativePath(Served(appid), f).Replace('\\', '/') + "|" + new FileInfo(f).Length + "\n")));
            // Run fails the test if the host prints anything for the command.
            TestApp.Run("click Canvas/MainLayerUI/Panel/GuestLoginButton");
            Assert.True(TestApp.RunUntil(() => Object.FindObjectsOfType<SubAppMsgUI>().Any(t => t.data?.appid == appid && t.data.releaseid == "ISBN-6"), 900));
            TestApp.Run("tile " + appid + " click");
            var panel = Object.FindObjectOfType<SubAppPanelCtrl>();
            // The panel is in the cloud state while the sub-app is not yet downloaded; after
            // DownButton it must reach local within 3000 frames.
            Assert.True(TestApp.RunUntil(() => panel.getCurState() == (ushort)SubAppPanelTranID.cloud));
            TestApp.Run("click Canvas/SubAppPanelCtrl/bottom/DownButton");
            Assert.True(TestApp.RunUntil(() => panel.getCurState() == (ushort)SubAppPanelTranID.local, 3000));
            TestApp.Run("click Canvas/SubAppPanelCtrl/bottom/StartButton");
        }

        /// <summary>
        /// ZipArchiveMode.Create opens the file with FileMode.CreateNew, so the target must not
        /// exist yet. Entries are written as UTF-8 without a byte-order mark.
        /// </summary>
        static void Zip(string file, params (string name, string text)[] entries)
        {
            using var zip = ZipFile.Open(file, ZipArchiveMode.Create);
            foreach (var (name, text) in entries)
                using (var w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false))) w.Write(text);
        }

        /// <summary>
        /// Both lookups run again on each access and give null once the object is gone; the
        /// controller's name is the template followed by "MainController".
        /// </summary>
        static BrowserApplicationCtrl Ctrl => Object.FindObjectOfType<BrowserApplicationCtrl>();
        static GameObject MainController => GameObject.Find("booksceneMainController");

        // What the shelf panel's Start button sends with the packet's config (SubAppPanelCtrl.OpenSubAppScene).
        static void Open(PacketResConfig config) =>
            MessageCenter.Instance.SendMsg(new ObjectMessage(MessageID.COMMAND_UI_LOADSCENE, config));

        /// <summary>
        /// True once at least `times` update lines are logged and the main controller exists,
        /// within 900 frames.
        /// </summary>
        bool Opened(int times = 1) => TestApp.RunUntil(() => log.Count(l => l == "LUA: subapp update") >= times && MainController != null, 900);

        // From the shelf: logged in as a guest, the sub-app on the free list is downloaded from its panel and started.
        [Fact]
        public void StartButtonOpensTheDownloadedSubApp()
        {
            Boot();
            Files(Served("book6"), "book6", "bookscene", Lua);
            Download("book6");
            Assert.True(Opened());
            // The extended scene's current fid is the sub-app id.
            Assert.Equal("book6", Object.FindObjectOfType<ExtendSceneController>().curScene.fid);
        }

        // A page-grid sub-app from the server: its own main.lua asks the "Main Storyboard" for its pages on awake, and the
        // grid shows one tile per page; a missing cover is logged and its tile kept; a click selects a tile and sends its page.
        [Fact]
        public void APageGridSubAppsOwnScriptFillsTheGrid()
        {
            Boot();
            // This sub-app's main.lua only has awake, which asks PageInfoManager to load page info
            // with argument 0.
            string dir = Files(Served("pages"), "pages", Host.Scenes.PageGridScene,
                "function awake() CS.UnityEngine.GameObject.Find('Main Storyboard'):GetComponent('PageInfoManager'):LoadAllPageInfo(0) end");
            // Pages 1 and 3 name scene S, so their covers are looked up under S/. Page 2 has a
            // project path and a cover at the folder root.
            File.WriteAllText(dir + "AllPageInfo.json", @"{
                ""1"": [ { ""SceneName"": ""S"", ""PageName"": ""p1"", ""FigureNumber"": ""Fig 1"", ""CoverName"": ""c.png"" } ],
                ""2"": [ { ""ProjectPath"": ""proj"", ""PageName"": ""p2"", ""CoverName"": ""dd.png"", ""HaveModels"": true } ],
                ""3"": [ { ""SceneName"": ""S"", ""PageName"": ""p3"", ""CoverName"": ""gone.png"" } ] }");
            Directory.CreateDirectory(dir + "S");
            // Widths 7 and 6 mark which cover file ended up on which tile; gone.png is never
            // written.
            File.WriteAllBytes(dir + "S/c.png", new Texture2D(7, 2).EncodeToPNG());
            File.WriteAllBytes(dir + "dd.png", new Texture2D(6, 2).EncodeToPNG());
            Download("pages");
            Assert.True(TestApp.RunUntil(() => GameObject.Find("PageList")?.GetComponent<SubScene.CustomTileView>().DataSource.Count == 3, 900));
            var view = GameObject.Find("PageList").GetComponent<SubScene.CustomTileView>();
            // Only tiles bound to an item are kept; components without one are skipped.
            var tiles = view.GetComponentsInChildren<SubScene.CustomTileViewComponent>().Where(t => t.Item != null).ToArray();
            Assert.Equal(new[] { "p1", "p2", "p3" }, tiles.Select(t => t.PageName.text));
            Assert.Equal("Fig 1", tiles[0].FigureNumber.text);
            // The tile whose cover is missing keeps a null sprite.
            Assert.Equal(new int?[] { 7, 6, null }, tiles.Select(t => t.CoverIcon.sprite?.texture.width));
            Assert.Contains(log, l => l.Contains("S/gone.png"));
            var sent = new List<string>();
            view.OnPageSelect.AddListener(sent.Add);
            Host.AppHost.Click(tiles[1].gameObject);
            // The clicked tile is index 1 (p2); HaveModels true appears as haveMulModel=True, and
            // fields page 2 lacks stay empty.
            Assert.Equal("pagelist://doType?#1|projectPath=proj&sceneGuid=&sceneName=&pageName=p2&modelName=&haveMulModel=True&sectionNum=&autoShow=False", sent.Single());
            // Only the clicked tile shows its selected mark.
            Assert.Equal(new[] { false, true, false }, tiles.Select(t => t.SelectedSignal.activeSelf));
        }

        // The AR camera starts for every sub-app but those whose id says "_free".
        [Theory]
        [InlineData("book1", true)]
        [InlineData("book1_free", false)]
        public void AnInstalledSubAppLoadsItsScenesRunsItsLuaAndStartsArUnlessFree(string appid, bool ar)
        {
            // Opens straight from the installed cache files, with no download.
            Open(Start(appid));
            Assert.True(Opened());
            Assert.Contains("LUA: subapp start", log);
            var ext = Object.FindObjectOfType<ExtendSceneController>();
            Assert.Equal(StateID.extendscene_active, ext.getCurState());
            Assert.Equal(appid, ext.curScene.fid);
            Assert.True(MainController.activeSelf);
            Assert.NotNull(GameObject.Find("StandardCube(Clone)"));
            Assert.Equal(Config.packetidToCachePath(appid), GameObject.Find("Main Storyboard").GetComponent<EzStoryboard.Player.EzStoryboardPlayer>().Path);
            Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
            // ar true means opening turned the camera background back on after Start disabled it.
            Assert.Equal(ar, VideoBackgroundManager.Instance.VideoBackgroundEnabled);
        }

        [Fact]
        public void ATrackableFoundOrLostShowsOrHidesTheContent()
        {
            Open(Start("book2"));
            Assert.True(Opened());
            var target = MainController.GetComponentInChildren<TrackableBehaviour>();
            var content = target.GetComponentInChildren<Renderer>();
            // TRACKED and EXTENDED_TRACKED enable the target's renderer; NO_POSE disables it.
            TestApp.Run("track bookscene TRACKED");
            Assert.True(content.enabled);
            TestApp.Run("track bookscene NO_POSE");
            Assert.False(content.enabled);
            TestApp.Run("track bookscene EXTENDED_TRACKED");
            Assert.True(content.enabled);
        }

        [Fact]
        public void LuaBackLeavesTheSubAppForTheShelfAndItOpensAgain()
        {
            var config = Start("book3");
            Open(config);
            Assert.True(Opened());
            var lua = MainController.GetComponent<XLuaBehaviour>();
            // Calls the script's back function, which goes through XLuaLoader.Back.
            lua.scriptEnv.Get<System.Action>("back")();
            Assert.True(TestApp.RunUntil(() => Ctrl.curScene.name == "BrowserSceneugui", 900));
            Assert.Null(MainController);
            Assert.Null(GameObject.Find("StandardCube(Clone)"));
            Assert.Null(Object.FindObjectOfType<ExtendSceneController>());
            // Leaving the sub-app switches the camera background off.
            Assert.False(VideoBackgroundManager.Instance.VideoBackgroundEnabled);
            Open(config);
            // The log still holds the first opening's line, so a second opening must add one more.
            Assert.True(Opened(2));
            Assert.True(VideoBackgroundManager.Instance.VideoBackgroundEnabled);
        }

        [Fact]
        public void PauseStopsTimeResumeRestartsItAndQuitEndsTheApp()
        {
            Start("book4");
            // Messages go straight to MessageCenter with no frames run; the asserts right after
            // each send show they take effect at once.
            MessageCenter.Instance.SendMsg(new MessageBase((ushort)GlobalDefine.Application_pause));
            Assert.Equal(0f, Time.timeScale);
            MessageCenter.Instance.SendMsg(new MessageBase((ushort)GlobalDefine.Application_resume));
            Assert.Equal(1f, Time.timeScale);
            Assert.False(EngineLoop.QuitRequested);
            MessageCenter.Instance.SendMsg(new MessageBase((ushort)GlobalDefine.Application_quit));
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void ASubAppWithoutItsSceneBundleEndsInTheErrorPath()
        {
            var config = Start("book5", withScene: false);
            Open(config);
            // This log line marks the failed load order being disposed.
            Assert.True(TestApp.RunUntil(() => log.Contains("DisposeOrder = book5")));
            // Runs 60 more frames so any later scene change would show before the asserts.
            TestApp.Frames(60);
            Assert.Null(Object.FindObjectOfType<ExtendSceneController>());
            Assert.Equal("mainSceneugui", Ctrl.curScene.name);
            // The failed order is gone: once the bundle is there, the same sub-app opens.
            Zip(Config.appidToSceneFile("book5"), ("bookscene.unity", "main.lua\n"));
            Open(config);
            Assert.True(Opened());
        }
    }
}
