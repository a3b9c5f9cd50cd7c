using System.Collections.Generic;
using System.IO;
using ObdaZa;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace App.Tests
{
    public class BootTests
    {
        static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;

        [Fact]
        public void StartLoadsConfigAndRequestsLoginScene()
        {
            TestApp.Boot();
            Assert.True(TestApp.RunUntil(() => Loaded("mainSceneugui")));
            Assert.Equal("http://127.0.0.1:" + TestApp.Port + "/", ExtConfig.BUCKETROOTURL);
            Assert.Equal("3", ExtConfig.VERSION);
            Assert.Equal("http://127.0.0.1:" + TestApp.Port + "/sns/userinfo?", WebConfig.wxreqUserInfo.rooturl);
        }

        [Fact]
        public void MalformedExtConfigTakesTheErrorPathWithoutLogin()
        {
            // The edit writes a truncated JSON object into extconfig.json before boot, so it
            // cannot be parsed.
            TestApp.Boot(dir => File.WriteAllText(Path.Combine(dir, "extconfig.json"), "{ \"APPID\": "));
            // 120 frames would be time enough to reach the login scene; the controller existing
            // while mainSceneugui was never loaded shows the error path was taken.
            TestApp.Frames(120);
            Assert.False(SceneManager.GetSceneByName("mainSceneugui").IsValid());
            Assert.NotNull(Object.FindObjectOfType<BrowserApplicationCtrl>());
        }
    }

    // The bus's rules: routing by id block, listener priority order, error escalation, FSM table.
    public class BusRuleTests
    {
        /// <summary>
        /// Listener logs "name:id" and returns its fixed result; false is how a listener fails.
        /// </summary>
        class Listener : IMessageListener
        {
            public readonly List<string> log;
            readonly string name; readonly int priority; readonly bool result;
            public Listener(List<string> log, string name, int priority, bool result = true) { this.log = log; this.name = name; this.priority = priority; this.result = result; }
            public bool HandleMessage(MessageBase msg) { log.Add(name + ":" + msg.msgID); return result; }
            public int MessagePriority() => priority;
        }

        /// <summary>
        /// The MessageCenter object is created inactive so that its lists and the MessageSystem
        /// resource are in place before SetActive(true) starts it.
        /// </summary>
        static void Bus()
        {
            TestApp.Stop();
            var go = new GameObject("MessageCenter");
            go.SetActive(false);
            var mc = go.AddComponent<MessageCenter>();
            mc.preloads = new List<GameObject>();
            mc.OnFinishActiveList = new List<GameObject>();
            Resources.Register("Prefabs/MessageSystem", () => new GameObject("MessageSystem"));
            go.SetActive(true);
        }

        [Fact]
        public void MessagesRouteByIdBlockAndRunInPriorityOrder()
        {
            Bus();
            var log = new List<string>();
            Singleton<DataManager>.Instance.RegisterMessage(new Listener(log, "late", 9), 18900);
            // late is registered first with priority 9 and early after it with 1, so the logged
            // order shows the lower number runs first, whatever the registration order.
            Singleton<DataManager>.Instance.RegisterMessage(new Listener(log, "early", 1), 18900);
            Singleton<UIManager>.Instance.RegisterMessage(new Listener(log, "ui", 0), 15900);
            MessageCenter.Instance.SendMsg(new MessageBase(18900));
            MessageCenter.Instance.SendMsg(new MessageBase(15900));
            Assert.Equal(new[] { "early:18900", "late:18900", "ui:15900" }, log);
            // Ids fall in blocks of 3000: 18900 / 3000 = 6 by integer division, the block of the
            // id DataManager registered, while 15900 / 3000 = 5 reached UIManager.
            Assert.Equal(6, new MessageBase(18900).getMessageID() / 3000);
        }

        /// <summary>
        /// Listener a fails first (priority 1 before b's 2). With ignore, b still runs and no error
        /// is sent. With warning, DataMsgErr reaches the error listener and b still runs. With
        /// exception, the error is sent and b never runs.
        /// </summary>
        [Theory]
        [InlineData(ErrorPriority.ignore, "a:18901,b:18901")]
        [InlineData(ErrorPriority.warning, "a:18901,err,b:18901")]
        [InlineData(ErrorPriority.exception, "a:18901,err")]
        public void AFailingListenerEscalatesByErrorPriority(ErrorPriority priority, string expected)
        {
            Bus();
            var log = new List<string>();
            Singleton<DataManager>.Instance.RegisterMessage(new Listener(log, "a", 1, false), 18901);
            Singleton<DataManager>.Instance.RegisterMessage(new Listener(log, "b", 2), 18901);
            Singleton<ErrorManager>.Instance.RegisterMessage(new ErrorListener(log), (ushort)MessageID.DataMsgErr);
            MessageCenter.Instance.SendMsg(new MessageBase(18901) { errorPriority = priority });
            Assert.Equal(expected, string.Join(",", log));
        }

        /// <summary>
        /// MonoManager logs the id of the failed message and returns false from HandleError.
        /// </summary>
        class MonoManager : MsgManagerMono
        {
            public List<string> log;
            public override bool HandleError(MessageException me) { log.Add("err:" + me.errorentry.errormsg.msgID); return false; }
        }

        // A failing async listener of a Mono manager reports on the main thread through its HandleError.
        [Fact]
        public void AFailingAsyncListenerReachesHandleErrorOnTheMainThread()
        {
            Bus();
            var log = new List<string>();
            var m = new GameObject("MonoManager").AddComponent<MonoManager>();
            m.log = log;
            m.init();
            m.RegisterMessage(new Listener(log, "a", 1, false), 18902);
            // The message goes straight to this manager, asynchronously and with warning priority,
            // so the failure gets reported.
            m.HandleMessage(new MessageBase(18902) { isAsync = true, errorPriority = ErrorPriority.warning });
            // ThreadsHelper.Update is pumped inside the wait, so work queued for the main thread
            // runs and the report can arrive.
            Assert.True(TestApp.RunUntil(() => { ThreadsHelper.Update(); return log.Contains("err:18902"); }));
        }

        class ErrorListener : IMessageListener
        {
            readonly List<string> log;
            public ErrorListener(List<string> log) { this.log = log; }
            public bool HandleMessage(MessageBase msg) { log.Add("err"); return true; }
            public int MessagePriority() => 0;
        }

        /// <summary>
        /// State logs its own ID on every enter and every leave.
        /// </summary>
        class State : FSMStateBase
        {
            public readonly List<string> log;
            public State(ushort id, List<string> log) { stateID = id; this.log = log; }
            public override void DoEnter() => log.Add("enter" + ID);
            public override void DoBeforeLeaving() => log.Add("leave" + ID);
        }

        [Fact]
        public void FsmFollowsItsTransitionTableAndZeroMeansNone()
        {
            var log = new List<string>();
            var a = new State(1, log);
            var b = new State(2, log);
            a.AddTransition(10, 2);
            // A transition on 0 is added too, but 0 means none: GetOutputState gives 0 both for
            // the unknown transition 11 and for 0 itself.
            a.AddTransition((ushort)0, (ushort)2);
            Assert.Equal(0, a.GetOutputState(11));
            Assert.Equal(0, a.GetOutputState(0));
            var fsm = new FSMSystem();
            // Adding the states enters the first one, which is the enter1 in the log.
            fsm.AddState(a, b);
            // Transition 11 is not in a's table, so the current state stays 1 and nothing is
            // logged.
            fsm.PerformTransition(11);
            Assert.Equal(1, fsm.CurrentStateID);
            // Transition 10 leaves a before entering b, logging leave1 and then enter2.
            fsm.PerformTransition(10);
            Assert.Equal(2, fsm.CurrentStateID);
            Assert.Equal(new[] { "enter1", "leave1", "enter2" }, log);
        }
    }
}
