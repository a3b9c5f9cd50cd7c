// Does Unity's part for the app: data paths, the server stand-in, scene and prefab builders, the first
// scene, and the typed commands that stand in for touch and native input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Server;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Start must run before Command, because commands look up objects in the scenes that Start
    /// loads, and the Scenes registrations fill Commands.
    /// </summary>
    public static class AppHost
    {
        public const string FirstScene = "boot";
        /// <summary>
        /// Start sets this and Stop clears it, so it is null before Start and after Stop.
        /// </summary>
        public static StubServer Server;
        // Commands added by the parts of the host: name -> (words of the line, output).
        public static readonly Dictionary<string, Action<string[], TextWriter>> Commands = new Dictionary<string, Action<string[], TextWriter>>();

        /// <summary>
        /// The folders and Application paths are set before the server and scenes start, so the
        /// code they run sees the host paths. For example, DataRoot "data" gives persistentDataPath
        /// "&lt;full path of data&gt;/persistent" and temporaryCachePath "&lt;full path of
        /// data&gt;/cache".
        /// </summary>
        public static void Start(HostOptions o)
        {
            Directory.CreateDirectory(o.DataRoot);
            Directory.CreateDirectory(o.ServerRoot);
            // The root is made absolute so the paths below don't depend on the working directory.
            string root = Path.GetFullPath(o.DataRoot);
            Application.dataPath = root;
            Application.persistentDataPath = Path.Combine(root, "persistent");
            Application.temporaryCachePath = Path.Combine(root, "cache");
            Directory.CreateDirectory(Application.persistentDataPath);
            Directory.CreateDirectory(Application.temporaryCachePath);
            // Without a StreamingAssets option the path is left as it was, and the accounts
            // builder reads its schema file from this path.
            if (o.StreamingAssets != null) Application.streamingAssetsPath = Path.GetFullPath(o.StreamingAssets);
            Server = new StubServer(o.ServerRoot, o.Port);
            Server.Start();
            // The scene builders and commands are registered before the first scene is loaded.
            Scenes.Register();
            SceneManager.LoadScene(FirstScene);
        }

        public static void Stop()
        {
            // Calling Stop again, or without Start, only sets null again.
            Server?.Dispose();
            Server = null;
        }

        // Runs one typed command; false ends the program. wait = frames to run before the next command.
        public static bool Command(string line, TextWriter output, out int wait)
        {
            // wait stays 0 unless "frames" sets it, so blank lines, comments and failed commands
            // let the next line run at once.
            wait = 0;
            // A line splits into at most three words: the command, its first argument and the rest
            // with its spaces. For example, "type Canvas/Field hello world" gives ["type",
            // "Canvas/Field", "hello world"].
            var p = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0 || p[0].StartsWith("#")) return true;
            try
            {
                switch (p[0])
                {
                    case "quit": return false;
                    // A missing or non-numeric count throws, the catch reports it, and wait stays
                    // 0.
                    case "frames": wait = int.Parse(p[1]); break;
                    case "tree": output.Write(Tree()); break;
                    // The words are joined back so that a path with spaces, such as
                    // "Canvas/BrowserMainPanelUI/Scroll View", still works.
                    case "click": Click(Find(string.Join(" ", p.Skip(1)))); break;
                    case "type": Type(Find(p[1]), p.Length > 2 ? p[2] : ""); break;
                    // Key names are parsed ignoring case, so "key escape" gives KeyCode.Escape.
                    case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), p[1], true)); break;
                    case "sendmessage":
                        var go = GameObject.Find(p[1]);
                        // The rest splits once more into a method name and one string argument, so
                        // "sendmessage Obj SetLabel a b" calls SetLabel("a b").
                        var rest = p.Length > 2 ? p[2].Split(' ', 2) : new string[0];
                        if (go == null) output.WriteLine("no GameObject " + p[1]);
                        else if (rest.Length > 1) go.SendMessage(rest[0], rest[1]);
                        else go.SendMessage(rest[0]);
                        break;
                    default:
                        // Registered commands receive every word of the line.
                        if (Commands.TryGetValue(p[0], out var run)) run(p, output);
                        else output.WriteLine("unknown command: " + p[0]);
                        break;
                }
            }
            catch (Exception e) { output.WriteLine("command failed: " + e.Message); }
            // A failing command only prints its message; only quit returns false.
            return true;
        }

        /// <summary>
        /// GameObject.Find sees active objects only, so an object with activeSelf false can't be
        /// targeted. A view hidden through its CanvasGroup still can.
        /// </summary>
        public static GameObject Find(string path)
        {
            var go = GameObject.Find(path);
            if (go == null) throw new ArgumentException("no active GameObject at " + path);
            return go;
        }

        /// <summary>
        /// A Button wins over a Toggle, and a Toggle flips instead of being clicked. Otherwise each
        /// pointer-click handler on the object itself gets a fresh event, and an object with none
        /// is left unchanged.
        /// </summary>
        public static void Click(GameObject go)
        {
            var b = go.GetComponent<Button>();
            var t = go.GetComponent<Toggle>();
            if (b != null) b.onClick.Invoke();
            else if (t != null) t.isOn = !t.isOn;
            else foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        /// <summary>
        /// The text is set before onEndEdit fires with it, as a finished edit would. An object with
        /// no InputField throws, and Command reports it.
        /// </summary>
        static void Type(GameObject go, string text)
        {
            var f = go.GetComponent<InputField>();
            f.text = text;
            f.onEndEdit.Invoke(text);
        }

        // The loaded scenes with their objects (inactive ones and views hidden by their CanvasGroup marked) and the texts they show.
        public static string Tree()
        {
            var sb = new StringBuilder();
            // Every loaded scene is walked in order, each root at depth 1.
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                var s = SceneManager.GetSceneAt(i);
                sb.AppendLine("scene " + s.name);
                foreach (var r in s.GetRootGameObjects()) Tree(r.transform, 1, sb);
            }
            return sb.ToString();
        }

        static void Tree(Transform t, int depth, StringBuilder sb)
        {
            var text = t.GetComponent<Text>();
            var group = t.GetComponent<CanvasGroup>();
            // The indent is two spaces per depth level. "(off)" reads only activeSelf, and
            // "(hidden)" marks a CanvasGroup at alpha 0. For example, a hidden button at depth 2
            // prints as "    (hidden) WXLoginButton".
            sb.Append(' ', depth * 2).Append(t.gameObject.activeSelf ? "" : "(off) ").Append(group != null && group.alpha == 0 ? "(hidden) " : "").Append(t.name);
            if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(" \"").Append(text.text).Append('"');
            sb.AppendLine();
            // Children are walked even under inactive objects, so the whole hierarchy prints.
            foreach (Transform c in t) Tree(c, depth + 1, sb);
        }
    }
}
