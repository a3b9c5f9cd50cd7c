/*
 * Integration tests for IV projects. IV.Build assembles a project with one template of each of
 * five kinds, plus mesh, material, file, texture, animation and scene resources, and saves it
 * either headered or, through MarkAs40, with the header-less 4.0 savers. The app-driven tests call
 * IV.Boot first, which boots the host and adds the IV scene, so that OpenProject and OpenScene can
 * reach its StudioDataManager through sendmessage commands and wait on its loaded events. They
 * then check the files on disk, the rebuilt tree and scene, timeline preview, template reset and
 * check, texture loading and deletion. IVRuleTests and the per-kind round trip drive the strategy
 * factory and the ES2 encoding directly, without calling IV.Boot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BraraRo.IV;
using BraraRo.IV.Common;
using BraraRo.IV.ResourceTree;
using BraraRo.IV.ResourceTree.IO;
using BraraRo.IV.RuntimeData;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace App.Tests
{
    // Builds an IV project the way the studio does, saves it, and opens it through the host's sendmessage.
    static class IV
    {
        /// <summary>
        /// Result of Build: the in-memory project, the Guid of its single scene (the value sent
        /// with LoadScene) and the local path of the .sproject file that OpenProject hands to the
        /// host.
        /// </summary>
        public class Built { public ProjectResource Project; public Guid Scene; public string File; }

        /// <summary>
        /// Names the node, appends it to the container and returns it with its own type, so Build
        /// can set a property in the same expression.
        /// </summary>
        static T Add<T>(ContainerNode c, T n, string name) where T : INode { n.Name = name; c.Nodes.Add(n); return n; }
        /// <summary>
        /// Gives the resource a new template named name, with Description name + "-d", and adds the
        /// field defines in argument order; the order matters, since tests later reach fields by
        /// index (Defines[1], RemoveAt(1)).
        /// </summary>
        static CustomDataTemplate Tpl(CustomDataTemplateResource r, string name, params ICustomFieldTemplate[] defines)
        {
            r.CustomDataTemplate = new CustomDataTemplate { Name = name, Description = name + "-d" };
            foreach (var d in defines) r.CustomDataTemplate.Defines.Add(d);
            return r.CustomDataTemplate;
        }

        // A project with every resource kind and a scene (objects, mesh, light, colliders, custom data, two-step timeline).
        public static Built Build(string dir, bool v40)
        {
            Directory.CreateDirectory(dir);
            // The project file is dir/demo.sproject; the save test expects the other files under
            // dir/Resources.
            var p = new ProjectResource { Uri = new Uri("file://" + Path.Combine(dir, "demo.sproject")) };
            p.CreatePreparedTree();
            // Kept as a string; the open test expects exactly "0.01" back.
            p.ProjectData.UnitScale = "0.01";
            var studio = p.Resources["studio"];
            var tpl = studio["templates"];
            // The object template defines label (default "hello") and then buddy, an ObjectData
            // reference; the scene test expects buddy to resolve to the loaded B, and the template
            // test removes buddy by its index 1.
            var otpl = Tpl(Add(tpl["object"], new ObjectCustomDataTemplateResource(), "objtpl"), "obj-info",
                new CustomFieldTemplate<string>("desc", "label", "hello"), new CustomFieldTemplate<ObjectData>("", "buddy", null));
            var stpl = Tpl(Add(tpl["scene"], new SceneCustomDataTemplateResource(), "scenetpl"), "page-info",
                new CustomFieldTemplate<string>("", "page-name", ""), new CustomFieldTemplate<string>("", "model-name", ""),
                new CustomFieldTemplate<float>("", "sort-name", 0), new CustomFieldTemplate<FileResource>("", "cover", null),
                new CustomFieldTemplate<ObjectData>("", "focus", null));
            // An enum field whose default is "a" and whose two options carry the values "a" and
            // "b", which the template test reads back through GetOptions.
            var en = new EnumFieldTemplate<string>("choice", "mode", "a");
            en.SetOptions(new ICustomField[] { new CustomField<string>("A", "a"), new CustomField<string>("B", "b") });
            // The project template defines tags before the enum field, so the enum is Defines[1]
            // when the template test looks for it.
            var ptpl = Tpl(Add(tpl["project"], new ProjectCustomDataTemplateResource(), "projtpl"), "proj-info",
                new CustomFieldTemplate<ObservableList<string>>("", "tags", new ObservableList<string>()), en);
            var ttpl = Tpl(Add(tpl["timeline"], new TimelineCustomDataTemplateResource(), "tltpl"), "step-info", new CustomFieldTemplate<Color>("", "tint", Color.red));
            var atpl = Tpl(Add(tpl["animation"], new AnimationCustomDataTemplateResource(), "anitpl"), "ani-info", new CustomFieldTemplate<Vector3>("", "offset", new Vector3(1, 2, 3)));
            // Project data whose tags list holds the single entry "x", which the open test expects
            // to come back.
            var pcd = ptpl.CreateCustomData();
            ((ObservableList<string>)pcd.GetCustomField("tags").Value).Add("x");
            p.ProjectData.CustomDataList.Add(pcd);

            // A single triangle: three vertices, the count the scene test checks after loading.
            var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right }, triangles = new[] { 0, 1, 2 } };
            // Two nodes go into imports, this mesh and the animation below; the open test expects
            // that count, and the delete test takes Nodes[0] as the mesh.
            Add(studio["imports"], new MeshResource(), "cube").Mesh = mesh;
            var mat = Add(studio["materials"], new MaterialResource(), "mat");
            mat.Initialized = true;
            var cover = Add(studio["files"], new FileResource(), "cover.png");
            cover.Uri = new Uri(Path.Combine(dir, "cover.png"));
            // A 3 by 4 screenshot texture; it is the only .stexture in the save test's list, and
            // the open test expects it to be loaded again.
            Add(p.Resources["screenshots"], new TextureResource(), "shot").Texture2D = Texture(3);
            var png = Add(studio["textures"], new TextureResource(), "png");
            png.Texture2D = Texture(4);
            // The save test expects this texture at Resources/img.png, with a PNG signature, in
            // both format versions.
            png.Uri = new Uri(Path.Combine(dir, "Resources", "img.png"));
            var ani = Add(studio["imports"], new AnimationResource(), "clip");
            // One curve on the animated object's own Transform (empty relative path) takes
            // localPosition.x from 0 at 0 s to 5 at 1 s, so the clip is 1 s long, the length the
            // scene test expects.
            ani.ClipData.RelativePaths.Add(""); ani.ClipData.Types.Add("UnityEngine.Transform"); ani.ClipData.PropertyNames.Add("localPosition.x");
            ani.ClipData.Curves.Add(new AnimationCurveData { Keys = new[] { new KeyframeData(0, 0), new KeyframeData(1, 5) } });
            ani.Clip = ani.ClipData.GetClip();

            var scene = Add(studio["scenes"], new SceneResource(), "scene1");
            var root = new GameObject("root");
            // The root carries SceneData and its own ObjectData, so together with A and B the
            // loaded scene has the three ObjectData that the scene test counts.
            scene.SceneData = root.AddComponent<SceneData>();
            root.AddComponent<ObjectData>().Guid = Guid.NewGuid();
            var a = Child(root, "A", new Vector3(1, 2, 3));
            a.AddComponent<MeshFilter>().sharedMesh = mesh;
            a.AddComponent<MeshRenderer>().sharedMaterials = new[] { mat.Material };
            a.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
            var light = a.AddComponent<Light>(); light.intensity = 3; light.type = LightType.Point;
            a.AddComponent<Animation>().clip = ani.Clip;
            var b = Child(a, "B", Vector3.zero);
            b.AddComponent<SphereCollider>().radius = 4;
            // A's object data points buddy at B's ObjectData, a reference the loader has to
            // resolve to the new B.
            var ocd = otpl.CreateCustomData(); ocd.GetCustomField("buddy").Value = b.GetComponent<ObjectData>(); a.GetComponent<ObjectData>().CustomDataList.Add(ocd);
            var scd = stpl.CreateCustomData();
            // The scene data holds a string, a FileResource and a reference to A, one field of
            // each kind that the scene test checks.
            scd.GetCustomField("page-name").Value = "P1"; scd.GetCustomField("cover").Value = cover; scd.GetCustomField("focus").Value = a.GetComponent<ObjectData>();
            scene.SceneData.CustomDataList.Add(scd);
            // Two steps, step0 and step1, are built the same way: each calls Record before its
            // groups are added, then g0 tweens A to local position (0, 1, 0) in 0.3 s and hides B,
            // and g1 plays the clip on A for 0.4 s and holds one animation custom data.
            for (int s = 0; s < 2; s++)
            {
                var step = new AnimationStepData(root) { Name = "step" + s };
                step.Record(false);
                var g0 = new AnimationGroupData { Name = "g0" };
                g0.Animations.Add(new TweenAnimationItemData { Target = a.transform, Name = "tw", PositionActive = true, Duration = 0.3f, TargetPosition = new Vector3(0, 1, 0) });
                g0.Animations.Add(new ActiveAnimationItemData { Target = b.transform, Active = false, Name = "hide" });
                var g1 = new AnimationGroupData { Name = "g1" };
                g1.Animations.Add(new ModelAnimationItemData { Target = a.transform, Name = "clip", Speed = 1, DurationTime = 0.4f, TotalTime = 1 });
                g1.Animations.Add(new CustomAnimationItemData { AnimationCustomData = atpl.CreateCustomData() });
                step.Groups.Add(g0); step.Groups.Add(g1);
                // Each step gets timeline custom data at its template default, Color.red for tint,
                // which the scene test reads from step1.
                step.CustomDatas.Add(ttpl.CreateCustomData());
                scene.SceneData.TimelineData.SceneTimelineData.Add(step);
            }
            // For 4.0, every resource and the project are marked header-less before the final
            // save; otherwise SaveAll writes the current format.
            if (v40) MarkAs40(p);
            else p.SaveAll();
            // The built objects are destroyed once saved; the scene tests look for A and B under
            // the root that the loader creates.
            UnityEngine.Object.Destroy(root);
            return new Built { Project = p, Scene = scene.Guid, File = p.Uri.LocalPath };
        }

        /// <summary>
        /// Creates a child at the given local position, with an ObjectData of a fresh Guid.
        /// </summary>
        static GameObject Child(GameObject parent, string name, Vector3 pos)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = pos;
            go.AddComponent<ObjectData>().Guid = Guid.NewGuid();
            return go;
        }

        /// <summary>
        /// The height is size + 1, so width and height swapped in a round trip would show;
        /// Texture(7) gives the 7 by 8 that the kind test expects.
        /// </summary>
        public static Texture2D Texture(int size)
        {
            return new Texture2D(size, size + 1);
        }

        // 4.0: the project's files are header-less files already (Prepare found no 4.1 header), so the 4.0 savers are picked.
        static void MarkAs40(ProjectResource p)
        {
            p.Save();
            Action<INode> mark = null;
            // Walks the tree: a resource node is marked, and any other node is cast to
            // ContainerNode and its children are walked; mark is declared null first so the lambda
            // can refer to itself.
            mark = n => { if (n is ResourceNode r) As40(r); else ((ContainerNode)n).Nodes.ForEach(mark); };
            mark(p.Resources);
            As40(p);
            p.SaveAll();
        }

        /// <summary>
        /// Replaces the node's info with an Unknown state pointing at its own Uri; the factory test
        /// shows that such a node gets the 4.0 save strategy.
        /// </summary>
        public static void As40(ResourceNode r) => r.Info = new ResourceInfo { state = ResourceState.Unknown, localUri = r.Uri };

        // Boots the app (log kept on) and loads the IV sub-app scene, whose StudioDataManager the host's sendmessage reaches.
        public static readonly List<string> Log = new List<string>();
        /// <summary>
        /// Subscribed once per process; Log then gathers every message until Boot clears it, so a
        /// test sees only the messages from its own boot onward.
        /// </summary>
        static IV() { Application.logMessageReceived += (m, s, t) => Log.Add(m); }

        public static StudioDataManager Boot()
        {
            TestApp.Boot(TestApp.ExtConfig("\"open_reporter\": 0", "\"open_reporter\": 1"));
            Log.Clear();
            // The app's start first switches to its main scene (clearing the old scene's objects); a sub-app's scene comes after.
            TestApp.RunUntil(() => UnityEngine.Object.FindObjectOfType<BrowserApplicationCtrl>()?.curScene?.name == "mainSceneugui", 120);
            // Loaded additively, so the main scene stays loaded beside the IV scene; the
            // main-scene wait above is not asserted, only this one is.
            SceneManager.LoadSceneAsync(Scenes.IVScene, LoadSceneMode.Additive);
            Assert.True(TestApp.RunUntil(() => GameObject.Find("StudioDataManager") != null));
            return GameObject.Find("StudioDataManager").GetComponent<StudioDataManager>();
        }

        /// <summary>
        /// Build folders live below TestApp.Root/iv; tests that pass the same name, as the three
        /// v40/v41 theories do, rebuild into the same folder.
        /// </summary>
        public static string Dir(string name) => Path.Combine(TestApp.Root, "iv", name);

        /// <summary>
        /// The listener goes on before the message is sent, so a load that completes during
        /// TestApp.Run still sets done; listeners are never removed, and older ones set only their
        /// own captured flags.
        /// </summary>
        public static StudioDataManager OpenProject(string file)
        {
            var mgr = GameObject.Find("StudioDataManager").GetComponent<StudioDataManager>();
            bool done = false;
            mgr.OnProjectLoaded.AddListener(() => done = true);
            TestApp.Run("sendmessage StudioDataManager LoadIVFromMobile " + file);
            Assert.True(TestApp.RunUntil(() => done));
            return mgr;
        }

        /// <summary>
        /// Opens the project first, then asks for the scene by its Guid, written in Guid's default
        /// format, and waits for the scene-loaded event.
        /// </summary>
        public static StudioDataManager OpenScene(string file, Guid scene)
        {
            var mgr = OpenProject(file);
            bool done = false;
            mgr.OnSceneResourceLoaded.AddListener(() => done = true);
            TestApp.Run("sendmessage StudioDataManager LoadScene " + scene);
            Assert.True(TestApp.RunUntil(() => done));
            return mgr;
        }

        /// <summary>
        /// ok stays null until the callback runs; the wait is asserted to end within RunUntil's
        /// limit of 300, and the callback's success flag is returned, so a failed load gives false
        /// rather than a hang.
        /// </summary>
        public static bool Wait(ResourceNode r)
        {
            bool? ok = null;
            r.WaitResource(x => ok = x.success);
            Assert.True(TestApp.RunUntil(() => ok != null, 300), "the wait never ended");
            return ok.Value;
        }

        /// <summary>
        /// The first 12 bytes read as ASCII; a headered project starts with "SENSE.PRO.01", exactly
        /// 12 characters, so the prefix and suffix checks cover the whole header.
        /// </summary>
        public static string Header(string file) => Encoding.ASCII.GetString(File.ReadAllBytes(file).Take(12).ToArray());
    }

    public class IVTests
    {
        /// <summary>
        /// One folder name per format version, so the v40 and v41 builds of one theory do not
        /// overwrite each other.
        /// </summary>
        static string V(bool v40) => v40 ? "v40" : "v41";

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SavingANewProjectWritesEveryFileKindInItsFormat(bool v40)
        {
            IV.Boot();
            var dir = IV.Dir(V(v40));
            IV.Build(dir, v40);
            var files = Directory.GetFiles(Path.Combine(dir, "Resources")).Select(f => Path.GetExtension(f)).OrderBy(x => x);
            // Ten distinct extensions, sorted, so each kind left exactly one file in Resources;
            // the material and the cover FileResource add none there.
            Assert.Equal(new[] { ".png", ".sanimation", ".sanimationtemplate", ".smesh", ".sobjecttemplate", ".sprojcettemplate", ".sscene", ".sscenetemplate", ".stexture", ".stimelinetemplate" }, files);
            // Every headered file (*.s* skips img.png) plus the project file; in 4.1 each must
            // start with SENSE. and end with .01, and in 4.0 none may match both.
            var headers = Directory.GetFiles(Path.Combine(dir, "Resources"), "*.s*").Append(Path.Combine(dir, "demo.sproject")).Select(IV.Header).ToList();
            Assert.All(headers, h => Assert.Equal(!v40, h.StartsWith("SENSE.") && h.EndsWith(".01")));
            if (!v40) Assert.Equal("SENSE.PRO.01", IV.Header(Path.Combine(dir, "demo.sproject")));
            // img.png starts with the PNG signature bytes in both versions.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(Path.Combine(dir, "Resources", "img.png")).Take(4));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OpeningAProjectRebuildsTreeUnitScaleAndCustomData(bool v40)
        {
            IV.Boot();
            var built = IV.Build(IV.Dir(V(v40)), v40);
            var p = IV.OpenProject(built.File).CurrentProject;
            var studio = p.Resources["studio"];
            // One template under each of the five template folders, and both imports, must come
            // back.
            Assert.Equal(new[] { 1, 1, 1, 1, 1 }, new[] { "project", "scene", "object", "timeline", "animation" }.Select(k => studio["templates"][k].Nodes.Count));
            Assert.Equal(2, studio["imports"].Nodes.Count);
            // The container found by the built project's studio Guid is the reopened studio node,
            // so node Guids survive the save.
            Assert.Same(studio, p.Resources.FindNodeByID<ContainerNode>(built.Project.Resources["studio"].Guid, true));
            Assert.Equal("0.01", p.ProjectData.UnitScale);
            // Project custom data may appear after the load event, so the test waits up to 60 for
            // it; the wait itself is not asserted, and Single then does the check.
            TestApp.RunUntil(() => p.ProjectData.CustomDataList.Count > 0, 60);
            var pcd = Assert.Single(p.ProjectData.CustomDataList);
            Assert.Equal("x", Assert.Single((ObservableList<string>)pcd.GetCustomField("tags").Value));
            Assert.NotNull(((TextureResource)p.Resources["screenshots"].Nodes[0]).Texture2D);
            // The loader's log must report the one scene, and its name joined to its Guid by >>>.
            Assert.Contains("All 1 scenes found!", IV.Log);
            Assert.Contains("scene1>>>" + built.Scene, IV.Log);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OpeningASceneRestoresObjectsComponentsCustomDataAndTimelines(bool v40)
        {
            IV.Boot();
            var built = IV.Build(IV.Dir(V(v40)), v40);
            var sd = IV.OpenScene(built.File, built.Scene).CurrentScene.SceneData;
            // The true argument includes inactive objects in the count.
            var objs = sd.Root.GetComponentsInChildren<ObjectData>(true);
            Assert.Equal(3, objs.Length);
            var a = objs.Single(o => o.name == "A");
            var b = objs.Single(o => o.name == "B");
            // B must be reparented under A, not just recreated.
            Assert.Same(a.transform, b.transform.parent);
            Assert.Equal(new Vector3(1, 2, 3), a.transform.localPosition);
            Assert.Equal(3, a.GetComponent<MeshFilter>().sharedMesh.vertexCount);
            Assert.NotNull(a.GetComponent<MeshRenderer>());
            Assert.Equal(new Vector3(2, 2, 2), a.GetComponent<BoxCollider>().size);
            Assert.Equal(4, b.GetComponent<SphereCollider>().radius);
            Assert.Equal((3f, LightType.Point), (a.GetComponent<Light>().intensity, a.GetComponent<Light>().type));
            Assert.Equal(1f, a.GetComponent<Animation>().clip.length);
            var ocd = Assert.Single(a.CustomDataList);
            // Same, not Equal: the reference must resolve to the loaded B itself.
            Assert.Same(b, ocd.GetCustomField("buddy").Value);
            Assert.Equal("hello", ocd.GetCustomField("label").Value);
            var scd = Assert.Single(sd.CustomDataList);
            Assert.Equal("P1", scd.GetCustomField("page-name").Value);
            Assert.Same(a, scd.GetCustomField("focus").Value);
            Assert.IsType<FileResource>(scd.GetCustomField("cover").Value);
            Assert.Contains("page-name", IV.Log);
            var steps = sd.TimelineData.SceneTimelineData;
            Assert.Equal(new[] { "step0", "step1" }, steps.Select(s => s.Name));
            Assert.Equal(2, steps[0].RecordDic.Count);
            Assert.Equal(new[] { 2, 2 }, steps[0].Groups.Select(g => g.Animations.Count));
            var model = Assert.IsType<ModelAnimationItemData>(steps[0].Groups[1].Animations[0]);
            Assert.Equal((a.transform, 0.4f), (model.Target, model.DurationTime));
            // step1's tint was never set, so the template default Color.red must come back.
            Assert.Equal(Color.red, steps[1].CustomDatas[0].GetCustomField("tint").Value);
            var custom = Assert.IsType<CustomAnimationItemData>(steps[0].Groups[1].Animations[1]);
            Assert.Equal(new Vector3(1, 2, 3), custom.AnimationCustomData.GetCustomField("offset").Value);
        }

        [Fact]
        public void PreviewAppliesStepZeroThenPlaysGroupsInOrderAndPausesAndStops()
        {
            IV.Boot();
            var built = IV.Build(IV.Dir("preview"), false);
            var sd = IV.OpenScene(built.File, built.Scene).CurrentScene.SceneData;
            var a = sd.Root.transform.Find("A");
            var b = a.Find("B");
            var tl = sd.TimelineData;
            var groups = new List<int>();
            // Records each index that groupChanged reports; step0 must report 0 and then 1.
            tl.groupChanged += i => groups.Add(i);
            bool done = false;
            tl.PreviewSceneStepData(0, () => done = true);
            // Preview is on as soon as the call returns, before any frame runs.
            Assert.True(tl.IsOnPreview);
            Assert.True(TestApp.RunUntil(() => done));
            Assert.Equal(new[] { 0, 1 }, groups);
            // g0's active item has hidden B.
            Assert.False(b.gameObject.activeSelf);
            var probe = new GameObject("probe");
            // The expected x is the clip sampled on a probe object at 0.4 s, the model item's
            // duration, while y = 1 comes from the tween's target (0, 1, 0); x must also be
            // non-zero, so the clip, not the tween, set it.
            a.GetComponent<Animation>().clip.SampleAnimation(probe, 0.4f);
            Assert.Equal((probe.transform.localPosition.x, 1f), (a.localPosition.x, a.localPosition.y));
            Assert.NotEqual(0f, a.localPosition.x);
            // Preview ends by itself once step0 finishes.
            Assert.False(tl.IsOnPreview);

            // step1's callback sets done back to false, so done still being true at the end shows
            // that stopping never called it.
            tl.PreviewSceneStepData(1, () => done = false);
            // Right after the call, before any frame, A is back at its built position (1, 2, 3).
            Assert.Equal(new Vector3(1, 2, 3), a.localPosition);
            TestApp.Frames(2);
            tl.TogglePausePreview();
            // While paused, 15 frames must leave A where it was.
            var paused = a.localPosition;
            TestApp.Frames(15);
            Assert.Equal(paused, a.localPosition);
            tl.TogglePausePreview();
            tl.StopPreview();
            Assert.False(tl.IsOnPreview);
            TestApp.Frames(30);
            Assert.True(done);
        }

        [Fact]
        public void TemplatesOfEveryKindLoadAndDataIsCheckedAndResetAgainstThem()
        {
            IV.Boot();
            var built = IV.Build(IV.Dir("templates"), false);
            var mgr = IV.OpenScene(built.File, built.Scene);
            var templates = mgr.CurrentProject.Resources["studio"]["templates"];
            // The first template of each kind, in the order project, scene, object, timeline,
            // animation, matching the names built in IV.Build.
            var names = new[] { "project", "scene", "object", "timeline", "animation" }.Select(k => ((CustomDataTemplateResource)templates[k].Nodes[0]).CustomDataTemplate).ToList();
            Assert.Equal(new[] { "proj-info", "page-info", "obj-info", "step-info", "ani-info" }, names.Select(t => t.Name));
            var mode = Assert.IsAssignableFrom<IEnumCustomFieldTemplate>(names[0].Defines[1]);
            Assert.Equal(new object[] { "a", "b" }, mode.GetOptions().Select(o => o.Value));
            var a = mgr.CurrentScene.SceneData.Root.transform.Find("A").GetComponent<ObjectData>();
            var data = a.CustomDataList[0];
            // The loaded data is tied to the very template instance loaded with the project.
            Assert.Same(names[2], data.Template);
            data.GetCustomField("label").Value = "changed";
            // Reset puts the changed label back to its template default "hello".
            names[2].ResetCustomData(data);
            Assert.Equal("hello", data.GetCustomField("label").Value);
            // After buddy (index 1) is removed and weight is added, Check must leave the data with
            // exactly label and weight, weight at its default 2.
            names[2].Defines.RemoveAt(1);
            names[2].Defines.Add(new CustomFieldTemplate<float>("", "weight", 2f));
            data.Check();
            Assert.Equal(new[] { "label", "weight" }, data.Fields.Select(f => f.Name));
            Assert.Equal(2f, data.GetCustomField("weight").Value);
        }

        [Fact]
        public void TexturesLoadFromPngAndEs2AndFromTheWebWithCacheAndMissingFilesFailTheWait()
        {
            IV.Boot();
            var dir = IV.Dir("tex");
            Directory.CreateDirectory(dir);
            // Saved once as .stexture and once as .png, at sizes 5 and 6; each must load back as 5
            // by 6 and 6 by 7.
            var es = new TextureResource { Uri = new Uri(Path.Combine(dir, "t.stexture")), Texture2D = IV.Texture(5) };
            var png = new TextureResource { Uri = new Uri(Path.Combine(dir, "t.png")), Texture2D = IV.Texture(6) };
            es.Save(); png.Save();
            foreach (var (file, size) in new[] { ("t.stexture", 5), ("t.png", 6) })
            {
                var back = new TextureResource { Uri = new Uri(Path.Combine(dir, file)) };
                back.Load();
                Assert.True(IV.Wait(back));
                Assert.Equal((size, size + 1), (back.Texture2D.width, back.Texture2D.height));
            }
            Directory.CreateDirectory(Path.Combine(TestApp.ServerRoot, "web"));
            File.Copy(Path.Combine(dir, "t.stexture"), Path.Combine(TestApp.ServerRoot, "web", "w.stexture"));
            var web = new TextureResource { Uri = new Uri("http://127.0.0.1:" + TestApp.Port + "/web/w.stexture") };
            web.Load();
            Assert.True(IV.Wait(web));
            Assert.Equal(5, web.Texture2D.width);
            // The download must be cached byte for byte under temporaryCachePath at the URL's
            // path, web/w.stexture.
            Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "t.stexture")), File.ReadAllBytes(Application.temporaryCachePath + "/web/w.stexture"));
            // A missing texture and a missing mesh must each end the wait with failure rather than
            // never finishing.
            foreach (var missing in new[] { new Uri(Path.Combine(dir, "none.stexture")).ToString(), new Uri(Path.Combine(dir, "none.smesh")).ToString() })
            {
                ResourceNode r = missing.EndsWith("smesh") ? new MeshResource { Uri = new Uri(missing) } : new TextureResource { Uri = new Uri(missing) };
                r.Load();
                Assert.False(IV.Wait(r), missing);
            }
        }

        [Fact]
        public void DeletingAResourceRemovesItsFileAlsoAfterTheProjectIsReopened()
        {
            IV.Boot();
            var built = IV.Build(IV.Dir("delete"), false);
            // Nodes[0] is the mesh, the first node Build added to imports.
            var mesh = (ResourceNode)built.Project.Resources["studio"]["imports"].Nodes[0];
            var meshFile = mesh.Uri.LocalPath;
            Assert.True(File.Exists(meshFile));
            mesh.Delete();
            Assert.False(File.Exists(meshFile));
            // After reopening, the animation is found by type, whether or not the deleted mesh is
            // still listed, and deleting it must remove its file too.
            var reopened = IV.OpenProject(built.File).CurrentProject;
            var ani = reopened.Resources["studio"]["imports"].Nodes.OfType<AnimationResource>().Single();
            Assert.True(File.Exists(ani.Uri.LocalPath));
            ani.Delete();
            Assert.False(File.Exists(ani.Uri.LocalPath));
        }

        // One file per kind, saved alone and loaded into a fresh node from the same Uri.
        public static IEnumerable<object[]> Kinds => new[] { "smesh", "sanimation", "stexture", "sobjecttemplate", "sscenetemplate", "sprojcettemplate", "stimelinetemplate", "sanimationtemplate" }
            .SelectMany(k => new[] { new object[] { k, false }, new object[] { k, true } }).Append(new object[] { "png", false });

        /// <summary>
        /// Kinds yields 17 cases: the eight ES kinds in both versions, and png in the headered
        /// version only.
        /// </summary>
        [Theory]
        [MemberData(nameof(Kinds))]
        public void EachFileKindRoundTripsInEachFormatVersion(string ext, bool v40)
        {
            TestApp.Stop();
            var uri = new Uri(Path.Combine(IV.Dir("kinds"), V(v40), "r." + ext));
            Directory.CreateDirectory(Path.GetDirectoryName(uri.LocalPath));
            // A fresh node of the kind for ext; png shares TextureResource with stexture, and the
            // default arm serves sanimationtemplate.
            Func<ResourceNode> make = () => ext switch
            {
                "smesh" => new MeshResource(),
                "sanimation" => new AnimationResource(),
                "stexture" or "png" => new TextureResource(),
                "sobjecttemplate" => new ObjectCustomDataTemplateResource(),
                "sscenetemplate" => new SceneCustomDataTemplateResource(),
                "sprojcettemplate" => new ProjectCustomDataTemplateResource(),
                "stimelinetemplate" => new TimelineCustomDataTemplateResource(),
                _ => new AnimationCustomDataTemplateResource(),
            };
            var r = make();
            r.Uri = uri;
            switch (r)
            {
                case MeshResource m: m.Mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.one }, triangles = new[] { 0, 1, 2 } }; break;
                case AnimationResource an:
                    an.ClipData.RelativePaths.Add("B"); an.ClipData.Types.Add("UnityEngine.Transform"); an.ClipData.PropertyNames.Add("localScale.y");
                    an.ClipData.Curves.Add(new AnimationCurveData { Keys = new[] { new KeyframeData(0, 1), new KeyframeData(2, 3) } });
                    an.Clip = an.ClipData.GetClip(); break;
                case TextureResource t: t.Texture2D = IV.Texture(7); break;
                case CustomDataTemplateResource c:
                    c.CustomDataTemplate = new CustomDataTemplate { Name = "t", Description = "d" };
                    c.CustomDataTemplate.Defines.Add(new CustomFieldTemplate<Vector2>("x", "v", new Vector2(1, 2)));
                    c.CustomDataTemplate.Defines.Add(new CustomFieldTemplate<ObservableList<float>>("", "fs", new ObservableList<float> { 1, 2 })); break;
            }
            // Marked before the first save, so the first pass already writes the 4.0 format.
            if (v40) IV.As40(r);
            // The second pass saves the loaded node again (in the version its file has) and loads that.
            for (int pass = 0; pass < 2; pass++)
            {
                // The file is deleted first, so the header read below comes from this save alone.
                File.Delete(uri.LocalPath);
                r.Save();
                // Headered only in 4.1, and never for png.
                Assert.Equal(!v40 && ext != "png", IV.Header(uri.LocalPath).StartsWith("SENSE."));
                var back = make();
                back.Uri = uri;
                if (back is AnimationResource keep) keep.Load(null, true); else back.Load();
                Assert.True(IV.Wait(back));
                r = back;
                switch (back)
                {
                    case MeshResource m: Assert.Equal(new[] { Vector3.zero, Vector3.up, Vector3.one }, m.Mesh.vertices); break;
                    case AnimationResource an:
                        var go = new GameObject("x"); var b = new GameObject("B"); b.transform.SetParent(go.transform);
                        // The curve takes B's localScale.y from 1 at 0 s to 3 at 2 s; sampled at 1
                        // s, halfway, it must read 2 to three decimals.
                        an.Clip.SampleAnimation(go, 1);
                        Assert.Equal(2f, b.transform.localScale.y, 3); break;
                    case TextureResource t: Assert.Equal((7, 8), (t.Texture2D.width, t.Texture2D.height)); break;
                    case CustomDataTemplateResource c:
                        Assert.Equal(("t", "d"), (c.CustomDataTemplate.Name, c.CustomDataTemplate.Description));
                        Assert.Equal(new Vector2(1, 2), c.CustomDataTemplate.GetCustomField("v").Define.Value);
                        // The list field's default must come back as 1, 2, compared item by item.
                        Assert.Equal(new float[] { 1, 2 }, (ObservableList<float>)c.CustomDataTemplate.GetCustomField("fs").Define.Value); break;
                }
            }
        }
    }

    // The rules the file format rests on: the factory's choice of strategy and the value encoding by type id.
    public class IVRuleTests
    {
        // The factory registers the project's Easy Save types (Guid among them), as before any save in the program.
        static IVRuleTests() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ResourceStrategyFactory).TypeHandle);

        // A header of another kind is passed over, and the scheme and extension pick the loader.
        [Fact]
        public void FactoryPicksTheLoaderByHeaderThenScheme()
        {
            // The info claims an Available file with typeName "SCE", version 1; the expected
            // loader is still the 4.0 ES one for a file Uri ending in .stexture.
            var r = new TextureResource { Uri = new Uri("file:///p/a.stexture"), Info = new ResourceInfo { state = ResourceState.Available, typeName = "SCE", version = 1 } };
            Assert.Equal("LoadStrategy_Texture_ES_4_0", ResourceStrategyFactory.GetLoadStrategy(r)?.GetType().Name);
        }

        [Fact]
        public void FactoryKeepsAHeaderlessFileIn40()
        {
            var r = new SceneResource { Uri = new Uri("file:///p/a.sscene") };
            IV.As40(r);
            // A header-less scene node gets the 4.0 saver; with no Uri there is no loader at all.
            Assert.Equal("SaveStrategy_Scene_ES_4_0", ResourceStrategyFactory.GetSaveStrategy(r)?.GetType().Name);
            r.Uri = null;
            Assert.Null(ResourceStrategyFactory.GetLoadStrategy(r));
        }

        /// <summary>
        /// Do-nothing subclasses that give the test the strategies' WriteById and, through Read,
        /// the inherited ReadUntypedValue.
        /// </summary>
        class Writer : SaveStrategy_ES<TextureResource>
        {
            public Writer() : base(null) { }
            public override void Save(TextureResource resource, ContainerNode root) { }
        }

        class Reader : LoadStrategy_ES<TextureResource>
        {
            public Reader() : base(null) { }
            public override void Load(TextureResource resource, ContainerNode root) { }
            public object Read(ES2Reader r, string type, ContainerNode root, GameObject sceneRoot) => ReadUntypedValue(r, type, root, sceneRoot);
        }

        static ObservableList<T> L<T>(params T[] items) { var l = new ObservableList<T>(); l.AddRange(items); return l; }

        /// <summary>
        /// Type ids 1 to 21, one test case each.
        /// </summary>
        public static IEnumerable<object[]> Ids => Enumerable.Range(1, 21).Select(i => new object[] { i });

        [Theory]
        [MemberData(nameof(Ids))]
        public void ReadUntypedValueReadsBackWhatWriteByIdWroteForEachTypeId(int id)
        {
            TestApp.Stop();
            // A container holding one scene, texture, material and file node, and a scene root
            // with one child carrying an ObjectData of a fresh Guid: the targets that resource and
            // object references are read back against.
            var root = new ContainerNode();
            var scene = new SceneResource { Name = "s" }; var tex = new TextureResource(); var mat = new MaterialResource(); var file = new FileResource();
            foreach (var n in new INode[] { scene, tex, mat, file }) root.Nodes.Add(n);
            var sceneRoot = new GameObject("root");
            var obj = new GameObject("o"); obj.transform.SetParent(sceneRoot.transform);
            var od = obj.AddComponent<ObjectData>(); od.Guid = Guid.NewGuid();
            // One value per type id; 16 and 21 include a null item, and 21 takes the default arm.
            object value = id switch
            {
                1 => "text", 2 => 1.5f, 3 => true, 4 => new Vector2(1, 2), 5 => new Vector3(1, 2, 3), 6 => new Vector4(1, 2, 3, 4),
                7 => new Quaternion(0, 0.6f, 0, 0.8f), 8 => new Color(0.1f, 0.2f, 0.3f, 0.4f), 9 => scene, 10 => tex, 11 => mat, 12 => file,
                13 => L("a", "b"), 14 => L(1f, 2f), 15 => L(Color.red, Color.white), 16 => L(scene, null), 17 => L(tex, tex), 18 => L(mat),
                19 => L(file), 20 => od, _ => L(od, null),
            };
            var path = Path.Combine(IV.Dir("ids"), id + ".es2");
            // 42 is written after the value and read after it; getting 42 back shows the reader
            // consumed exactly the bytes the value took.
            using (var w = ES2Writer.Create(path)) { new Writer().WriteById(w, id, value); w.Write(42); w.Save(); }
            using (var r = ES2Reader.Create(path))
            {
                // The reader is steered only by the type name that TypeDic gives for the id.
                var back = new Reader().Read(r, CustomDataTypeHelper.TypeDic[id].name, root, sceneRoot);
                // Sequences compare item by item; strings are excluded because they are enumerable
                // too.
                if (value is IEnumerable e && !(value is string)) Assert.Equal(e.Cast<object>(), ((IEnumerable)back).Cast<object>());
                else Assert.Equal(value, back);
                Assert.Equal(42, r.Read<int>());
            }
        }

        [Fact]
        public void AnUnknownTypeNameReadsNothingAndAnEmptyGuidIsNoReference()
        {
            var path = Path.Combine(IV.Dir("ids"), "unknown.es2");
            // Writes a null value under id 12, the file reference id, and then 42.
            using (var w = ES2Writer.Create(path)) { new Writer().WriteById(w, 12, null); w.Write(42); w.Save(); }
            using (var r = ES2Reader.Create(path))
            {
                // An unhandled type name must return null and leave the stream as it was: the
                // FileResource read after it still has to consume the written null before 42 is
                // read.
                Assert.Null(new Reader().Read(r, "System.Int64", new ContainerNode(), null));
                Assert.Null(new Reader().Read(r, typeof(FileResource).ToString(), new ContainerNode(), null));
                Assert.Equal(42, r.Read<int>());
            }
        }
    }
}
