/*
 * Boots the full app against the local HTTP server that serves the files these helpers write under
 * TestApp.ServerRoot. It then logs in and works through the bookshelf: listing sub-apps, the
 * detail panel's states, download, pause, stop, unpack, update and delete, the Wi-Fi-only rules,
 * and the shop, menu and back-key pages. A test writes or rewrites server files before the request
 * it wants them to answer, so each test controls what the app receives. Waits are conditions
 * polled by RunUntil within frame budgets. State is read through the tiles (SubAppMsgUI) and the
 * single SubAppPanelCtrl.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Host;
using ObdaZa;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace App.Tests
{
    // Jobs of the shelf scene from the program's start, logged in as a guest (free list "ganzhi").
    public class ShelfTests
    {
        /// <summary>
        /// Every list item carries this URL, so the app fetches info files and packages from the
        /// same vercache_3 folder that Info and Publish write to.
        /// </summary>
        static string Url => "http://127.0.0.1:" + TestApp.Port + "/vercache_3";
        /// <summary>
        /// Path prefix of the detail panel, used by every panel lookup below.
        /// </summary>
        const string Panel = "Canvas/SubAppPanelCtrl/";
        /// <summary>
        /// Base64 image bytes written as every icon file; the tests only check that a texture loads
        /// from them.
        /// </summary>
        const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";

        // The guest's free list on the server stand-in: (appid, name) pairs under the free bucket.
        static void FreeList(params (string id, string name)[] apps)
        {
            // Builds one JSON object per app. For example ("bookA", "Book A") becomes
            // {"mid":"ganzhi","cid":"bookA","cName":"Book A","url":<Url>}. Ids and names are
            // pasted in without escaping, so they must not contain quotes or backslashes.
            var items = string.Join(",", apps.Select(a => "{\"mid\":\"ganzhi\",\"cid\":\"" + a.id + "\",\"cName\":\"" + a.name + "\",\"url\":\"" + Url + "\"}"));
            Directory.CreateDirectory(Path.Combine(TestApp.ServerRoot, "api"));
            // Overwrites the whole list on each call; the refresh tests rely on this to replace
            // what the next request returns.
            File.WriteAllText(Path.Combine(TestApp.ServerRoot, "api", "apps.json"), "{\"free\":{\"ganzhi\":[" + items + "]}}");
        }

        // A sub-app's info files on the server (appinfo, release info, readme, icon).
        static void Info(string appid, string name, string size)
        {
            // Info files for an app live in vercache_3/<appid>_config.
            string dir = Path.Combine(TestApp.ServerRoot, "vercache_3", appid + "_config");
            Directory.CreateDirectory(dir);
            // size is shown on the panel exactly as given; for "12MB" the test expects 大小:12MB.
            File.WriteAllText(Path.Combine(dir, "appinfo.txt"), "appname:" + name + "\nappver:2\nappsize:" + size + "\n");
            // releaseid ISBN-7 is the value the tests poll for to know that a tile's info has
            // arrived.
            File.WriteAllText(Path.Combine(dir, "releaseinfo.txt"), "authorname:Ann\nreleasedata:2020-01-02\nreleaseid:ISBN-7\n");
            File.WriteAllText(Path.Combine(dir, "readme.txt"), "About " + name);
            File.WriteAllBytes(Path.Combine(dir, "appicon.png"), Convert.FromBase64String(Png));
        }

        // An installable sub-app on the server: version file and one zip that unpacks its config and scene.
        static void Publish(string appid, int size = 200000, int minver = 3)
        {
            // Builds the package in memory with two entries under <appid>_android/:
            // subapp_config.json, which carries minver and a maxver of 9, and scene.unity3d made
            // of size characters.
            var ms = new MemoryStream();
            // leaveOpen keeps the memory stream usable after the archive is disposed. Disposing
            // writes the zip's central directory, so ToArray must come after the using ends.
            using (var z = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Create, true))
                foreach (var (name, text) in new[] { (appid + "_android/subapp_config.json", "{\"appid\":\"" + appid + "\",\"appname\":\"" + appid + "\",\"template\":\"" + appid + "scene\",\"icon\":\"icon.png\",\"maxver\":9,\"minver\":" + minver + "}"), (appid + "_android/scene.unity3d", new string('s', size)) })
                    using (var w = new StreamWriter(z.CreateEntry(name, System.IO.Compression.CompressionLevel.NoCompression).Open())) w.Write(text);
            string root = Path.Combine(TestApp.ServerRoot, "vercache_3");
            Directory.CreateDirectory(Path.Combine(root, appid + "_android"));
            File.WriteAllBytes(Path.Combine(root, appid + "_android", "res.zip"), ms.ToArray());
            // The version file lists one file, res.zip, with its byte length, read after the
            // archive was completed.
            File.WriteAllText(Path.Combine(root, appid + "_android.ver.txt"), "Ver:1|FileCount:1\nres.zip|" + ms.Length + "\n");
        }

        /// <summary>
        /// Guest overload: no ext config edit and a login through the menu.
        /// </summary>
        static void BootShelf(params (string id, string name)[] apps) => BootShelf(false, apps);

        // Boots and logs in: as a guest from the login menu, or (admin) by the automatic admin login of channel -1.
        static void BootShelf(bool admin, params (string id, string name)[] apps)
        {
            // For admin, the ext config's channelid 0 is rewritten to -1 before boot.
            TestApp.Boot(admin ? TestApp.ExtConfig("\"channelid\": 0", "\"channelid\": -1") : null);
            // The list, info and icon files are written after Boot returns and before the login,
            // so the first list request finds them.
            FreeList(apps);
            foreach (var a in apps) Info(a.id, a.name, "12MB");
            Directory.CreateDirectory(Path.Combine(TestApp.ServerRoot, "config"));
            File.WriteAllBytes(Path.Combine(TestApp.ServerRoot, "config", "appicon.png"), Convert.FromBase64String(Png));
            if (!admin)
            {
                // A guest must press the login button, so the test waits up to 3000 frames for the
                // login scene and lets it settle for 5 frames first.
                Assert.True(TestApp.RunUntil(() => SceneManager.GetSceneByName("mainSceneugui").isLoaded, 3000));
                TestApp.Frames(5);
                TestApp.Run("click Canvas/MainLayerUI/Panel/GuestLoginButton");
            }
            // AppHost.Tree() supplies the failure message when the shelf never appears.
            Assert.True(TestApp.RunUntil(() => GameObject.Find("Canvas/BrowserMainPanelUI") != null, 3000), AppHost.Tree());
        }

        /// <summary>
        /// Returns null until a tile exists and its data has been given that appid, so callers can
        /// poll it.
        /// </summary>
        static SubAppMsgUI Tile(string appid) => Object.FindObjectsOfType<SubAppMsgUI>().FirstOrDefault(t => t.data != null && t.data.appid == appid);
        static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;
        /// <summary>
        /// Panels here are hidden by alpha rather than deactivated, so visibility means alpha
        /// exactly 1. A path that Find can't resolve throws instead of returning false.
        /// </summary>
        static bool Shown(string path) => GameObject.Find(path).GetComponent<CanvasGroup>().alpha == 1;
        static SubAppPanelCtrl DetailPanel => Object.FindObjectOfType<SubAppPanelCtrl>();

        [Fact]
        public void ShelfListsTheUsersSubAppsAndPullToRefreshAsksAgain()
        {
            BootShelf(("bookA", "Book A"), ("bookB", "Book B"));
            // Waiting for the name as well makes sure the tile's data has been filled in, not just
            // created.
            Assert.True(TestApp.RunUntil(() => Tile("bookA") != null && Tile("bookB") != null && Tile("bookA").nametext.text == "Book A", 900));
            // A listed app that is not installed comes in as cloud type.
            Assert.Equal(AppTypes.cloud, Tile("bookA").data.type);
            // Rewritten before the pull so the next request returns three apps.
            FreeList(("bookA", "Book A"), ("bookB", "Book B"), ("bookC", "Book C"));
            TestApp.Run("pull Canvas/BrowserMainPanelUI/Scroll View 300");
            Assert.True(TestApp.RunUntil(() => Tile("bookC") != null, 900));
            // Three tiles, not five, shows that the refresh merges into the existing tiles.
            Assert.Equal(3, Object.FindObjectsOfType<SubAppMsgUI>().Length);
        }

        [Fact]
        public void AnEmptyListShowsTheErrorViewAndItsRefreshButtonShowsTheTiles()
        {
            const string Error = "Canvas/BrowserMainPanelUI/Scroll View/Viewport/error";
            BootShelf();
            // An empty list shows the error view in the scroll view.
            Assert.True(TestApp.RunUntil(() => Shown(Error), 900));
            Assert.Equal("不慌~试试刷新界面", Text(Error + "/errormsg"));
            // The list and info are written before the button is pressed, so its refresh finds
            // bookA.
            FreeList(("bookA", "Book A"));
            Info("bookA", "Book A", "12MB");
            TestApp.Run("click " + Error + "/Button");
            Assert.True(TestApp.RunUntil(() => Tile("bookA") != null && Tile("bookA").nametext.text == "Book A", 900));
            Assert.False(Shown(Error));
        }

        [Fact]
        public void TapOnATileOpensTheDetailPanelWithItsInfoAndCloudButtons()
        {
            BootShelf(("bookA", "Book A"));
            // Both releaseid and sizeinfo must have arrived, otherwise the panel would open with
            // missing text.
            Assert.True(TestApp.RunUntil(() => Tile("bookA") != null && Tile("bookA").data.releaseid == "ISBN-7" && Tile("bookA").data.sizeinfo == "12MB", 900));
            TestApp.Frames(3);
            // tile bookA click is a host command that taps that tile.
            TestApp.Run("tile bookA click");
            Assert.True(TestApp.RunUntil(() => DetailPanel.getCurState() == (ushort)SubAppPanelTranID.cloud));
            Assert.Equal("Book A", Text(Panel + "viewport/content/info/text/SubApptitle"));
            Assert.Equal("大小:12MB", Text(Panel + "viewport/content/info/text/subappsize"));
            Assert.Equal("书号:ISBN-7", Text(Panel + "viewport/content/info/text/subappreleaseid"));
            Assert.Equal("About Book A", Text(Panel + "viewport/content/insScrollView/Viewport/intruduction"));
            Assert.NotNull(GameObject.Find(Panel + "viewport/content/info/icon").GetComponent<RawImage>().texture);
            // A not-installed app offers Download and hides Start.
            Assert.True(Shown("Canvas/SubAppPanelCtrl") && Shown(Panel + "bottom/DownButton"));
            Assert.False(Shown(Panel + "bottom/StartButton"));
        }
    

        [Fact]
        public void DownloadFromThePanelShowsProgressUnpacksAndEnablesStart()
        {
            BootShelf(("bookA", "Book A"));
            Publish("bookA", 8000000);
            Assert.True(TestApp.RunUntil(() => Tile("bookA") != null && Tile("bookA").data.releaseid == "ISBN-7", 900));
            TestApp.Run("tile bookA click");
            Assert.True(TestApp.RunUntil(() => DetailPanel.getCurState() == (ushort)SubAppPanelTranID.cloud));
            TestApp.Run("click " + Panel + "bottom/DownButton");
            // The tile's Down state and the progress text only last while the download runs, so
            // the loop latches each as soon as it is seen on any frame before the panel reaches
            // local.
            bool tileDown = false, progress = false;
            Assert.True(TestApp.RunUntil(() =>
            {
                tileDown |= Tile("bookA").getCurState() == SubAppUIStateID.Down;
                progress |= Text(Panel + "bottom/downmodel/progresssize").StartsWith("已下载");
                return DetailPanel.getCurState() == (ushort)SubAppPanelTranID.local;
            }, 3000), AppHost.Tree());
            Assert.True(tileDown && progress);
            // The package was unpacked into the app's cache folder.
            Assert.True(File.Exists(Path.Combine(Config.CACHE_PATH, "bookA_android", "scene.unity3d")));
            Assert.True(Shown(Panel + "bottom/StartButton") && !Shown(Panel + "bottom/DownButton"));
            Assert.True(TestApp.RunUntil(() => Tile("bookA").getCurState() == SubAppUIStateID.Local));
            // The stored record also changes to local, not only the UI.
            Assert.Equal(AppTypes.local, DBHelper.GetSingleAppByAppID("bookA").type);
            TestApp.Run("click " + Panel + "bottom/StartButton");
            // Start moves the panel to loading at once, with no frame stepped.
            Assert.Equal((ushort)SubAppPanelTranID.loading, DetailPanel.getCurState());
            Assert.Equal("加载中...", Text(Panel + "bottom/StartButton/Text"));
        }
    

        // Opens bookA's panel once its info arrived (the panel then shows its cloud state).
        static void OpenPanel(string appid)
        {
            Assert.True(TestApp.RunUntil(() => Tile(appid) != null && Tile(appid).data.releaseid == "ISBN-7", 900));
            TestApp.Run("tile " + appid + " click");
            Assert.True(TestApp.RunUntil(() => DetailPanel.getCurState() != (ushort)SubAppPanelTranID.close && DetailPanel.getCurState() != (ushort)SubAppPanelTranID.open));
        }

        // Opens the sub-app's panel and starts its download; returns once it runs (the pause button shows).
        static void StartDownload(string appid)
        {
            OpenPanel(appid);
            TestApp.Run("click " + Panel + "bottom/DownButton");
            Assert.True(TestApp.RunUntil(() => Shown(Panel + "bottom/downmodel/pausedownButton")));
        }

        [Fact]
        public void WifiOnlyOnAMobileNetworkAsksFirstAndContinueDownloads()
        {
            BootShelf(("bookA", "Book A"));
            Publish("bookA");
            // Toggles the user's Wi-Fi-only setting; the wait below confirms it reached the stored
            // user bean.
            TestApp.Run("click Canvas/BrowserMainPanelUI/MenuUI/content/userdomain/OnlyWiFiSwitch");
            Assert.True(TestApp.RunUntil(() => (new DataBase("userbean").Value as UserInfoBean).isonlywifi == 1));
            // Network 2 is the mobile case in these tests and 1 is Wi-Fi.
            TestApp.Run("network 2");
            OpenPanel("bookA");
            TestApp.Run("click " + Panel + "bottom/DownButton");
            Assert.True(TestApp.RunUntil(() => Text("Canvas/DialogTipUI/div/errortitle") == "使用运营商网络下载？" && Shown("Canvas/DialogTipUI")));
            // Ten frames with the question open must not start a download, so the type stays
            // cloud.
            TestApp.Frames(10);
            Assert.Equal(AppTypes.cloud, Tile("bookA").data.type);
            TestApp.Run("click Canvas/DialogTipUI/div/YesButton");
            Assert.True(TestApp.RunUntil(() => DetailPanel.getCurState() == (ushort)SubAppPanelTranID.local, 3000));
        }

        [Fact]
        public void StopDownloadAfterConfirmRemovesItAndReturnsToCloud()
        {
            BootShelf(("bookA", "Book A"));
            Publish("bookA", 30000000);
            OpenPanel("bookA");
            TestApp.Run("click " + Panel + "bottom/DownButton");
            // Waiting for resconfig as well makes sure the panel has loaded the package's config
            // before Stop is pressed.
            Assert.True(TestApp.RunUntil(() => Shown(Panel + "bottom/downmodel/stopdownButton") && DetailPanel.resconfig != null));
            TestApp.Run("click " + Panel + "bottom/downmodel/stopdownButton");
            Assert.True(TestApp.RunUntil(() => Text("Canvas/DialogTipUI/div/errortitle") == "结束下载?"));
            TestApp.Run("click Canvas/DialogTipUI/div/YesButton");
            Assert.True(TestApp.RunUntil(() => DetailPanel.getCurState() == (ushort)SubAppPanelTranID.cloud), AppHost.Tree());
            Assert.True(TestApp.RunUntil(() => Tile("bookA").getCurState() == SubAppUIStateID.Cloud));
            // The stored record is gone as well.
            Assert.Null(DBHelper.GetSingleAppByAppID("bookA"));
        }
    

        // Boots with bookA on the server and installs it from its panel, which is then closed.
        static void BootInstalled(int minver = 3)
        {
            // minver goes into the package's config, so callers can install a package that
            // declares a different minimum.
            BootShelf(("bookA", "Book A"));
            Publish("bookA", minver: minver);
            OpenPanel("bookA");
            TestApp.Run("click " + Panel + "bottom/DownButton");
            // Both the panel and the tile must reach local before the panel is closed, or later
            // tile gestures would race the install.
            Assert.True(TestApp.RunUntil(() => DetailPanel.getCurState() == (ushort)SubAppPanelTranID.local && Tile("bookA").getCurState() == SubAppUIStateID.Local, 3000));
            TestApp.Run("click " + Panel + "title/backButton");
        }

        // Cancel leaves delete mode: the tile is local again, and a tap opens its panel; the app stays installed.
        [Fact]
        public void CancelLeavesDeleteModeAndATapOpensThePanel()
        {
            BootInstalled();
            // A press enters delete mode; the release is needed before the title bar's cancel is
            // used.
            TestApp.Run("tile bookA press");
            Assert.True(TestApp.RunUntil(() => Tile("bookA").getCurState() == SubAppUIStateID.Del));
            TestApp.Run("tile bookA release");
            TestApp.Run("click Canvas/BrowserMainPanelUI/titlePanel/cancle");
            Assert.True(TestApp.RunUntil(() => Tile("bookA").getCurState() == SubAppUIStateID.Local));
            // The tile's delete overlay is hidden again by alpha.
            Assert.True(Tile("bookA").delmodel.GetComponent<CanvasGroup>().alpha == 0);
            TestApp.Run("tile bookA click");
            Assert.True(TestApp.RunUntil(() => DetailPanel.getCurState() == (ushort)SubAppPanelTranID.local && DetailPanel.curAppbean.appid == "bookA"));
            Assert.NotNull(DBHelper.GetSingleAppByAppID("bookA"));
        }

        [Fact]
        public void LongPressDeleteAndConfirmRemovesFilesAndRecordAndTheTileGoesBackToCloud()
        {
            BootInstalled();
            TestApp.Run("tile bookA press");
            Assert.True(TestApp.RunUntil(() => Tile("bookA").getCurState() == SubAppUIStateID.Del));
            TestApp.Run("tile bookA release");
            // Delete mode also changes the shelf title.
            Assert.Equal("删除", Text("Canvas/BrowserMainPanelUI/titlePanel/text"));
            Assert.True(Tile("bookA").delmodel.GetComponent<CanvasGroup>().alpha == 1);
            TestApp.Run("tile bookA delete");
            Assert.True(TestApp.RunUntil(() => Text("Canvas/DialogTipUI/div/errortitle") == "卸载子应用？"));
            TestApp.Run("click Canvas/DialogTipUI/div/YesButton");
            Assert.True(TestApp.RunUntil(() => Tile("bookA").getCurState() == SubAppUIStateID.Cloud));
            Assert.Null(DBHelper.GetSingleAppByAppID("bookA"));
            // Polled because the files may still be being removed after the record is gone.
            Assert.True(TestApp.RunUntil(() => !Directory.Exists(Path.Combine(Config.CACHE_PATH, "bookA_android"))));
            Assert.Equal("我的书架", Text("Canvas/BrowserMainPanelUI/titlePanel/text"));
        }
    

        [Fact]
        public void ShopAccountHelpAndQAPagesOpenAndTheBackKeyClosesTheTopPanel()
        {
            // The admin login skips the login menu, and only this login has the shop tab that this
            // test needs.
            BootShelf(true);
            TestApp.Run("click Canvas/BrowserMainPanelUI/bottomPanel/ShopButton");
            // The shop tab loads the configured web page URL in the UniWebView.
            Assert.True(TestApp.RunUntil(() => GameObject.Find("Canvas/BrowserMainPanelUI/UniWebViewUI").GetComponent<UniWebView>()?.Url == ExtConfig.WEBVIEWURL));
            Assert.Equal("发现", Text("Canvas/BrowserMainPanelUI/titlePanel/text"));
            var user = new DataBase("userbean").Value as UserInfoBean;
            // The admin login stores a user of type 0.
            Assert.Equal(0, user.type);
            Assert.Equal(user.username, Text("Canvas/BrowserMainPanelUI/MenuUI/title/username"));
            // The version line is built from PlayerPrefs "version" with a fixed prefix.
            Assert.Equal("版本号:" + PlayerPrefs.GetString("version"), Text("Canvas/BrowserMainPanelUI/MenuUI/buttom/versionButton/Text"));
            TestApp.Run("click Canvas/BrowserMainPanelUI/MenuUI/content/userdomain/helpButton");
            TestApp.Run("click Canvas/BrowserMainPanelUI/MenuUI/content/userdomain/QAButton");
            Assert.True(Shown("Canvas/HelpPanelUI") && Shown("Canvas/QAPanelUI"));
            // Escape closes only the topmost panel: QA, which was opened last, goes first while
            // Help stays; a second Escape closes Help.
            TestApp.Run("key Escape");
            Assert.True(TestApp.RunUntil(() => !Shown("Canvas/QAPanelUI")));
            Assert.True(Shown("Canvas/HelpPanelUI"));
            TestApp.Run("key Escape");
            Assert.True(TestApp.RunUntil(() => !Shown("Canvas/HelpPanelUI")));
        }

        // The shop page can't be reached while the server is down: the error view shows, and its button loads the page again.
        [Fact]
        public void TheShopsErrorViewShowsWhenThePageCantBeReachedAndItsButtonLoadsAgain()
        {
            BootShelf(true);
            // Stopping the server before the click makes the page load fail.
            AppHost.Server.Stop();
            TestApp.Run("click Canvas/BrowserMainPanelUI/bottomPanel/ShopButton");
            Assert.True(TestApp.RunUntil(() => Shown("Canvas/BrowserMainPanelUI/UniWebViewUI/error")));
            var view = GameObject.Find("Canvas/BrowserMainPanelUI/UniWebViewUI").GetComponent<UniWebView>();
            Assert.False(view.Visible);
            // The server is started again before the button is pressed, so the reload can succeed.
            AppHost.Server.Start();
            TestApp.Run("click Canvas/BrowserMainPanelUI/UniWebViewUI/error/Button");
            Assert.True(TestApp.RunUntil(() => view.Visible));
            Assert.False(Shown("Canvas/BrowserMainPanelUI/UniWebViewUI/error"));
        }

        [Fact]
        public void AGuestHasNoShopTabAndKeepsItsLoadedAvatar()
        {
            BootShelf();
            var user = new DataBase("userbean").Value as UserInfoBean;
            // Both the user bean and the menu image must hold the downloaded avatar.
            Assert.True(TestApp.RunUntil(() => user.headImgTexture != null && GameObject.Find("Canvas/BrowserMainPanelUI/MenuUI/title/userimg/img").GetComponent<RawImage>().texture != null));
            // transform.Find is used because GameObject.Find does not return inactive objects.
            Assert.False(GameObject.Find("Canvas/BrowserMainPanelUI/bottomPanel").transform.Find("ShopButton").gameObject.activeSelf);
        }
    

        [Fact]
        public void ASubAppOlderThanTheAppsMinimumIsOfferedAnUpdateThatSaysItIsTooOld()
        {
            // Installs a package whose config declares minver 1, and within 3000 frames its tile
            // moves to Update; the default of 3 leaves other installs Local.
            BootInstalled(minver: 1);
            Assert.True(TestApp.RunUntil(() => Tile("bookA").getCurState() == SubAppUIStateID.Update, 3000));
            TestApp.Run("tile bookA click");
            Assert.True(TestApp.RunUntil(() => DetailPanel.getCurState() == (ushort)SubAppPanelTranID.update));
            Assert.True(Shown(Panel + "bottom/UpdateButton") && !Shown(Panel + "bottom/StartButton"));
            Assert.Equal(AppTypes.local, Tile("bookA").data.type);   // no update files to fetch: nothing starts
            TestApp.Run("click " + Panel + "bottom/UpdateButton");
            Assert.True(TestApp.RunUntil(() => Shown("Canvas/UpdatePanelUI")));
            // The Update panel shows the too-old text rather than release notes.
            Assert.Equal("子应用版本过旧，请更新到最新版本后使用", Text("Canvas/UpdatePanelUI/content/insScrollView/Viewport/intruduction"));
        }
    

        [Fact]
        public void ADownloadErrorEndsInTheErrorPromptAndRetryContinues()
        {
            BootShelf(("bookA", "Book A"));
            Publish("bookA");
            string zip = Path.Combine(TestApp.ServerRoot, "vercache_3", "bookA_android", "res.zip");
            // Moving res.zip away makes the package request fail, while the version file still
            // lists it.
            File.Move(zip, zip + ".away");
            OpenPanel("bookA");
            TestApp.Run("click " + Panel + "bottom/DownButton");
            Assert.True(TestApp.RunUntil(() => DetailPanel.getCurState() == (ushort)SubAppPanelTranID.error, 3000), AppHost.Tree());
            Assert.True(TestApp.RunUntil(() => Shown("Canvas/CustomTipsUI2") && Text("Canvas/CustomTipsUI2/anim/title") == "网络错误"));
            Assert.Equal(SubAppUIStateID.Error, Tile("bookA").getCurState());
            // Which retry button the error state shows is not fixed, so the test uses whichever is
            // visible.
            string retry = Shown(Panel + "bottom/downmodel/resumedownButton") ? "resumedownButton" : "replayButton";
            Assert.True(Shown(Panel + "bottom/downmodel/" + retry));
            // Restored before retrying, so the retry can complete.
            File.Move(zip + ".away", zip);
            TestApp.Run("click " + Panel + "bottom/downmodel/" + retry);
            Assert.True(TestApp.RunUntil(() => DetailPanel.getCurState() == (ushort)SubAppPanelTranID.local, 3000), AppHost.Tree());
            Assert.True(TestApp.RunUntil(() => Tile("bookA").getCurState() == SubAppUIStateID.Local));
        }
    

        [Fact]
        public void PauseThenResumeFinishesTheDownload()
        {
            BootShelf(("bookA", "Book A"));
            Publish("bookA", 30000000);
            StartDownload("bookA");
            TestApp.Run("click " + Panel + "bottom/downmodel/pausedownButton");
            Assert.True(TestApp.RunUntil(() => DetailPanel.getCurState() == (ushort)SubAppPanelTranID.pendingdown));
            // The progress line changes to the waiting text while paused.
            Assert.Equal("等待下载", Text(Panel + "bottom/downmodel/progresssize"));
            Assert.True(Shown(Panel + "bottom/downmodel/resumedownButton"));
            TestApp.Frames(30);
            // Thirty frames after the pause the scene file is still absent, so the pause really
            // holds the download.
            Assert.False(File.Exists(Path.Combine(Config.CACHE_PATH, "bookA_android", "scene.unity3d")));
            TestApp.Run("click " + Panel + "bottom/downmodel/resumedownButton");
            Assert.True(TestApp.RunUntil(() => DetailPanel.getCurState() == (ushort)SubAppPanelTranID.local, 3000), AppHost.Tree());
            Assert.True(File.Exists(Path.Combine(Config.CACHE_PATH, "bookA_android", "scene.unity3d")));
        }
    

        // The tile follows its sub-app's type through the states its FSM allows (types set in order, a few frames each).
        [Theory]
        [InlineData("3,6,2", SubAppUIStateID.Local)]   // download → unpack → local
        [InlineData("3,6,7", SubAppUIStateID.Error)]   // unpacking fails
        [InlineData("3,7,2", SubAppUIStateID.Local)]   // error → local
        [InlineData("3,7,1", SubAppUIStateID.Cloud)]   // error → cloud
        [InlineData("3,2,1", SubAppUIStateID.Cloud)]   // local → cloud (removed elsewhere)
        public void TileStatesFollowTheSubAppsType(string types, ushort expected)
        {
            // The types in each row are ushort values set straight on the tile's data. Going by
            // the row comments: 3 is download, 6 unpack, 2 local, 7 error, 1 cloud.
            BootShelf(("bookA", "Book A"));
            Assert.True(TestApp.RunUntil(() => Tile("bookA") != null && Tile("bookA").data.releaseid == "ISBN-7", 900));
            TestApp.Frames(2);
            Assert.Equal(SubAppUIStateID.Cloud, Tile("bookA").getCurState());
            foreach (var t in types.Split(','))
            {
                // No message is sent; the tile reacts to its data's type alone, given four frames
                // per step. For example "3,7,1" goes Cloud, download, error, and ends Cloud.
                Tile("bookA").data.type = ushort.Parse(t);
                TestApp.Frames(4);
            }
            Assert.Equal(expected, Tile("bookA").getCurState());
        }

        // The detail panel's transition table, from an installed sub-app's local state.
        [Theory]
        [InlineData("update,loading", SubAppPanelTranID.loading)]          // Start from the update state
        [InlineData("update,download,zip,local", SubAppPanelTranID.local)] // unpacking ends
        [InlineData("update,error,cloud", SubAppPanelTranID.cloud)]        // stop after an error
        [InlineData("cloud", SubAppPanelTranID.local)]                     // local has no way to cloud
        public void DetailPanelFollowsItsTransitionTable(string path, SubAppPanelTranID expected)
        {
            BootInstalled();
            TestApp.Run("tile bookA click");
            // resconfig must be loaded before the states are forced, because some transitions
            // depend on it.
            Assert.True(TestApp.RunUntil(() => DetailPanel.getCurState() == (ushort)SubAppPanelTranID.local && DetailPanel.resconfig != null));
            // ChangeState is called with each step's name in turn. A step the table doesn't allow
            // is ignored, so "cloud" from local leaves local.
            foreach (var t in path.Split(',')) DetailPanel.ChangeState((SubAppPanelTranID)Enum.Parse(typeof(SubAppPanelTranID), t));
            Assert.Equal((ushort)expected, DetailPanel.getCurState());
        }

        [Fact]
        public void RefreshMergesTheNewListAndKeepsAnInstalledSubAppLocal()
        {
            BootInstalled();
            FreeList(("bookA", "Book A"), ("bookB", "Book B"));
            TestApp.Run("pull Canvas/BrowserMainPanelUI/Scroll View 300");
            Assert.True(TestApp.RunUntil(() => Tile("bookB") != null, 900));
            TestApp.Frames(5);
            // The new app arrives as cloud, while the installed bookA keeps its local type after
            // the merge.
            Assert.Equal(AppTypes.cloud, Tile("bookB").data.type);
            Assert.Equal(AppTypes.local, Tile("bookA").data.type);
            Assert.Equal(SubAppUIStateID.Local, Tile("bookA").getCurState());
            // Two tiles: bookA was merged, not duplicated.
            Assert.Equal(2, Object.FindObjectsOfType<SubAppMsgUI>().Length);
        }

        // Switching Wi-Fi-only on pauses running downloads only when the device is not on Wi-Fi.
        [Theory]
        [InlineData(2, AppTypes.pendingdown)]
        [InlineData(1, AppTypes.download)]
        public void WifiOnlySwitchPausesDownloadsOffWifi(int network, ushort expected)
        {
            BootShelf(("bookA", "Book A"));
            Publish("bookA", 30000000);
            StartDownload("bookA");
            TestApp.Run("network " + network);
            // The switch is turned on while the download runs. The type is read right after the
            // flag is stored, so pausing happens as part of the switch.
            TestApp.Run("click Canvas/BrowserMainPanelUI/MenuUI/content/userdomain/OnlyWiFiSwitch");
            Assert.True(TestApp.RunUntil(() => (new DataBase("userbean").Value as UserInfoBean).isonlywifi == 1));
            Assert.Equal(expected, Tile("bookA").data.type);
        }
    

        [Fact]
        public void AMobileConnectionUnderWifiOnlyPausesTheRunningDownload()
        {
            BootShelf(("bookA", "Book A"));
            Publish("bookA", 30000000);
            StartDownload("bookA");
            TestApp.Run("click Canvas/BrowserMainPanelUI/MenuUI/content/userdomain/OnlyWiFiSwitch");
            Assert.True(TestApp.RunUntil(() => (new DataBase("userbean").Value as UserInfoBean).isonlywifi == 1));
            // Here the order is reversed: Wi-Fi-only is already on when the network changes, and
            // the native network-state message with 2 is what triggers the pause.
            TestApp.Run("network 2");
            TestApp.Run("sendmessage NativeDataController receiveNativeNetWorkState 2");
            Assert.True(TestApp.RunUntil(() => DetailPanel.getCurState() == (ushort)SubAppPanelTranID.pendingdown));
            Assert.Equal(AppTypes.pendingdown, Tile("bookA").data.type);
        }

        [Fact]
        public void TheUpdateStateDownloadsTheChangedFilesAndStartOpensTheUpdatedSubApp()
        {
            BootInstalled();
            // Update files are served from update_vercache_3, next to vercache_3.
            string root = Path.Combine(TestApp.ServerRoot, "update_vercache_3");
            Directory.CreateDirectory(Path.Combine(root, "bookA_android"));
            File.WriteAllText(Path.Combine(root, "bookA_android", "scene.unity3d"), "new scene");
            // The new version file lists one changed file. Its size of 9 is the length of "new
            // scene".
            File.WriteAllText(Path.Combine(root, "bookA_android.ver.txt"), "Ver:2|FileCount:1\nscene.unity3d|9\n");
            TestApp.Run("tile bookA click");
            // Opening the panel of an installed app that has newer files goes to the update state,
            // with Start still shown.
            Assert.True(TestApp.RunUntil(() => DetailPanel.getCurState() == (ushort)SubAppPanelTranID.update, 3000));
            Assert.True(Shown(Panel + "bottom/StartButton"));
            string scene = Path.Combine(Config.CACHE_PATH, "bookA_android", "scene.unity3d");
            // The changed file replaces the cached one, and the type returns to local once it is
            // in place.
            Assert.True(TestApp.RunUntil(() => File.ReadAllText(scene) == "new scene" && Tile("bookA").data.type == AppTypes.local, 3000));
            // The new version file is copied into the cache, so the next check compares against
            // Ver:2.
            Assert.StartsWith("Ver:2|", File.ReadAllText(Path.Combine(Config.CACHE_PATH, "bookA_android.ver.txt")));
            TestApp.Run("click " + Panel + "bottom/StartButton");
            Assert.Equal((ushort)SubAppPanelTranID.loading, DetailPanel.getCurState());
        }

        [Fact]
        public void AfterARestartTheStoredSubAppIsListedAsLocal()
        {
            BootInstalled();
            // clean: false keeps the stored data and cache from the first run, so bookA is listed
            // as local without downloading again.
            TestApp.Boot(clean: false);
            Assert.True(TestApp.RunUntil(() => Tile("bookA") != null && Tile("bookA").data.type == AppTypes.local, 3000));
            TestApp.Frames(3);
            Assert.Equal(SubAppUIStateID.Local, Tile("bookA").getCurState());
        }
    }
}
