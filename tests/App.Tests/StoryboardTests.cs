/*
 * Writes storyboard graphs as JSON .qsc files, starts each one through the host's storyboard
 * command, and checks what it did through captured log messages, scene objects and files. Boot
 * resets the static shared-event listeners, restarts the app and hooks the Unity log. N describes
 * a node as a string array, Qsc turns a list of those into the JSON the player reads, and Play
 * issues the command and waits until a player with that path exists. Logs is static and shared by
 * all tests, so every test calls Boot before writing or playing anything, then asserts counts and
 * order over Logs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using EzComponents;
using EzStoryboard.Nodes;
using EzStoryboard.Player;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;
using Xunit;

namespace App.Tests
{
    // Storyboards (.qsc) played by the host's `storyboard <file>` command after the program's start.
    public class StoryboardTests
    {
        /// <summary>
        /// Filled by OnLog and emptied only in Boot, so a test that skipped Boot would also see
        /// messages left over from earlier tests.
        /// </summary>
        static readonly List<string> Logs = new List<string>();
        /// <summary>
        /// Boot creates this folder, so Qsc has to run after Boot.
        /// </summary>
        static string Dir => Path.Combine(TestApp.Root, "storyboard");

        // Boots with the app's log switch on (open_reporter 1: LogNode output stays visible) and waits for the login scene.
        static void Boot()
        {
            // Empties the static listener list before the app boots again, so listeners from
            // earlier tests' storyboards are not still registered.
            SharedEvent.listeners.Clear();
            TestApp.Boot(TestApp.ExtConfig("\"open_reporter\": 0", "\"open_reporter\": 1"));
            // RunUntil returns false if the scene never loads, which fails the test here instead
            // of letting a later assertion fail.
            Assert.True(TestApp.RunUntil(() => SceneManager.GetSceneByName("mainSceneugui").isLoaded));
            Directory.CreateDirectory(Dir);
            // Removing before adding keeps a single OnLog subscription across repeated Boot calls;
            // without it each message would be added once per earlier Boot.
            Application.logMessageReceived -= OnLog;
            Application.logMessageReceived += OnLog;
            // Cleared after boot, so startup messages are dropped and assertions only see output
            // from the test's own storyboards.
            Logs.Clear();
        }

        static void OnLog(string message, string stack, LogType type) => Logs.Add(message);

        /// <summary>
        /// Matches on the exact path string given to the command; FirstOrDefault yields null until
        /// such a player exists, which Play polls for.
        /// </summary>
        static EzStoryboardPlayer Player(string file) => Object.FindObjectsOfType<EzStoryboardPlayer>().FirstOrDefault(p => p.Path == file);

        // Types the host command and runs until its scene is loaded (the player's Start has run then).
        static EzStoryboardPlayer Play(string file)
        {
            // The command's text output and its out value are discarded; success is judged only by
            // a player appearing.
            AppHost.Command("storyboard " + file, TextWriter.Null, out _);
            // The limit of 10 bounds the wait, and a player that never appears fails the test
            // here.
            Assert.True(TestApp.RunUntil(() => Player(file) != null, 10));
            return Player(file);
        }

        // A node: id, type (short names are in EzStoryboard.Nodes), points "a:Action", "e:event>n.Action,..",
        // "p:property=value", "p:property<n.source,..", "s:source" (a member named twice is one point). Point ids are "<node id>.<name>".
        static string[] N(string id, string type, params string[] points) => new[] { id, type }.Concat(points).ToArray();

        // Writes the nodes as the .qsc format the player reads; a property's define is its field's value type.
        static string Qsc(string name, params string[][] nodes)
        {
            // Node type names are resolved against the player's assembly, which is also where
            // field types for '=' values are read.
            var asm = typeof(EzStoryboardPlayer).Assembly;
            var list = new JsonArray();
            foreach (var n in nodes)
            {
                // A short name found in EzStoryboard.Nodes gets that prefix; a name that is not
                // found, such as "NopeNode", is written unchanged.
                var type = asm.GetType("EzStoryboard.Nodes." + n[1]) != null ? "EzStoryboard.Nodes." + n[1] : n[1];
                var points = new JsonArray();
                foreach (var spec in n.Skip(2))
                {
                    // The first '=', '<' or '>' splits the member from its value or link list. For
                    // "p:rootPath<mk.Folder", at is 10 and the member is "rootPath". For "a:Do",
                    // at is -1.
                    int at = spec.IndexOfAny(new[] { '=', '<', '>' });
                    // Substring(2) skips the kind letter and its colon.
                    var member = at < 0 ? spec.Substring(2) : spec.Substring(2, at - 2);
                    // An existing point with the same name is reused, so "p:message=own value"
                    // followed by "p:message<num.resource" becomes one point with both a value and
                    // links.
                    var p = points.OfType<JsonObject>().FirstOrDefault(x => (string)x["name"] == member);
                    // The kind letter picks the point type; a letter other than a, e, p or s
                    // throws KeyNotFoundException here, inside the test.
                    if (p == null) points.Add(p = new JsonObject { ["id"] = n[0] + "." + member, ["type"] = new Dictionary<char, string> { ['a'] = "action", ['e'] = "event", ['p'] = "property", ['s'] = "source" }[spec[0]], ["name"] = member });
                    if (at > 0 && spec[at] == '=')
                    {
                        // The value type is the first generic argument of the node's public field
                        // with that name. This is why an unresolvable type or a missing field
                        // throws here, and why the bad-type test gives NopeNode no points.
                        var vt = asm.GetType(type).GetField(member).FieldType.GetGenericArguments()[0];
                        var v = spec.Substring(at + 1);
                        p["define"] = vt.FullName;
                        // Strings are kept as text and bools are parsed. Everything else becomes a
                        // double parsed with the invariant culture, so "2.5" reads the same in any
                        // locale and "7" is written as a number.
                        p["value"] = vt == typeof(string) ? JsonValue.Create(v) : vt == typeof(bool) ? JsonValue.Create(bool.Parse(v)) : JsonValue.Create(double.Parse(v, System.Globalization.CultureInfo.InvariantCulture));
                    }
                    else if (at > 0) p["links"] = new JsonArray(spec.Substring(at + 1).Split(',').Select(l => (JsonNode)new JsonObject { ["id"] = l }).ToArray());
                }
                // The node's "name" holds its type name, while "id" is the short id used in links.
                list.Add(new JsonObject { ["id"] = n[0], ["name"] = type, ["points"] = points });
            }
            var file = Path.Combine(Dir, name);
            // Nodes are nested under data.canvas.nodes, and the full path is returned for Play.
            File.WriteAllText(file, new JsonObject { ["data"] = new JsonObject { ["canvas"] = new JsonObject { ["nodes"] = list } } }.ToJsonString());
            return file;
        }

        /// <summary>
        /// With a null parent the object stays at the scene root. Passing active false lets a test
        /// check that a storyboard activated it.
        /// </summary>
        static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            go.SetActive(active);
            return go;
        }

        [Fact]
        public void PlayEventLogsActivatesReadsFileIntoTextAndCompares()
        {
            // Plays a storyboard kept with the tests instead of one built by Qsc. The test expects
            // it to activate the inactive Target, set Label's text, and take only the matching
            // branch of a file comparison.
            Boot();
            var root = Obj("Root");
            var target = Obj("Target", root.transform, false);
            var label = Obj("Label").AddComponent<Text>();
            var file = Path.Combine(TestApp.Repo, "tests", "App.Tests", "Data", "Storyboard", "play.qsc");
            // GetFullPath is needed because Player compares Path with the exact string passed to
            // the command.
            var player = Play(Path.GetFullPath(file));
            Assert.True(player.IsPlaying);
            Assert.Equal("Main Storyboard", player.name);
            Assert.Equal("storyboard", player.gameObject.scene.name);
            Assert.Contains("storyboard playing", Logs);
            Assert.True(target.activeSelf);
            Assert.Equal("hello world", label.text);
            Assert.Contains("file says hello world", Logs);
            Assert.DoesNotContain("file says something else", Logs);
        }

        [Fact]
        public void FileNodesCreateReadFindCompareAndDeleteByPattern()
        {
            Boot();
            var work = Path.Combine(Dir, "work");
            Directory.CreateDirectory(work);
            // The child storyboard is copied into work so that FindFilesNode's *.qsc pattern finds
            // it and LoadStoryboardsNode starts it.
            File.Copy(Qsc("child.qsc", N("ev", "StoryboardEventsNode", "e:onPlay>log.Do"), N("log", "LogNode", "a:Do", "p:message=child playing")), Path.Combine(work, "child.qsc"));
            // fb's finished event runs eight actions in file order. Read logs "alpha". Counting
            // box gives 2 (a.txt, b.dat), logged as "files: 2". "a" matches and "zzz" does not.
            // Deleting *.txt reruns cnt and str, which logs "files: 1".
            var file = Qsc("files.qsc",
                N("ev", "StoryboardEventsNode", "e:onPlay>mk.Create"),
                N("mk", "CreateFolderNode", "a:Create", "p:rootPath=" + work, "p:FolderName=box", "s:Folder", "e:finished>fa.Create"),
                N("fa", "CreateFilesNode", "a:Create", "p:rootPath<mk.Folder", "p:FileName=a.txt", "p:Content=alpha", "e:finished>fb.Create"),
                N("fb", "CreateFilesNode", "a:Create", "p:rootPath<mk.Folder", "p:FileName=b.dat", "p:Content=beta", "e:finished>rd.Read,cnt.Get,str.Do,yes.Do,no.Do,del.Delete,find.Find,load.Load"),
                N("rd", "ReadFilesNode", "a:Read", "p:rootPath<mk.Folder", "p:FileName=a.txt", "s:Content", "e:finished>lrd.Do"),
                N("lrd", "LogNode", "a:Do", "p:message<rd.Content"),
                N("cnt", "GetFilesNumberNode", "a:Get", "p:path<mk.Folder", "s:count"),
                N("str", "IntToStringNode", "a:Do", "p:resource<cnt.count", "s:result", "e:finished>lcnt.Link"),
                N("lcnt", "LinkStringNode", "a:Link", "p:s1=files: ", "p:s2<str.result", "s:result", "e:finished>lc.Do"),
                N("lc", "LogNode", "a:Do", "p:message<lcnt.result"),
                N("yes", "CompareFilesNameNode", "a:Do", "p:path<mk.Folder", "p:name=a", "e:e1>found.Do", "e:e2>missing.Do"),
                N("no", "CompareFilesNameNode", "a:Do", "p:path<mk.Folder", "p:name=zzz", "e:e1>found.Do", "e:e2>missing.Do"),
                N("found", "LogNode", "a:Do", "p:message=name found"),
                N("missing", "LogNode", "a:Do", "p:message=name missing"),
                N("del", "DeleteFilesNode", "a:Delete", "p:rootPath<mk.Folder", "p:extension=*.txt", "e:finished>cnt.Get,str.Do"),
                N("find", "FindFilesNode", "a:Find", "p:rootPath=" + work, "p:pattern=*.qsc", "s:files"),
                N("load", "LoadStoryboardsNode", "a:Load", "p:storyboardsPath<find.files"));
            Assert.True(Play(file).IsPlaying);
            // The filter keeps only these messages, so their order is checked without other log
            // lines getting in the way.
            Assert.Equal(new[] { "alpha", "files: 2", "name found", "name missing", "files: 1" }, Logs.Where(l => l == "alpha" || l.StartsWith("files") || l.StartsWith("name")));
            Assert.False(File.Exists(Path.Combine(work, "box", "a.txt")));
            Assert.Equal("beta", File.ReadAllText(Path.Combine(work, "box", "b.dat")).Trim());
            // The child's onPlay output can arrive in later frames, so the test waits up to 5
            // instead of checking at once.
            Assert.True(TestApp.RunUntil(() => Logs.Contains("child playing"), 5));
            // The loaded player is found through a GameObject named after the child file.
            Assert.True(GameObject.Find("child.qsc").GetComponent<EzStoryboardPlayer>().IsPlaying);
        }

        [Fact]
        public void SceneGraphNodesInstantiateReparentRenameMoveAndSortChildren()
        {
            Boot();
            var root = Obj("Root");
            // Three children are created in the order b, 乙, a. The instantiated copy becomes a
            // fourth child named 甲, and the test pins the order SortChildNode leaves them in.
            foreach (var n in new[] { "b", "乙", "a" }) Obj(n, root.transform);
            Obj("Prefab");
            var holder = Obj("Holder").AddComponent<TransformSetter>();
            // Every step hangs off the one onPlay event and runs in list order: find, instantiate,
            // reparent, rename, move, sort, then count, which sees four children and logs "4".
            var file = Qsc("scene.qsc",
                N("ev", "StoryboardEventsNode", "e:onPlay>fr.Do,fp.Do,fh.Do,inst.Find,par.Do,ren.Do,tr.Do,sort.Do,cc.Do,cs.Do,gt.Get,ts.GetSetter,ts.Set,gn.Do,ln.Do"),
                N("fr", "FindGameObjectNode", "a:Do", "p:name=Root", "s:gameObject"),
                N("fp", "FindGameObjectNode", "a:Do", "p:name=Prefab", "s:gameObject"),
                N("fh", "FindGameObjectNode", "a:Do", "p:name=Holder", "s:gameObject"),
                N("inst", "InstantiateGameObjectNode", "a:Find", "p:prefab<fp.gameObject", "s:gameobject"),
                N("par", "SetGameObjectParentNode", "a:Do", "p:parent<fr.gameObject", "p:gameObject<inst.gameobject"),
                N("ren", "SetGameObjectNameNode", "a:Do", "p:p<inst.gameobject", "p:n=甲"),
                N("tr", "SetTransformNode", "a:Do", "p:gameObject<inst.gameobject", "p:px=1", "p:py=2", "p:pz=3", "p:ry=90", "p:sx=2"),
                N("sort", "SortChildNode", "a:Do", "p:parentGameObject<fr.gameObject"),
                N("cc", "GetGameObjectChildCountNode", "a:Do", "p:p<fr.gameObject", "s:c"),
                N("cs", "IntToStringNode", "a:Do", "p:resource<cc.c", "s:result", "e:finished>lc.Do"),
                N("lc", "LogNode", "a:Do", "p:message<cs.result"),
                N("gt", "GetTransformNode", "a:Get", "p:gameObject<inst.gameobject", "s:transform"),
                N("ts", "TransformSetterNode", "a:GetSetter", "a:Set", "p:gameObject<fh.gameObject", "p:value<gt.transform"),
                N("gn", "GetGameObjectNameNode", "a:Do", "p:p<inst.gameobject", "s:n"),
                N("ln", "LogNode", "a:Do", "p:message<gn.n"));
            Assert.True(Play(file).IsPlaying);
            // Enumerating a Transform yields its children in sibling order, which is the order the
            // sort produced.
            Assert.Equal("a,b,甲,乙", string.Join(",", root.transform.Cast<Transform>().Select(t => t.name)));
            var made = root.transform.Find("甲");
            Assert.Equal(new Vector3(1, 2, 3), made.localPosition);
            // Only sx is set, so the expected scale (2,1,1) shows that unset scale properties keep
            // 1.
            Assert.Equal(new Vector3(2, 1, 1), made.localScale);
            // The y angle is compared to 3 decimal places instead of exactly, since it is read
            // back from the transform's stored rotation.
            Assert.Equal(90f, made.localEulerAngles.y, 3);
            // GetSetter followed by Set is expected to put the instantiated object's Transform
            // into holder.value.
            Assert.Same(made, holder.value);
            Assert.Equal(new[] { "4", "甲" }, Logs.Where(l => l == "4" || l == "甲"));
        }

        [Fact]
        public void TimerFrameCounterSharedEventAndInvokeActionDriveTheGraph()
        {
            Boot();
            // The listener storyboard is played first so it is registered before events.qsc sends
            // "ping".
            var listener = Qsc("listener.qsc", N("l", "SharedEventListenerNode", "p:name=ping", "e:onEvent>ll.Do"), N("ll", "LogNode", "a:Do", "p:message=listener got ping"));
            // On each update, add writes counter+1 back into counter through its result link, then
            // cmp compares counter with 5. The counter keeps rising, so the equal branch logs and
            // sends "ping" only on the frame it reaches 5.
            var events = Qsc("events.qsc",
                N("mono", "MonoRuntimeEventsNode", "e:update>add.m1,cmp.doNode"),
                N("counter", "IntResourceNode", "s:resource"),
                N("add", "IntMathNode", "a:m1", "p:f1<counter.resource", "p:f2=1", "p:result<counter.resource"),
                N("cmp", "CompareIntNode", "a:doNode", "p:a<counter.resource", "p:b=5", "e:e1>five.Do,send.OnStoryboardStop"),
                N("five", "LogNode", "a:Do", "p:message=counter reached 5"),
                N("send", "SharedEventSenderNode", "a:OnStoryboardStop", "p:name=ping"),
                N("ev", "StoryboardEventsNode", "e:onPlay>timer.Restart"),
                N("timer", "TimerNode", "a:Restart", "p:time=0.5", "s:nowtime", "e:finished>tl.Do"),
                N("tl", "LogNode", "a:Do", "p:message=timer finished"),
                N("pa", "PlayerActionNode", "p:name=go", "e:onAction>al.Do"),
                N("al", "LogNode", "a:Do", "p:message=action go"));
            Play(listener);
            var player = Play(events);
            // The timer is 0.5, and 30 is only an upper bound on the wait; the update-driven
            // counter has passed 5 well before then.
            Assert.True(TestApp.RunUntil(() => Logs.Contains("timer finished"), 30));
            // Single proves that the equal branch fired once, not on every frame after 5.
            Assert.Single(Logs, "counter reached 5");
            Assert.Single(Logs, "listener got ping");
            player.InvokeAction("go");
            // "stop" has no PlayerActionNode, and the following Single check shows it adds no
            // second "action go".
            player.InvokeAction("stop");
            Assert.Single(Logs, "action go");
        }

        // The player's own path for a bad file: the exception ends that load (nothing after it is linked,
        // nothing plays); the loop logs it and other storyboards keep running.
        [Theory]
        [InlineData("NopeNode", "", "ArgumentNullException")]
        [InlineData("StoryboardEventsNode", "e:onPlay>missing.Do", "KeyNotFoundException")]
        public void ABadNodeTypeOrLinkStopsThatStoryboardOnly(string badType, string badPoint, string error)
        {
            Boot();
            // An empty badPoint is filtered out, so NopeNode gets no points and Qsc never reflects
            // on its fields.
            var bad = Qsc("bad.qsc", N("ev", "StoryboardEventsNode", "e:onPlay>log.Do"), N("x", badType, new[] { badPoint }.Where(p => p != "").ToArray()), N("log", "LogNode", "a:Do", "p:message=bad one playing"));
            var good = Qsc("good.qsc", N("ev", "StoryboardEventsNode", "e:onPlay>log.Do"), N("log", "LogNode", "a:Do", "p:message=good one playing"));
            // Play still returns a player because the object is created before the load fails.
            // IsPlaying is false, and the log holds the exception name.
            Assert.False(Play(bad).IsPlaying);
            Assert.Contains(Logs, l => l.StartsWith(error));
            // The good storyboard plays after the failure, which shows one bad file does not stop
            // the others.
            Assert.True(Play(good).IsPlaying);
            Assert.Contains("good one playing", Logs);
            Assert.DoesNotContain("bad one playing", Logs);
        }

        [Fact]
        public void TrackableStatusChangesFireFoundAndLostEvents()
        {
            Boot();
            // The name set here is the one the TrackableEventsNode looks up with
            // trackableName=book1.
            var target = Obj("ImageTarget").AddComponent<TrackableBehaviour>();
            target.TrackableName = "book1";
            var file = Qsc("ar.qsc",
                N("ev", "StoryboardEventsNode", "e:onPlay>tr.GetTrackable,solo.Register"),
                N("tr", "Vuforia.TrackableEventsNode", "a:GetTrackable", "p:trackableName=book1", "s:trackableGameObject", "e:onTrackingFound>found.Do", "e:onTrackingLost>lost.Do"),
                N("found", "LogNode", "a:Do", "p:message=found book1"),
                N("lost", "LogNode", "a:Do", "p:message=lost book1"),
                N("solo", "Vuforia.SoloTrackableEventsNode", "a:Register", "s:trackableName", "e:OnCurrentChanged>cur.Do"),
                N("cur", "LogNode", "a:Do", "p:message<solo.trackableName"));
            Play(file);
            // A few frames pass first, so the check that nothing was logged covers the
            // registration itself.
            TestApp.Frames(3);
            Assert.DoesNotContain("found book1", Logs);
            target.SetStatus(TrackableBehaviour.Status.TRACKED);
            target.SetStatus(TrackableBehaviour.Status.NO_POSE);
            // Expected order: the found event, then the solo node's current name "book1" (the test
            // expects its OnCurrentChanged to fire between found and lost), then lost.
            Assert.Equal(new[] { "found book1", "book1", "lost book1" }, Logs.Where(l => l.Contains("book1")));
        }

        // Links are resolved after all nodes exist (a link may name a later node); a source of another
        // type is ignored (the property keeps its own value); of several links the last one counts;
        // an event runs its actions in file order.
        [Fact]
        public void LinksResolveInASecondPassIgnoringOtherTypesAndTheLastSourceWins()
        {
            Boot();
            var file = Qsc("links.qsc",
                N("ev", "StoryboardEventsNode", "e:onPlay>l1.Link,l2.Link,typed.Do,last.Do"),
                N("typed", "LogNode", "a:Do", "p:message=own value", "p:message<num.resource"),
                N("last", "LogNode", "a:Do", "p:message<l1.result,l2.result"),
                N("num", "IntResourceNode", "s:resource"),
                N("l1", "LinkStringNode", "a:Link", "p:s1=first", "s:result"),
                N("l2", "LinkStringNode", "a:Link", "p:s1=second", "s:result"));
            Assert.True(Play(file).IsPlaying);
            // "typed" keeps "own value" because its link names an int source. "last" links l1 then
            // l2 and logs "second". "first" is absent because the earlier link is replaced.
            Assert.Equal(new[] { "own value", "second" }, Logs.Where(l => l == "own value" || l == "first" || l == "second"));
        }

        /// <summary>
        /// Each case lists the branch events expected, in firing order. For example, 3 vs 5 fires
        /// e2,e4,e6 and 5 vs 5 fires e1,e5,e6.
        /// </summary>
        [Theory]
        [InlineData("CompareIntNode", "doNode", "a=3;b=5", "e2,e4,e6")]
        [InlineData("CompareIntNode", "doNode", "a=5;b=5", "e1,e5,e6")]
        [InlineData("CompareFloatNode", "doNode", "a=2.5;b=1", "e2,e3,e5")]
        [InlineData("CompareStringNode", "doNode", "a=x;b=y", "e2")]
        [InlineData("CompareBoolNode", "doNode", "a=true;b=true", "e1")]
        [InlineData("CompareIntRangeNode", "c1", "x=2;a=5;b=2", "e6,e1")]
        public void CompareNodesSendTheirBranchEvents(string type, string action, string values, string expected)
        {
            Boot();
            // Every public field of type NodeEvent counts as a branch, so each node type's own set
            // of events is discovered instead of listed by hand.
            var events = typeof(EzStoryboardPlayer).Assembly.GetType("EzStoryboard.Nodes." + type).GetFields().Where(f => f.FieldType == typeof(EzStoryboard.StoryNode.NodeEvent)).Select(f => f.Name).ToArray();
            // Each value becomes a "p:" point and the action is appended. Each event links to a
            // LogNode whose id is the event name and which logs that name.
            var file = Qsc("compare.qsc", new[] { N("ev", "StoryboardEventsNode", "e:onPlay>c." + action), N("c", type, values.Split(';').Select(v => "p:" + v).Append("a:" + action).Concat(events.Select(e => "e:" + e + ">" + e + ".Do")).ToArray()) }
                .Concat(events.Select(e => N(e, "LogNode", "a:Do", "p:message=" + e))).ToArray());
            Play(file);
            // Only log lines equal to an event name are kept, joined in the order they were
            // logged.
            Assert.Equal(expected, string.Join(",", Logs.Where(l => events.Contains(l))));
        }

        /// <summary>
        /// The cases pin each action's result. Int m1 gives 9 for 7 and 2, m3 gives 14, and m4
        /// gives 3, or 0 when f2 is 0. Float m2 gives -0.5 for 1.5 and 2, and m4 gives 0 when f2 is
        /// 0.
        /// </summary>
        [Theory]
        [InlineData("Int", "m1", "f1=7;f2=2", "9")]
        [InlineData("Int", "m3", "f1=7;f2=2", "14")]
        [InlineData("Int", "m4", "f1=7;f2=2", "3")]
        [InlineData("Int", "m4", "f1=7;f2=0", "0")]
        [InlineData("Float", "m2", "f1=1.5;f2=2", "-0.5")]
        [InlineData("Float", "m4", "f1=1;f2=0", "0")]
        public void MathNodesWriteTheirResultThroughTheLinkedSource(string kind, string action, string values, string expected)
        {
            Boot();
            var file = Qsc("math.qsc",
                N("ev", "StoryboardEventsNode", "e:onPlay>m." + action + ",s.Do"),
                N("r", kind + "ResourceNode", "s:resource"),
                N("m", kind + "MathNode", values.Split(';').Select(v => "p:" + v).Append("a:" + action).Append("p:result<r.resource").ToArray()),
                N("s", kind + "ToStringNode", "a:Do", "p:resource<r.resource", "s:result", "e:finished>l.Link"),
                N("l", "LinkStringNode", "a:Link", "p:s1=result ", "p:s2<s.result", "s:result", "e:finished>log.Do"),
                N("log", "LogNode", "a:Do", "p:message<l.result"));
            Play(file);
            // LinkStringNode prefixes "result " to the converted value, so "result 9" shows the
            // whole chain from the math node to the log ran.
            Assert.Contains("result " + expected, Logs);
        }
    }
}
