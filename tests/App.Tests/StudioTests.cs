/*
 * Drives the studio3 project commands through the host and checks what comes back: a save/load
 * round trip of a small scene (including a file from the older writer), side data matched back
 * onto objects, a timeline step previewed in order, animation clip files and their index, bundle
 * import, the page-grid scene, and MeshTools.MoveMesh. Each test first calls Scene, Boot or Grid,
 * which restart the host on a cleared data root, so files under Dir start out absent. Most tests
 * follow the same order: build state, save, clear the in-memory manager, load, run frames, then
 * assert on the reloaded objects.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EzStoryboard.Player;
using Host;
using SceneStudio;
using SubScene;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace App.Tests
{
    // SceneStudio 3.0 project files through `studio3 save|load`, the timeline preview and bundle import (`studio3 preview|import`), the page grid.
    public class StudioTests
    {
        /// <summary>
        /// Lives under TestApp.Root, which a clean boot deletes, so every test starts without this
        /// folder.
        /// </summary>
        static string Dir => Path.Combine(TestApp.Root, "studio3");

        /// <summary>
        /// Unlike TestApp.Run, which demands empty output, this only rejects output containing
        /// "failed", so commands that print other text still pass.
        /// </summary>
        static void Run(string line)
        {
            Assert.DoesNotContain("failed", TestApp.Command(line));
        }

        // The program started and its first scene up (objects made earlier would go with the boot load).
        static void Boot()
        {
            // Switches the open_reporter setting in the copied extconfig.json from 0 to 1 before
            // the host reads it.
            TestApp.Boot(TestApp.ExtConfig("\"open_reporter\": 0", "\"open_reporter\": 1"));
            // Cleared so later waits on a log line, such as "Animations loaded", only see messages
            // from this test.
            IV.Log.Clear();
            Assert.True(TestApp.RunUntil(() => SceneManager.GetSceneByName(AppHost.FirstScene).isLoaded));
        }

        // A booted app with a loaded 3.0 scene: SceneRoot > A (mesh, two material slots, box), B (light, sphere) > C (capsule), D (off).
        static GameObject[] Scene()
        {
            Boot();
            var root = new GameObject("SceneRoot");
            // Keeps SceneRoot alive across scene loads; Loaded and AssertModel find it by name
            // after each load.
            Object.DontDestroyOnLoad(root);
            // C hangs under B, so SceneRoot's direct children are A, B and D in that order, which
            // AssertModel checks.
            var a = Obj("A", root); var b = Obj("B", root); var c = Obj("C", b); var d = Obj("D", root);
            a.transform.localPosition = new Vector3(1, 2, 3);
            a.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.one, Vector3.up }, triangles = new[] { 0, 1, 2 } };
            var mat = new Material(Shader.Find("Standard")) { name = "M1" };
            mat.SetColor("_Color", Color.red);
            // The second slot is left null on purpose; AssertModel requires that it comes back as
            // a null slot.
            a.AddComponent<MeshRenderer>().sharedMaterials = new[] { mat, null };
            a.AddComponent<BoxCollider>();
            b.AddComponent<Light>().intensity = 3;
            b.AddComponent<SphereCollider>();
            c.AddComponent<CapsuleCollider>();
            d.SetActive(false);
            return new[] { root, a, b, c, d };
        }

        static GameObject Obj(string name, GameObject parent)
        {
            var g = new GameObject(name);
            g.transform.SetParent(parent.transform, false);
            // Every object carries an ObjectData, whose ID the side-file, timeline and animation
            // tests use to tie saved data back to an object.
            var unused = g.AddComponent<ObjectData>().ID;
            return g;
        }

        /// <summary>
        /// Takes a path relative to SceneRoot, such as "B/C"; a missing path gives null, so the
        /// GetComponent calls that follow would throw.
        /// </summary>
        static Transform Loaded(string path) => GameObject.Find("SceneRoot").transform.Find(path);

        /// <summary>
        /// With slots 1 only the first material is checked; the null-slot check applies only to the
        /// default of 2.
        /// </summary>
        static void AssertModel(int slots = 2)
        {
            var root = GameObject.Find("SceneRoot").transform;
            Assert.Equal("A,B,D", string.Join(",", Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i).name)));
            var a = Loaded("A");
            Assert.Equal(new Vector3(1, 2, 3), a.localPosition);
            Assert.Equal(new[] { Vector3.zero, Vector3.one, Vector3.up }, a.GetComponent<MeshFilter>().sharedMesh.vertices);
            var mats = a.GetComponent<MeshRenderer>().sharedMaterials;
            Assert.Equal(slots, mats.Length);
            Assert.Equal("M1", mats[0].name);
            Assert.Equal(Color.red, mats[0].GetColor("_Color"));
            if (slots == 2) Assert.Null(mats[1]);
            Assert.NotNull(a.GetComponent<BoxCollider>());
            Assert.Equal(3, Loaded("B").GetComponent<Light>().intensity);
            Assert.NotNull(Loaded("B").GetComponent<SphereCollider>());
            Assert.NotNull(Loaded("B/C").GetComponent<CapsuleCollider>());
        }

        [Fact]
        public void ModelFileRoundTripsAndTheOlderFormatStillLoads()
        {
            Scene();
            // Before any save the folder does not exist, and load must say so.
            Assert.Contains("missing folder", TestApp.Command("studio3 load " + Dir));
            Run("studio3 save " + Dir);
            Run("studio3 load " + Dir);
            TestApp.Frames(1);
            AssertModel();
            // A second save and load proves a scene that was itself loaded writes a file that
            // loads the same.
            Run("studio3 save " + Dir);
            Run("studio3 load " + Dir);
            TestApp.Frames(1);
            AssertModel();
            // The "1.5" writer (Save_1) is still in the code; its file is read by Load_6.
            var root = GameObject.Find("SceneRoot");
            var renderer = root.transform.Find("A").GetComponent<MeshRenderer>();
            // Cuts A down to one material slot before the older writer runs, so the reload is
            // checked with AssertModel(1).
            renderer.sharedMaterials = new[] { renderer.sharedMaterials[0] };
            // Calls the private static Save_1 through reflection; it writes model.es2 into Dir
            // over the file from the last save.
            typeof(EasySaveLoadModel).GetMethod("Save_1", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { Path.Combine(Dir, "model.es2"), root });
            Run("studio3 load " + Dir);
            TestApp.Frames(1);
            AssertModel(1);
        }

        [Fact]
        public void SideFilesComeBackOntoTheObjectsById()
        {
            var s = Scene();
            PageManager.Instance.PageName = "page1";
            PageManager.Instance.MarkerName = "marker.png";
            ProjectFilesManager.Instance.RegisterFile("model.es2");
            // s[1] is A, s[2] is B, s[3] is C; the asserts below look for each piece of data on
            // the same object after the load.
            ComponentManager<PointData>.Instance.Add(s[1]).Description = "point A";
            ComponentManager<MarkerData>.Instance.Add(s[2]).Size = new Vector2(2, 3);
            ComponentManager<ViewPortData>.Instance.Add(s[3]);
            ComponentManager<RoamingServiceData>.Instance.Add(s[3]);
            ComponentManager<DefaultTransformData>.Instance.Add(s[1]);
            Run("studio3 save " + Dir);
            // Blanked so the later assert proves the page name came from the file and not from
            // memory.
            PageManager.Instance.PageName = "";
            Run("studio3 load " + Dir);
            TestApp.Frames(1);
            Assert.Equal("page1", PageManager.Instance.PageName);
            Assert.Equal("marker.png", PageManager.Instance.MarkerName);
            Assert.Contains("model.es2", ProjectFilesManager.Instance.ProjectFiles);
            Assert.Equal("point A", Loaded("A").GetComponent<PointData>().Description);
            Assert.Equal(new Vector2(2, 3), Loaded("B").GetComponent<MarkerData>().Size);
            Assert.NotNull(Loaded("B/C").GetComponent<ViewPortData>());
            Assert.NotNull(Loaded("B/C").GetComponent<RoamingServiceData>());
            Assert.NotNull(Loaded("A").GetComponent<DefaultTransformData>());
            // D was given nothing, so finding data on it would mean items landed on the wrong
            // object.
            Assert.Null(Loaded("D").GetComponent<PointData>());
        }

        [Fact]
        public void TimelineStepPreviewsItsGroupsInOrder()
        {
            var s = Scene();
            var step = new TimelineItemDescription { Name = "step1", ImagePath = "s1.png" };
            var tween = new KeyframeItemDescription();
            // The tween moves A to (5,5,5) over half a second; the second group reveals D (s[4])
            // and plays B's bundle.
            tween.Animations.Add(new TransformTweenAnimationDescription { Target = s[1].transform, Duration = 0.5f, TargetPosition = new Vector3(5, 5, 5), TargetScale = Vector3.one });
            var show = new KeyframeItemDescription();
            show.Animations.Add(new ToggleActiveAnimationDescription { Target = s[4].transform, Active = true });
            show.Animations.Add(new PlayBundleAnimationDescription { Target = s[2].GetComponent<ObjectData>() });
            step.Groups.Add(tween);
            step.Groups.Add(show);
            TimelinesManager.Instance.Timelines.Add(step);
            Run("studio3 save " + Dir);
            // Emptied so the single timeline read back can only come from the saved file.
            TimelinesManager.Instance.Timelines.Clear();
            Run("studio3 load " + Dir);
            TestApp.Frames(1);
            var loaded = TimelinesManager.Instance.Timelines.Single();
            Assert.Equal("step1", loaded.Name);
            // One animation in the first group and two in the second, kept in group order.
            Assert.Equal(new[] { 1, 2 }, loaded.Groups.Select(g => g.Animations.Count));
            var a = Loaded("A");
            // Moves A off its recorded position so the preview has to restore the start before
            // tweening.
            a.localPosition = new Vector3(9, 9, 9);
            var said = new StringWriter();
            // Uses AppHost.Command with its own writer because "previewed step 0" is printed only
            // after later frames run.
            AppHost.Command("studio3 preview 0", said, out _);
            Assert.True(PreviewManager.Instance.isOnPreview);
            // The recorded start (1,2,3) comes back first, then the tween runs while D is still hidden.
            Assert.True(TestApp.RunUntil(() => a.localPosition.x > 1.5f && a.localPosition.x < 4.5f));
            Assert.False(Loaded("D").gameObject.activeSelf);
            Assert.True(TestApp.RunUntil(() => said.ToString().Trim() == "previewed step 0"));
            Assert.Equal(new Vector3(5, 5, 5), a.localPosition);
            Assert.True(Loaded("D").gameObject.activeSelf);
            Assert.False(PreviewManager.Instance.isOnPreview);
        }

        [Fact]
        public void AnimationFilesAreParsedAndRegistered()
        {
            var s = Scene();
            string id = s[1].GetComponent<ObjectData>().ID;
            var clip = new SceneStudio.AnimationClipData();
            // A curve on local position x going from 1 at time 0 to 4 at time 2, registered below
            // against A's ID.
            var curve = new AnimationClipCurveData { curve = new AnimationCurveData(), relativePath = "", propertyName = "m_LocalPosition.x", type = typeof(Transform).FullName + ",UnityEngine" };
            curve.curve.keys.Add(new KeyframeData { time = 0, value = 1 });
            curve.curve.keys.Add(new KeyframeData { time = 2, value = 4 });
            clip.curves.Add(curve);
            AnimationManager.Instance.AddAnimationClipData("walk", clip);
            AnimationManager.Instance.RegisterAnimationClipData("walk", id);
            Run("studio3 save " + Dir);
            // The clip file is named after the object's ID inside the folder spelled
            // "AnimatoinClip".
            Assert.True(File.Exists(Path.Combine(Dir, "AnimatoinClip", id + ".clip")));
            // Cleared so everything asserted afterwards was read back by the load.
            AnimationManager.Instance.ClearAllAnimationClipData();
            Run("studio3 load " + Dir);
            // Clips are loaded over several frames; the log line marks the end.
            Assert.True(TestApp.RunUntil(() => IV.Log.Contains("Animations loaded")));
            // After loading, the clip is known by its relative file path rather than by the name
            // "walk".
            string name = "AnimatoinClip/" + id + ".clip";
            Assert.Equal(new[] { name }, AnimationManager.Instance.AnimationClipNames);
            Assert.Equal(new[] { id }, AnimationManager.Instance.GetRegisteredObjects(name));
            var keys = AnimationManager.Instance.GetAnimationClipData(name).curves.Single().curve.keys;
            Assert.Equal(new[] { 0f, 2f }, keys.Select(k => k.time));
            Assert.Equal(4f, keys[1].value);
        }

        // `studio3 import`: each bundle's model (here blank placeholders) joins the scene root with an ObjectData; a path that
        // isn't there is skipped. anim.txt beside a bundle is read, and its clip goes only to models with an Animator.
        [Fact]
        public void BundlesImportAsModelsUnderTheSceneRootAndAMissingPathIsSkipped()
        {
            var root = Scene()[0];
            var bundles = new[] { "robot", "lamp" }.Select(n => Path.Combine(Dir, n, n + ".bundle")).ToArray();
            foreach (var b in bundles)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(b));
                using var zip = System.IO.Compression.ZipFile.Open(b, System.IO.Compression.ZipArchiveMode.Create);
                zip.CreateEntry(Path.GetFileNameWithoutExtension(b) + ".prefab");
            }
            File.WriteAllText(Path.Combine(Dir, "robot", "anim.txt"), @"{""version"":""1.0"",""animationClipCurveDatas"":[{""path"":"""",""propertyName"":""m_LocalPosition.y"",
                ""type"":""UnityEngine.Transform"",""curve"":{""keys"":[{""time"":0,""value"":0},{""time"":1,""value"":2}]}}]}");
            var said = new StringWriter();
            // The missing none.bundle sits between the two real bundles, so import has to carry on
            // past it.
            AppHost.Command("studio3 import " + bundles[0] + " " + Path.Combine(Dir, "none.bundle") + " " + bundles[1], said, out _);
            Assert.True(TestApp.RunUntil(() => said.ToString().Trim() == "imported into SceneRoot"));
            var models = new[] { "robot(Clone)", "lamp(Clone)" }.Select(n => root.transform.Find(n)).ToArray();
            // A, B and D plus the two imported models make five children.
            Assert.Equal(5, root.transform.childCount);
            Assert.All(models, m => Assert.NotNull(m.GetComponent<ObjectData>()));
            // The placeholder models have no Animator, so robot's anim.txt leaves no clip
            // registered.
            Assert.Empty(AnimationManager.Instance.AnimationClipNames);
        }

        // The page-grid scene opened as a sub-app's start does: the player gets the sub-app folder, its storyboard asks for the
        // pages (a SendMessage node), the main root shows.
        static CustomTileView Grid(string json)
        {
            Boot();
            string folder = ObdaZa.Config.packetidToCachePath("pages");
            Directory.CreateDirectory(folder);
            // A null json writes no AllPageInfo.json, which is the case
            // WithoutAllPageInfoTheGridStaysEmpty checks.
            if (json != null) File.WriteAllText(Path.Combine(folder, "AllPageInfo.json"), json);
            SceneManager.LoadScene(Scenes.PageGridScene, LoadSceneMode.Additive);
            Assert.True(TestApp.RunUntil(() => GameObject.Find("Main Storyboard") != null));
            var player = GameObject.Find("Main Storyboard").GetComponent<EzStoryboardPlayer>();
            // The folder is set before LoadAllPageInfo is sent so the player reads pages from it.
            player.Path = folder;
            // The cast matters: a bare literal 0 converts to SendMessageOptions and would choose
            // the overload that passes no value.
            player.gameObject.SendMessage("LoadAllPageInfo", (object)0);
            // Single throws unless exactly one root object's name contains "MainController".
            SceneManager.GetSceneByName(Scenes.PageGridScene).GetRootGameObjects().Single(g => g.name.Contains("MainController")).SetActive(true);
            return GameObject.Find("PageList").GetComponent<CustomTileView>();
        }

        /// <summary>
        /// Tile components with no Item are unused slots, so they are not counted.
        /// </summary>
        static CustomTileViewComponent[] Tiles(CustomTileView view) => view.GetComponentsInChildren<CustomTileViewComponent>().Where(t => t.Item != null).ToArray();

        [Fact]
        public void AMissingCoverStillGivesATileAndAnEmptyReloadClearsTheGrid()
        {
            var view = Grid(@"{ ""1"": [ { ""SceneName"": ""S"", ""PageName"": ""p1"", ""CoverName"": ""gone.png"" } ] }");
            Assert.True(TestApp.RunUntil(() => view.DataSource.Count == 1));
            // gone.png is never written, yet the page still gets a tile, only with no sprite.
            Assert.Null(Tiles(view).Single().CoverIcon.sprite);
            var source = view.GetComponent<CustomTileViewDataSource>();
            bool loaded = false;
            // The listener is attached before the coroutine starts so the finish of this reload is
            // caught.
            source.OnTileViewDataLoaded.AddListener(() => loaded = true);
            // Regenerating from an empty dictionary stands for a reload that finds no pages.
            source.StartCoroutine(source.GenerateItems(new Dictionary<string, List<PageInfo>>()));
            Assert.True(TestApp.RunUntil(() => loaded));
            // One more frame lets the cleared tiles settle before counting.
            TestApp.Frames(1);
            Assert.Empty(Tiles(view));
        }

        [Fact]
        public void WithoutAllPageInfoTheGridStaysEmpty()
        {
            var view = Grid(null);
            bool loaded = false;
            view.GetComponent<CustomTileViewDataSource>().OnTileViewDataLoaded.AddListener(() => loaded = true);
            // Even with no AllPageInfo.json the data source must still report that loading
            // finished.
            Assert.True(TestApp.RunUntil(() => loaded));
            Assert.Empty(view.DataSource);
        }

        // The animation index's branches: an empty list finishes at once, an unknown version never reports, a broken clip is skipped.
        [Theory]
        [InlineData(@"{""version"":""1.0"",""files"":[]}", true)]
        [InlineData(@"{""version"":""2.0"",""files"":[]}", false)]
        [InlineData(@"{""version"":""1.0"",""files"":[""AnimatoinClip/x.clip""]}", true)]
        public void AnimationIndexBranches(string index, bool reported)
        {
            Scene();
            Directory.CreateDirectory(Path.Combine(Dir, "AnimatoinClip"));
            File.WriteAllText(Path.Combine(Dir, "animations.json"), index);
            // x.clip holds text that is not a clip, so only the third case reads a broken file.
            File.WriteAllText(Path.Combine(Dir, "AnimatoinClip", "x.clip"), "not a clip");
            Run("studio3 load " + Dir);
            // Given only 20 frames, the version 2.0 case is expected to time out without the log
            // line.
            Assert.Equal(reported, TestApp.RunUntil(() => IV.Log.Contains("Animations loaded"), 20));
            // In every case nothing is registered: the list is empty, the version is refused, or
            // the one clip is broken.
            Assert.Empty(AnimationManager.Instance.AnimationClipNames);
        }

        // MoveMesh fits the colliders' joint bounds into size at position; a bound of exactly 0 is a bound like any other.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MoveMeshFitsTheCollidersBounds(bool colliders)
        {
            Boot();
            var target = new GameObject("Model");
            if (colliders)
                foreach (var x in new[] { new[] { -4f, 0f }, new[] { -5f, -3f } })
                {
                    var part = new GameObject("Part");
                    part.transform.SetParent(target.transform, false);
                    // The two parts span x from -5 to 0 and y and z from 0 to 1, so the joint
                    // bounds measure 5 by 1 by 1 with centre (-2.5, 0.5, 0.5).
                    part.AddComponent<MeshCollider>().sharedMesh = new Mesh { vertices = new[] { new Vector3(x[0], 0, 0), new Vector3(x[1], 1, 1), Vector3.zero }, triangles = new[] { 0, 1, 2 } };
                }
            MeshTools.MoveMesh(target.transform, Vector3.zero, Vector3.one);
            // Fitting the longest side of 5 into size one gives a scale of 1/5; with no colliders
            // the scale stays one.
            Assert.Equal(colliders ? Vector3.one / 5 : Vector3.one, target.transform.localScale);
            // The centre scaled by 1/5 is (-0.5, 0.1, 0.1), so putting it at zero places the
            // object at (0.5, -0.1, -0.1).
            Assert.Equal(colliders ? new Vector3(0.5f, -0.1f, -0.1f) : Vector3.zero, target.transform.position);
        }
    }
}
