/*
 * Drives the whole app from its real boot into the login scene, then checks the planets gestures,
 * the log viewer switch, the data binders, message routing and a few utilities by feeding text
 * commands and stepping frames. The Rest helpers keep the order every test needs: reset the
 * reporter flag, boot, wait until the login scene has loaded, then step frames before acting.
 * Static config and singletons live on between tests in one process, so every test here boots
 * again before it acts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using ObdaZa;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace App.Tests
{
    // Runs from the program's start to the login scene; the part's objects come after, as they would.
    static class Rest
    {
        /// <summary>
        /// Passes the optional edit to TestApp.Boot unchanged. The log viewer tests pass an
        /// ExtConfig rewrite here so that boot reads a chosen open_reporter; null boots with the
        /// file as it is.
        /// </summary>
        public static void BootToLogin(Action<string> edit = null)
        {
            // The field is static and survives from one test to the next in the same process, so
            // each boot starts from the same value.
            ExtConfig.open_reporter = 0; // the value a fresh process starts with
            TestApp.Boot(edit);
            // RunUntil returns false if the condition never holds, so a login scene that never
            // loads fails here instead of in a later lookup.
            Assert.True(TestApp.RunUntil(() => SceneManager.GetSceneByName("mainSceneugui").isLoaded));
            // Two more frames let the freshly loaded scene's components finish their start-up
            // before a test sends input.
            TestApp.Frames(2);
        }

        /// <summary>
        /// Runs one command line and then steps frames (two by default), so the command's effect
        /// has reached the scene before the caller asserts.
        /// </summary>
        public static void Do(string line, int frames = 2)
        {
            TestApp.Run(line);
            TestApp.Frames(frames);
        }

        /// <summary>
        /// GameObject.Find only returns active objects, so a hidden object reads as null here;
        /// Shown in the gesture tests relies on this.
        /// </summary>
        public static GameObject Go(string path) => GameObject.Find(path);
    }

    public class GestureTests
    {
        /// <summary>
        /// Loads planets on top of the login scene and waits until both the scene and its kownladge
        /// object exist; the five extra frames let its objects settle before any gesture.
        /// </summary>
        static void OpenPlanets()
        {
            Rest.BootToLogin();
            SceneManager.LoadSceneAsync("planets", LoadSceneMode.Additive);
            Assert.True(TestApp.RunUntil(() => SceneManager.GetSceneByName("planets").isLoaded && Rest.Go("kownladge") != null));
            TestApp.Frames(5);
        }

        /// <summary>
        /// Lists, in Scenes.Planets order, the planets whose sprite under kownladge/foreground is
        /// active. For example, if only earth's sprite is active the result is "earth".
        /// </summary>
        static string Shown() => string.Join(",", Scenes.Planets.Where(p => Rest.Go("kownladge/foreground/" + p + "sprite") != null));

        [Fact]
        public void TapDragPinchAndTwistMoveTheModelAndTouchesOverTheUiAreIgnored()
        {
            OpenPlanets();
            // A tap over the UI leaves every planet shown; the same tap off the UI narrows the
            // list to earth.
            Rest.Do("uitap 5 5");
            Assert.Equal(string.Join(",", Scenes.Planets), Shown());
            Rest.Do("tap 5 5");
            Assert.Equal("earth", Shown());

            var x = Rest.Go("model/x").transform;
            var model = Rest.Go("model").transform;
            // A drag over the UI must not rotate anything. The plain drag of 100 then turns
            // model/x to 10 degrees about z and moves the model to x = -1.
            Rest.Do("uidrag 100 0");
            Assert.Equal(0f, x.localEulerAngles.z, 3);
            Rest.Do("drag 100 0");
            Assert.Equal(10f, x.localEulerAngles.z, 3);
            Assert.Equal(-1f, model.position.x, 3);
            // A two-finger drag only moves the model, to y = -1, and leaves the rotation at 10.
            Rest.Do("drag2 0 100");
            Assert.Equal(10f, x.localEulerAngles.z, 3);
            Assert.Equal(-1f, model.position.y, 3);

            var cam = Rest.Go("Main Camera").GetComponent<Camera>();
            // A one-finger-pair pinch of 1.25 changes only the camera, to a field of view of 48.
            Rest.Do("pinch 1.25");
            Assert.Equal(48f, cam.fieldOfView, 3);
            var projection = Rest.Go("projection").transform;
            // Over the UI the pinch leaves the projection at unit scale. Off the UI, pinch 2 30
            // scales the projection to 2, turns it 30 degrees and narrows the field of view to 20.
            Rest.Do("uipinch 2 30");
            Assert.Equal(Vector3.one, projection.localScale);
            Rest.Do("pinch 2 30");
            Assert.Equal(2f, projection.localScale.x, 3);
            Assert.Equal(30f, projection.localEulerAngles.z, 3);
            Assert.Equal(20f, cam.fieldOfView, 3);
        }

        /// <summary>
        /// Only the exact name "junpiter" shows a planet. "jupiter" leaves none shown, so the
        /// comparison is exact.
        /// </summary>
        [Theory]
        [InlineData("junpiter", "junpiter")]
        [InlineData("jupiter", "")]
        public void InfoPageShowsOnlyTheNamedPlanet(string name, string shown)
        {
            OpenPlanets();
            var output = new StringWriter();
            // Sends the message through the host's command parser and discards its output; one
            // frame is enough for the sprites to change.
            AppHost.Command("sendmessage kownladge openStarIntruduction " + name, output, out _);
            TestApp.Frames(1);
            Assert.Equal(shown, Shown());
        }
    }

    public class LogViewerTests
    {
        /// <summary>
        /// With open_reporter 1, the Reporter and its message receiver are enabled, they capture a
        /// new log line and draw it; with 0 all of these stay off.
        /// </summary>
        [Theory]
        [InlineData(1, true)]
        [InlineData(0, false)]
        public void OpenReporterInExtConfigSwitchesTheLogViewerOn(int open, bool on)
        {
            // Replaces the text "open_reporter": 0 in the ext config with the chosen value before
            // boot reads it.
            Rest.BootToLogin(TestApp.ExtConfig("\"open_reporter\": 0", "\"open_reporter\": " + open));
            var ctrl = UnityEngine.Object.FindObjectOfType<ReportErrorCtrl>();
            var reporter = ctrl.GetComponent<Reporter>();
            Assert.Equal(on, reporter.enabled);
            Assert.Equal(on, ctrl.GetComponent<ReporterMessageReceiver>().enabled);
            Debug.Log("shown in the log viewer");
            TestApp.Frames(1);
            // The line is found only when the reporter is enabled, which shows capture is gated by
            // the same switch.
            Assert.Equal(on, reporter.logs.Any(l => l.condition == "shown in the log viewer"));
            Assert.Equal(on, reporter.drawnLines > 0);
        }

        [Fact]
        public void TheOpenErrorReportMessageSwitchesItOnLater()
        {
            Rest.BootToLogin();
            var reporter = UnityEngine.Object.FindObjectOfType<ReportErrorCtrl>().GetComponent<Reporter>();
            // After a default boot the Unity logger itself is off, not just the viewer.
            Assert.False(Debug.unityLogger.logEnabled);
            MessageCenter.Instance.SendMsg(new MessageBase((ushort)ErrorMsgID.OpenErrorReport));
            // This is checked right after SendMsg with no frame stepped, so both switches flip
            // during the send itself.
            Assert.True(reporter.enabled && Debug.unityLogger.logEnabled);
            Debug.Log("after opening");
            TestApp.Frames(1);
            Assert.Contains(reporter.logs, l => l.condition == "after opening");
            Assert.True(reporter.drawnLines > 0);
        }
    }

    // A model as the binders' users would write one: properties that notify, commands as methods.
    public class Profile : ObservableBehaviour
    {
        /// <summary>
        /// name starts empty rather than null, so a label bound to Name shows an empty string
        /// before the first set.
        /// </summary>
        string name = "";
        float volume;
        /// <summary>
        /// Each setter stores the value before it notifies, so binders that read the property on
        /// notification get the new value.
        /// </summary>
        public string Name { get { return name; } set { name = value; NotifyProperty("Name"); } }
        public float Volume { get { return volume; } set { volume = value; NotifyProperty("Volume"); } }
        /// <summary>
        /// Title does not notify; it exists to show that submit can write a plain property.
        /// </summary>
        public string Title { get; set; }
        public string Saved;
        public object Opened;
        /// <summary>
        /// Prefixes the text so a test can tell a call of Save apart from a direct write to the
        /// Saved field.
        /// </summary>
        public void Save(string text) { Saved = "cmd:" + text; }
        public void Open(object arg) { Opened = arg; }
    }

    public class BindingTests
    {
        /// <summary>
        /// Creates a child with the component T under parent, keeping local coordinates (SetParent
        /// with false), and returns the child.
        /// </summary>
        static GameObject Widget<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.AddComponent<T>();
            return go;
        }

        // A panel with a context and one binder per widget; the model is set last, as a view does.
        static (GameObject, Profile) Panel(string submitMember = "Save")
        {
            var root = new GameObject("profile");
            root.SetActive(false);
            root.AddComponent<BindingContext>();
            Widget<TextBinder>(root, "name").GetComponent<TextBinder>().labelBinding.MemberName = "Name";
            var field = Widget<InputFieldBinder>(root, "field").GetComponent<InputFieldBinder>();
            field.textBinding.MemberName = "Name";
            field.submitBinding.MemberName = submitMember;
            Widget<SliderBinder>(root, "volume").GetComponent<SliderBinder>().ValueBinding.MemberName = "Volume";
            Widget<ButtonParameter>(root, "open").GetComponent<ButtonBinder>().OnClickBinding.MemberName = "Open";
            var model = root.AddComponent<Profile>();
            // The model is assigned before activation, so the binders find it when they are
            // enabled.
            root.GetComponent<BindingContext>().DataInstance = model;
            root.SetActive(true);
            return (root, model);
        }

        [Fact]
        public void ModelChangesReachTheWidgetsAndWidgetInputReachesTheModel()
        {
            Rest.BootToLogin();
            var (root, model) = Panel();
            // The label and the input field follow at once, with no frames stepped.
            model.Name = "Ada";
            Assert.Equal("Ada", Rest.Go("profile/name").GetComponent<Text>().text);
            Assert.Equal("Ada", Rest.Go("profile/field").GetComponent<InputField>().text);
            // Typing writes Name back, runs Save with the same text ("cmd:Bob") and, through
            // Name's notification, updates the label too.
            Rest.Do("type profile/field Bob");
            Assert.Equal("Bob", model.Name);
            Assert.Equal("cmd:Bob", model.Saved);
            Assert.Equal("Bob", Rest.Go("profile/name").GetComponent<Text>().text);
            Rest.Do("slide profile/volume 0.25");
            Assert.Equal(0.25f, model.Volume);
            // The binding also runs from model to widget: the slider moves to 0.75.
            model.Volume = 0.75f;
            Assert.Equal(0.75f, Rest.Go("profile/volume").GetComponent<Slider>().value);
            Rest.Do("click profile/open");
            // The click passes the bound model itself as the argument, so Opened is the same
            // object.
            Assert.Same(model, model.Opened);
        }

        /// <summary>
        /// The member name sets the outcome of submit: Save is called as a method (prefix added),
        /// Saved is written as a field, Title is written as a property, and an unknown name changes
        /// neither.
        /// </summary>
        [Theory]
        [InlineData("Save", "cmd:Zed", null)]
        [InlineData("Saved", "Zed", null)]
        [InlineData("Title", "", "Zed")]
        [InlineData("Missing", "", null)]
        public void SubmitCallsTheMethodOfThatNameOrWritesItsPropertyOrField(string member, string saved, string title)
        {
            Rest.BootToLogin();
            var (root, model) = Panel(member);
            Rest.Do("type profile/field Zed");
            Assert.Equal(saved, model.Saved);
            Assert.Equal(title, model.Title);
        }

        [Fact]
        public void AReplacedModelNoLongerReachesTheWidgets()
        {
            Rest.BootToLogin();
            var (root, first) = Panel();
            // A second Profile on the same root; swapping DataInstance must reread Name from it.
            var second = root.AddComponent<Profile>();
            second.Name = "second";
            root.GetComponent<BindingContext>().DataInstance = second;
            Assert.Equal("second", Rest.Go("profile/name").GetComponent<Text>().text);
            first.Name = "first";
            // Later notifications from the first model must no longer change the label.
            Assert.Equal("second", Rest.Go("profile/name").GetComponent<Text>().text);
        }
    }

    public class MessageCategoryTests
    {
        /// <summary>
        /// Records every message id it receives and answers with a fixed result, so a test can make
        /// one listener fail and another succeed.
        /// </summary>
        class Listener : IMessageListener
        {
            readonly List<int> got; readonly bool ok;
            public Listener(List<int> got, bool ok) { this.got = got; this.ok = ok; }
            public bool HandleMessage(MessageBase msg) { got.Add(msg.msgID); return ok; }
            public int MessagePriority() => 0;
        }

        [Theory]
        [InlineData(33001, 12014)]
        [InlineData(36001, 12016)]
        public void IapAndViewModelMessagesReachTheirListenersAndFailuresTheErrorBlock(int id, int error)
        {
            Rest.BootToLogin();
            var got = new List<int>();
            // Ids below 36000 go to the IAP manager and the rest to the view model manager. Its
            // listener answers false, so the message counts as unhandled.
            if (id < 36000) Singleton<IAPManager>.Instance.RegisterMessage(new Listener(got, false), (ushort)id);
            else Singleton<ViewModelManager>.Instance.RegisterMessage(new Listener(got, false), (ushort)id);
            // The error listener succeeds. For example, 33001 is expected to be followed by 12014
            // in the same list.
            Singleton<ErrorManager>.Instance.RegisterMessage(new Listener(got, true), (ushort)error);
            MessageCenter.Instance.SendMsg(new MessageBase((ushort)id) { errorPriority = ErrorPriority.exception });
            // The order matters: the category listener gets the message first and the error
            // listener second.
            Assert.Equal(new[] { id, error }, got);
        }
    }

    /// <summary>
    /// A plain data class for the repository round trip and the factory checks.
    /// </summary>
    public class Note
    {
        public string Title;
        public int Pages;
    }

    public class UtilityTests
    {
        [Fact]
        public void RepositoryStoresObjectsAsFilesAndFactoriesShareOrCreate()
        {
            Rest.BootToLogin();
            var repo = new FileSystemRepository<Note>(Application.persistentDataPath, SerializerJson.instance);
            repo.Insert(new Note { Title = "moon", Pages = 12 });
            // Single throws unless exactly one file was written, so each insert must produce
            // exactly one file in the data folder.
            var file = Directory.GetFiles(repo.DataDiretory).Single();
            var back = SerializerJson.instance.Deserialize<Note>(File.ReadAllText(file));
            Assert.Equal(("moon", 12), (back.Title, back.Pages));

            var shared = new SingletonObjectFactory();
            // Two separate SingletonObjectFactory objects return the same Note, whether it is
            // asked for by generic argument or by Type.
            Assert.Same(shared.AcquireObject<Note>(), new SingletonObjectFactory().AcquireObject(typeof(Note)));
            var fresh = new TransientObjectFactory();
            // TransientObjectFactory creates a new object on every call, and a full type name as a
            // string resolves to the same type.
            Assert.NotSame(fresh.AcquireObject<Note>(), fresh.AcquireObject("App.Tests.Note"));
            Assert.IsType<Note>(fresh.AcquireObject("App.Tests.Note"));
        }

        // Compress with lzma writes the archive and then deletes the input; an archive it can't write keeps the input.
        [Fact]
        public void CompressWritesTheLzmaArchiveAndThenDeletesTheInput()
        {
            Rest.BootToLogin();
            string dir = Path.Combine(Application.persistentDataPath, "zip"), input = Path.Combine(dir, "a.txt"), output = Path.Combine(dir, "a.lzma");
            Directory.CreateDirectory(dir);
            // 5000 identical characters compress far below 5000 bytes, so the size check shows
            // real compression happened.
            File.WriteAllText(input, new string('a', 5000));
            ZIPManager.Instance.Compress(ZipType.lzma, input, output, "a", null, false);
            Assert.True(File.Exists(output) && new FileInfo(output).Length < 5000);
            Assert.False(File.Exists(input));
            File.WriteAllText(input, "b");
            // The "none" folder is never created, which is what makes this archive one that can't
            // be written.
            ZIPManager.Instance.Compress(ZipType.lzma, input, Path.Combine(dir, "none", "b.lzma"), "b", null, false);
            Assert.True(File.Exists(input));
        }

        // Stopping one archive of a batch removes its own files and keeps what the others put in the shared folder.
        [Fact]
        public void StopRemovesOnlyTheStoppedArchivesFiles()
        {
            Rest.BootToLogin();
            string dir = Path.Combine(Application.persistentDataPath, "batch"), kept = Path.Combine(dir, "other.txt");
            Directory.CreateDirectory(dir);
            // Written before unpacking, so the test can check that Stop leaves files it did not
            // unpack.
            File.WriteAllText(kept, "from another archive");
            ZIPManager.Instance.Decompress(ZipType.lzma, Path.Combine(TestApp.Repo, "tests", "App.Tests", "Data", "Install", "appB_pages.7z"), dir, "pages", state => { }, false, false);
            // This is checked with no frame stepped, so unpacking has finished by the time
            // Decompress returns.
            Assert.True(File.Exists(Path.Combine(dir, "appB_android", "pages", "p1.txt")));
            ZIPManager.Instance.Stop("pages");
            Assert.False(File.Exists(Path.Combine(dir, "appB_android", "pages", "p1.txt")));
            Assert.True(File.Exists(kept));
        }
    }
}
