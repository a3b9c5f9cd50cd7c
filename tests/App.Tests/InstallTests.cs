/*
 * Runs the sub-app install pipeline end to end by sending messages and serving files from a local
 * HTTP server whose folder the tests fill. The tests then check the cache folder, the packet
 * records from DBHelper and the server's request log. BootReady or Restart must run before any
 * message is sent, because each waits for the main scene to load. Install, Resume and Import post
 * the messages the shelf UI would send, and Shelf reads the controller's private datas dictionary
 * by reflection. The last three tests call the version-file, record and tag parsers directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using Host;
using ObdaZa;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace App.Tests
{
    // The sub-app install pipeline from the program's start, with the server stand-in serving TestApp.ServerRoot.
    public class InstallTests
    {
        /// <summary>
        /// Host ends with a slash, so Url is the vercache_3 folder, and every Publish into
        /// "vercache_3" appears under it.
        /// </summary>
        static string Host => "http://127.0.0.1:" + TestApp.Port + "/";
        static string Url => Host + "vercache_3";
        /// <summary>
        /// Unpacked files are looked up as Cache joined with "&lt;appid&gt;_android" and the
        /// entry's path.
        /// </summary>
        static string Cache => Config.CACHE_PATH;
        /// <summary>
        /// Resolves fixture files checked into the repository, such as the 7z archive used by the
        /// first test.
        /// </summary>
        static string Data(string name) => Path.Combine(TestApp.Repo, "tests", "App.Tests", "Data", "Install", name);

        /// <summary>
        /// Entry names carry the "&lt;appid&gt;_android/" prefix, and the tests expect each
        /// unpacked entry under Cache at that same relative path.
        /// </summary>
        static byte[] Zip(params (string name, byte[] data)[] entries)
        {
            var ms = new MemoryStream();
            // Disposing the archive writes its central directory before ToArray reads the bytes;
            // leaveOpen keeps ms usable after the dispose.
            using (var z = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach (var e in entries)
                    using (var s = z.CreateEntry(e.name, CompressionLevel.NoCompression).Open()) s.Write(e.data);
            return ms.ToArray();
        }

        static byte[] Text(string s) => Encoding.UTF8.GetBytes(s);

        /// <summary>
        /// The appname is "&lt;appid&gt; book", which the first test reads back as packetname once
        /// subapp_config.json has been loaded from the cache.
        /// </summary>
        static byte[] AppConfig(string appid) => Text("{\"appid\":\"" + appid + "\",\"appname\":\"" + appid + " book\",\"template\":\"" + appid
            + "scene\",\"icon\":\"icon.png\",\"maxver\":9,\"minver\":3}");

        // A sub-app on the server: <folder>/<appid>_android.ver.txt listing the files, and the files under <appid>_android/.
        static void Publish(string folder, string appid, int ver, params (string path, byte[] data)[] files)
        {
            string root = Path.Combine(TestApp.ServerRoot, folder);
            // The header is "Ver:<ver>|FileCount:<count>", followed by one "path|size" row per
            // file.
            var list = new StringBuilder("Ver:" + ver + "|FileCount:" + files.Length + "\n");
            foreach (var f in files)
            {
                string p = Path.Combine(root, appid + "_android", f.path);
                Directory.CreateDirectory(Path.GetDirectoryName(p));
                // With null data the file is listed but never written, so a request for it finds
                // nothing on the server; MissingFileEndsInTheDownloadErrorPath relies on this.
                if (f.data != null) File.WriteAllBytes(p, f.data);
                // The size is the byte length, or 10 when data is null; for example, Text("plain
                // file") gives the row "readme.dat|10".
                list.Append(f.path + "|" + (f.data?.Length ?? 10) + "\n");
            }
            File.WriteAllText(Path.Combine(root, appid + "_android.ver.txt"), list.ToString());
        }

        // Boots with the shipped config, one setting replaced ("key": value) if given.
        static void BootReady(string key = null, string value = null)
        {
            // The callback edits extconfig.json in the data folder before the program reads it.
            TestApp.Boot(dir =>
            {
                string f = Path.Combine(dir, "extconfig.json"), text = File.ReadAllText(f);
                // Replaces a value running up to the next comma or newline, and it needs exactly
                // one space after the colon; for example, "APP_CHECK_UPDATE_SPAN": <old>, becomes
                // "APP_CHECK_UPDATE_SPAN": 1.0,. If nothing matches, the text is written back
                // unchanged.
                if (key != null) text = System.Text.RegularExpressions.Regex.Replace(text, "\"" + key + "\": [^,\n]*", "\"" + key + "\": " + value);
                File.WriteAllText(f, text);
            });
            // Registers an empty loader for the main scene so that the wait below can observe it
            // as loaded.
            SceneManager.RegisterScene("mainSceneugui", s => { });
            Assert.True(TestApp.RunUntil(() => SceneManager.GetSceneByName("mainSceneugui").isLoaded));
        }

        // Starts the program again on the same data, port and server folder (as after the app was closed).
        static void Restart()
        {
            // clean: false keeps the data folder, so the version records and part files left by
            // the earlier run are read back.
            TestApp.Boot(clean: false);
            SceneManager.RegisterScene("mainSceneugui", s => { });
            Assert.True(TestApp.RunUntil(() => SceneManager.GetSceneByName("mainSceneugui").isLoaded));
        }

        // The shelf's detail panel sends these (SubAppPanelCtrl.StartDown / ResumeDown, UpdatePanelUI's update button);
        // the shelf UI is another part's, so the tests send the same messages.
        static void Install(string appid) =>
            MessageCenter.Instance.SendMsg(new ObjectMessage(MessageID.COMMAND_LOCAL_ADDSUBAPP, new SubAppBean { appid = appid, dlurl = Url }));
        static void Resume(string appid) => MessageCenter.Instance.SendMsg(new StringMessage(MessageID.COMMAND_RESUME_DOWN, appid));

        // The list an imported-apps panel (CustomSubAppPanelUI) sends on 18083: the shelf then asks for each app's info files.
        static void Import(string appid) =>
            MessageCenter.Instance.SendMsg(new ObjectMessage(18083, new List<AppInfoBean> { new AppInfoBean { Cid = appid, Url = Url } }));

        /// <summary>
        /// Returns null until the appid reaches the shelf, which is why the waits use ?. on the
        /// result.
        /// </summary>
        static SubAppBean Shelf(string appid)
        {
            var ctrl = UnityEngine.Object.FindObjectOfType<SubAppDataController>();
            var datas = (Dictionary<string, SubAppBean>)typeof(SubAppDataController).GetField("datas", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ctrl);
            return datas.TryGetValue(appid, out var b) ? b : null;
        }

        /// <summary>
        /// Returns null when DBHelper holds no packet for the appid;
        /// MissingVersionFileIsReportedAsAConfigFileError expects exactly that.
        /// </summary>
        static PacketResConfig Packet(string appid) => DBHelper.GetPacketsDic().TryGetValue(appid, out var c) ? c : null;
        /// <summary>
        /// The == true comparison turns a missing packet into false instead of null.
        /// </summary>
        static bool Installed(string appid) => Packet(appid)?.Tags.hasType(303) == true;
        /// <summary>
        /// Matches by substring against the server's request log; a ranged request appears as "path
        /// bytes=start-end", as the resume test shows.
        /// </summary>
        static string[] Requests(string part) => AppHost.Server.Requests.Where(r => r.Contains(part)).ToArray();

        [Fact]
        public void InstallDownloadsUnpacksAndRecordsTwoSubApps()
        {
            // Installs two sub-apps. The first ships a single zip; the second ships a zip, a 7z
            // fixture and a plain file, and the test checks that each one lands in the cache.
            BootReady();
            Publish("vercache_3", "appA", 1, ("res.zip", Zip(("appA_android/subapp_config.json", AppConfig("appA")), ("appA_android/scene.unity3d", Text("scene A")))));
            Publish("vercache_3", "appB", 4, ("base.zip", Zip(("appB_android/subapp_config.json", AppConfig("appB")))),
                ("pages.7z", File.ReadAllBytes(Data("appB_pages.7z"))), ("readme.dat", Text("plain file")));
            Install("appA");
            Install("appB");
            Assert.True(TestApp.RunUntil(() => Installed("appA") && Installed("appB"), 1500));

            Assert.Equal("scene A", File.ReadAllText(Path.Combine(Cache, "appA_android", "scene.unity3d")));
            Assert.Equal("page one\n", File.ReadAllText(Path.Combine(Cache, "appB_android", "pages", "p1.txt")));
            Assert.True(File.Exists(Path.Combine(Cache, "appB_android", "xlua.bundle")));
            Assert.Equal("plain file", File.ReadAllText(Path.Combine(Cache, "appB_android", "readme.dat")));
            Assert.False(File.Exists(Path.Combine(Config.TEMP_PATH, "appB_android", "base.zip")));   // archives go once unpacked
            Assert.Equal("appB book", Packet("appB").packetname);                                        // subapp_config.json reloaded
            Assert.Equal(Url, Packet("appB").url);
            // The cache keeps its own record per sub-app, with the same header as the published
            // version file.
            var record = File.ReadAllLines(Path.Combine(Cache, "appB_android.ver.txt"));
            Assert.Equal("Ver:4|FileCount:3", record[0]);
            Assert.All(record.Skip(1), l => Assert.EndsWith("|10", l));                                  // every file ResState_UseDownloaded
        }

        // A sub-app shipped in a local folder (custom apps) installs through the WWW download runner.
        [Fact]
        public void InstallFromALocalFolderUsesTheWwwRunner()
        {
            BootReady();
            // Published under "local/vercache" and addressed by a filesystem path rather than by
            // the HTTP Url.
            Publish("local/vercache", "appL", 1, ("res.zip", Zip(("appL_android/subapp_config.json", AppConfig("appL")), ("appL_android/scene.unity3d", Text("scene L")))));
            MessageCenter.Instance.SendMsg(new ObjectMessage(MessageID.COMMAND_LOCAL_ADDSUBAPP,
                new SubAppBean { appid = "appL", dlurl = Path.Combine(TestApp.ServerRoot, "local", "vercache") }));
            Assert.True(TestApp.RunUntil(() => Installed("appL"), 900));
            Assert.Equal("scene L", File.ReadAllText(Path.Combine(Cache, "appL_android", "scene.unity3d")));
            // No server request mentions appL, so the files were read from disk.
            Assert.Empty(Requests("appL"));
        }

        [Fact]
        public void InterruptedDownloadResumesFromTheSavedSizeAfterRestart()
        {
            BootReady();
            // An installed sub-app whose record file is gone does not stop the others' records from being read at start.
            Publish("vercache_3", "appW", 1, ("base.zip", Zip(("appW_android/subapp_config.json", AppConfig("appW")))));
            Install("appW");
            Assert.True(TestApp.RunUntil(() => Installed("appW"), 900));
            // Deleting appW's record leaves an installed packet without a record file for the
            // restart below.
            File.Delete(Path.Combine(Cache, "appW_android.ver.txt"));
            // Five MiB of seeded random bytes keep the archive large under NoCompression, so the
            // download can be cut off after its first chunk; seed 7 makes every run identical.
            var big = new byte[5 * 1024 * 1024];
            new System.Random(7).NextBytes(big);
            Publish("vercache_3", "appR", 1, ("big.zip", Zip(("appR_android/subapp_config.json", AppConfig("appR")), ("appR_android/big.bin", big))));
            Install("appR");
            string part = Path.Combine(Config.TEMP_PATH, "appR_android", "big.zip");
            // Waits until the partial file is larger than STREAM_RES_MINSIZE, so at least one
            // chunk has been written before the server stops.
            Assert.True(TestApp.RunUntil(() => File.Exists(part) && new FileInfo(part).Length > WebConfig.STREAM_RES_MINSIZE, 1500));
            AppHost.Server.Stop();                                  // the server goes away mid-download
            // Gives the failed request time to settle before the part file's size is measured.
            TestApp.Frames(60);
            long saved = new FileInfo(part).Length;
            Assert.True(saved < big.Length);

            Restart();                                              // the record is read back; the download waits to be resumed
            Resume("appR");
            Assert.True(TestApp.RunUntil(() => Installed("appR"), 1500));
            // The first resumed request starts at the saved size and spans STREAM_RES_MINSIZE. For
            // example, saved 3000000 with a minimum size M asks for "bytes=3000000-(3000000+M)".
            Assert.Contains("vercache_3/appR_android/big.zip bytes=" + saved + "-" + (saved + WebConfig.STREAM_RES_MINSIZE), AppHost.Server.Requests);
            // Matching bytes show that the part file and the resumed chunks were joined with no
            // gap and no overlap.
            Assert.Equal(big, File.ReadAllBytes(Path.Combine(Cache, "appR_android", "big.bin")));
        }

        [Fact]
        public void InfoFilesAreFetchedAndParsedIntoTheSubAppBean()
        {
            BootReady();
            // Info files sit in an "<appid>_config" folder beside the version files.
            string cfg = Path.Combine(TestApp.ServerRoot, "vercache_3", "appI_config");
            Directory.CreateDirectory(cfg);
            // Rows are "key:value"; preview_imageurls is split on ';' into previewImageUrls.
            File.WriteAllText(Path.Combine(cfg, "appinfo.txt"), "appname:Stars\nappver:2.1\nandroid_size:12MB\npreview_imageurls:a.png;b.png\n");
            File.WriteAllText(Path.Combine(cfg, "releaseinfo.txt"), "authorname:Ann\nreleasedata:2020-01-02\nreleaseid:R7\n");
            File.WriteAllText(Path.Combine(cfg, "readme.txt"), "About the stars");
            // The icon file's bytes; the wait below checks that iconTexture was filled from them.
            File.WriteAllBytes(Path.Combine(cfg, "appicon.png"), Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
            Import("appI");
            // Waits on one field from each of the four files, because they may arrive in any
            // order.
            Assert.True(TestApp.RunUntil(() => Shelf("appI")?.releaseid == "R7" && Shelf("appI").name == "Stars"
                && Shelf("appI").iconTexture != null && Shelf("appI").intruduction == "About the stars", 600));
            var bean = Shelf("appI");
            // The releasedata key fills the releasedate field.
            Assert.Equal(("2.1", "12MB", "Ann", "2020-01-02"), (bean.version, bean.sizeinfo, bean.authorname, bean.releasedate));
            Assert.Equal(new[] { "a.png", "b.png" }, bean.previewImageUrls);
            // A key with no value is read as empty; the rows after it are still read.
            string cfgJ = Path.Combine(TestApp.ServerRoot, "vercache_3", "appJ_config");
            Directory.CreateDirectory(cfgJ);
            File.WriteAllText(Path.Combine(cfgJ, "releaseinfo.txt"), "authorname:\nreleasedata:2020-01-03\nreleaseid:R8\n");
            Import("appJ");
            Assert.True(TestApp.RunUntil(() => Shelf("appJ")?.releaseid == "R8", 300));
            Assert.Equal(("", "2020-01-03"), (Shelf("appJ").authorname, Shelf("appJ").releasedate));

            // Offline, the same files come from the stream cache.
            Directory.Delete(cfg, true);
            // Network type 0 makes the program read the info files from the stream cache instead
            // of the deleted server folder.
            AndroidJavaObject.Returns["getNetworkType"] = 0;
            // Clearing the fields on the same bean object means only a fresh parse can pass the
            // wait, since the shelf updates that object in place.
            bean.releaseid = bean.name = "";
            Import("appI");
            bool cached = TestApp.RunUntil(() => bean.releaseid == "R7" && bean.name == "Stars", 300);
            // The shared Returns table is restored before the assert, so a failed wait does not
            // leave later tests offline.
            AndroidJavaObject.Returns["getNetworkType"] = NetWorkState.WIFI;
            Assert.True(cached);
        }

        [Fact]
        public void NewerUpdateVersionTagsThePacketAndDownloadsOnlyTheChangedFiles()
        {
            BootReady();
            // Version 1 has three files; the update folder's version 2 lists only the changed page
            // and a new archive.
            Publish("vercache_3", "appU", 1, ("base.zip", Zip(("appU_android/subapp_config.json", AppConfig("appU")))), ("page.txt", Text("old page")),
                ("keep.txt", Text("kept")));
            Publish("update_vercache_3", "appU", 2, ("page.txt", Text("new page")), ("extra.zip", Zip(("appU_android/extra/e.txt", Text("extra")))));
            Install("appU");
            Assert.True(TestApp.RunUntil(() => Installed("appU"), 900));
            // The periodic check finds version 2 in update_vercache and tags the packet (302) with its update order queued.
            Assert.True(TestApp.RunUntil(() => Packet("appU").Tags.hasType(302), 900));
            // Resume runs the update that the 302 tag left queued.
            Resume("appU");
            Assert.True(TestApp.RunUntil(() => Installed("appU"), 900));
            Assert.Equal("new page", File.ReadAllText(Path.Combine(Cache, "appU_android", "page.txt")));
            Assert.Equal("extra", File.ReadAllText(Path.Combine(Cache, "appU_android", "extra", "e.txt")));
            // Names are taken from the path before any " bytes=" range; Distinct folds repeated
            // requests, and the descending order puts page.txt first.
            Assert.Equal(new[] { "page.txt", "extra.zip" }, Requests("update_vercache_3/appU_android/").Select(r => Path.GetFileName(r.Split(' ')[0])).Distinct().OrderByDescending(n => n));
            // keep.txt is fetched at most once, during the first install, and never again by the
            // update.
            Assert.Empty(Requests("keep.txt").Skip(1));
            Assert.StartsWith("Ver:2|", File.ReadAllText(Path.Combine(Cache, "appU_android.ver.txt")));
        }

        /// <summary>
        /// Records every message it receives and reports it as handled.
        /// </summary>
        class Listener : IMessageListener
        {
            public readonly List<MessageBase> got = new List<MessageBase>();
            public bool HandleMessage(MessageBase msg) { got.Add(msg); return true; }
            public int MessagePriority() => 0;
        }

        [Theory]
        [InlineData(5, true)]
        [InlineData(1, false)]
        public void AppUpdateCheckShowsTheDialogOnlyForAHigherBuild(int build, bool dialog)
        {
            // A span of 1.0 makes the update check run soon after start.
            BootReady("APP_CHECK_UPDATE_SPAN", "1.0");
            Directory.CreateDirectory(Path.Combine(TestApp.ServerRoot, "config"));
            // The build row is the only value that differs between the two cases; build 5 leads to
            // the dialog, and build 1 leads to no message at all.
            File.WriteAllText(Path.Combine(TestApp.ServerRoot, "config", "updateinfo.txt"), "appname:AR\nappver:2.0\nappdes:New shelf\nbuild:" + build + "\n");
            var ui = new Listener();
            Singleton<UIManager>.Instance.RegisterMessage(ui, (ushort)C2C.Dialog_ShowDialogTip, (ushort)C2C.Base_UpdateAppConfigInfo);
            Assert.True(TestApp.RunUntil(() => Requests("config/updateinfo.txt").Length > 0, 300));
            TestApp.Frames(30);
            // With a dialog, the config-info message comes first and the dialog second; without
            // one, neither message arrives.
            Assert.Equal(dialog ? new[] { (ushort)C2C.Base_UpdateAppConfigInfo, (ushort)C2C.Dialog_ShowDialogTip } : new ushort[0], ui.got.Select(m => m.msgID).Distinct());
            // The dialog's TipsBean carries the appdes text from updateinfo.txt.
            if (dialog) Assert.Equal("New shelf", ((TipsBean)((ObjectMessage)ui.got.Last()).value).message);
        }

        [Fact]
        public void MissingFileEndsInTheDownloadErrorPath()
        {
            BootReady();
            Publish("vercache_3", "appM", 1, ("gone.zip", null));
            Import("appM");
            Install("appM");
            // Waits for shelf type 7, the state whose errorbean the asserts below read.
            Assert.True(TestApp.RunUntil(() => Shelf("appM")?.type == 7, 600));
            Assert.Equal("网络错误", Shelf("appM").errorbean.title);
            // Exactly one request was made, so this error path does not retry the file.
            Assert.Single(Requests("appM_android/gone.zip"));
            Assert.True(Packet("appM").Tags.hasType(306));          // recorded as started, never as downloaded (301)
        }

        [Fact]
        public void AFailedFileWriteIsReportedAsAnErrorNotAsDownloaded()
        {
            BootReady();
            Publish("vercache_3", "appW", 1, ("res.zip", Zip(("appW_android/subapp_config.json", AppConfig("appW")))));
            Directory.CreateDirectory(Config.TEMP_PATH);
            // TEMP_PATH is joined with no separator, so a plain file sits where the download
            // folder would be created, and writing into that folder fails.
            File.WriteAllText(Config.TEMP_PATH + "appW_android", "a file where the download folder goes");
            Import("appW");
            Install("appW");
            Assert.True(TestApp.RunUntil(() => Shelf("appW")?.type == 7, 600));
            Assert.Equal("网络错误", Shelf("appW").errorbean.title);
            Assert.False(Packet("appW").Tags.hasType(301));
        }

        [Fact]
        public void MissingVersionFileIsReportedAsAConfigFileError()
        {
            BootReady();
            // Nothing is published for appN, so its version file cannot be fetched and no packet
            // is ever recorded.
            Import("appN");
            Install("appN");
            Assert.True(TestApp.RunUntil(() => Shelf("appN")?.type == 7, 600));
            Assert.Equal("配置文件下载错误", Shelf("appN").errorbean.title);
            Assert.Null(Packet("appN"));
        }

        [Fact]
        public void FailedDownloadIsRetriedThenReported()
        {
            BootReady();
            // The url names a file the server does not have, so every attempt fails.
            var info = new ResInfo { url = Url + "/none.bin", savepath = Path.Combine(Config.TEMP_PATH, "none.bin"), path = "none.bin", dataid = "retry" };
            // An autoresettime of 2 gives one first try plus two retries, which is the three
            // requests asserted below.
            var task = new HttpDownTask(info) { autoresettime = 2, CreatorID = "retry", tag = "@test" };
            var err = new Listener();
            Singleton<ErrorManager>.Instance.RegisterMessage(err, MessageID.DownMsgErr);
            MessageCenter.Instance.SendMsg(new ObjectMessage(3001, task));
            MessageCenter.Instance.SendMsg(new ObjectMessage(3002, task));
            Assert.True(TestApp.RunUntil(() => err.got.Count > 0, 300));
            Assert.Equal(3, Requests("none.bin").Length);
            // The failed task leaves no saved file behind.
            Assert.False(File.Exists(info.savepath));
        }

        // Version file ("path|size[@length]") and local record ("path|size|state") parsers.
        [Theory]
        [InlineData("Ver:3|FileCount:2\na/b.zip|10\nc.txt|20@25\n", 3, 2, "a/b.zip=10,c.txt=25")]
        [InlineData("\r\nVer:12|FileCount:1\r\n\r\nx.7z|5\r\n", 12, 1, "x.7z=5")]
        public void VersionFileListsVersionAndFileSizes(string text, int ver, int count, string files)
        {
            // "c.txt|20@25" yields length 25, so the value after @ takes the place of the size;
            // blank lines and \r line endings are skipped.
            var r = new RemoteVersion.RemotePacketInfo("p");
            r.Read(text);
            Assert.Equal((ver, count), (r.ver, r.filecount));
            Assert.Equal(files, string.Join(",", r.files.Values.Select(f => f.name + "=" + f.length)));
        }

        [Fact]
        public void RecordReadsStatesResumesPartFilesAndSkipsPathsOutsideTheCache()
        {
            TestApp.Boot();                                         // sets the data paths the record resolves against
            Directory.CreateDirectory(Config.packetidToTempPath("p"));
            // A five-byte part file means the resumed task's range starts at index 5.
            File.WriteAllText(Config.packetidToTempPath("p") + "part.zip", "12345");
            var info = new PacketVerInfo("p") { Rooturl = "http://h/vercache_3" };
            // Record rows are "path|size|state". Per the assert below, state 11 gives InDown, 10
            // gives UseDownloaded, a missing state gives UseRemote and 21 gives NeedUpdate. The
            // "../" row is dropped, and FileCount 4 is kept as written.
            Assert.True(info.Read("Ver:2|FileCount:4\npart.zip|9|11\ndone.txt|3|10\nnew.txt|4\n../evil.txt|1|11\nupd.txt|2|21\n"));
            Assert.Equal((2, 4), (info.listverid, info.groupfilecount));
            Assert.Equal(new[] { "part.zip", "done.txt", "new.txt", "upd.txt" }, info.listfiles.Keys);
            Assert.Equal(new[] { ResState.ResState_InDown, ResState.ResState_UseDownloaded, ResState.ResState_UseRemote, ResState.ResState_NeedUpdate },
                info.listfiles.Values.Select(f => f.state));
            Assert.Equal(5, new HttpDownTask(info.listfiles["part.zip"]).rangeStartindex);
            // NeedUpdate files take their URL from the Rooturl with "update_" added to its last
            // folder.
            Assert.Equal("http://h/update_vercache_3/p_android/upd.txt", info.listfiles["upd.txt"].url);
            // Separators are normalized because savepath may be built with backslashes.
            Assert.Equal(Config.packetidToTempPath("p") + "part.zip", info.listfiles["part.zip"].savepath.Replace('\\', '/'));
            // Files in the InDown and UseRemote states need downloading; the UseDownloaded file
            // does not.
            Assert.Equal(new[] { "part.zip", "new.txt" }, info.getNeedDownResinfos().Select(f => f.path));
            Assert.Equal(new[] { "upd.txt" }, info.getNeedUpdateResinfos().Select(f => f.path));
        }

        // Tags hold one type per group of a hundred; the string form round-trips.
        [Fact]
        public void TagsKeepOneTypePerGroup()
        {
            // The string holds groups separated by '&', and each group is written as "group|type".
            var tags = new TagBase("&300|306&400|402");
            // Adding 301 replaces 306, because both belong to group 300.
            tags.AddType(new TypeBase(301));
            // Type 5 opens group 0, which ToString appends after the existing groups.
            tags.AddType(new TypeBase(5));
            Assert.False(tags.hasType(306));
            Assert.Equal(301, tags.GetOneType(TypeID.ResStateType));
            Assert.Equal("&300|301&400|402&0|5", tags.ToString());
            Assert.Equal(tags.ToString(), new TagBase(tags.ToString()).ToString());
            tags.DelType(new TypeBase(402));
            Assert.False(tags.hasType(402));
        }
    }
}
