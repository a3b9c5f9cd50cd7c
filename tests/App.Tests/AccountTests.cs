/*
 * Drives the whole app through its account flows and checks the outcome in the current scene, in
 * UI opacity and in the rows of the userinfos table. Each test starts with TestApp.Boot,
 * optionally passing an edit callback (TestApp.ExtConfig builds one as a text replacement in the
 * configuration) and clean: false to restart on the data an earlier boot left. It then steers the
 * app with text commands such as "click <path>" and "sendmessage <object> <method> <arg>", and
 * waits with RunUntil or Frames. WeChat sign-in is driven by sending receiveWXCode to
 * UserInfoController in place of the native callback: "INSTALL" makes the WeChat button appear,
 * and other strings act as login codes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using Server;
using ObdaZa;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace App.Tests
{
    // Accounts: login menu, guest/admin/WeChat login, logout, token expiry, Wi-Fi-only pref, native callbacks.
    public class AccountTests
    {
        /// <summary>
        /// InScene reads the controller's curScene, so it gives false, not an exception, before the
        /// controller exists or before it has a current scene.
        /// </summary>
        static BrowserApplicationCtrl App => Object.FindObjectOfType<BrowserApplicationCtrl>();
        static bool InScene(string name) => App != null && App.curScene != null && App.curScene.name == name;
        /// <summary>
        /// Shown needs the UI registered under that path to be a MsgUIBehaviour whose CanvasGroup
        /// is fully opaque. A UI still fading in gives false, which is why callers poll it with
        /// RunUntil.
        /// </summary>
        static bool Shown(string id) => UIManager.Instance?.GetUI(id) is MsgUIBehaviour v && v.GetComponent<CanvasGroup>().alpha == 1;
        /// <summary>
        /// CurrentUser rereads the "userbean" entry each time. It is null when no user is logged
        /// in, as after logout.
        /// </summary>
        static UserInfoBean CurrentUser => new DataBase("userbean").Value as UserInfoBean;
        /// <summary>
        /// Users reads the table itself, ordered by id, so assertions see what the app persisted
        /// and not its in-memory state.
        /// </summary>
        static List<UserInfoBean> Users() => DBHelper.dbManager.Query<UserInfoBean>("select * from userinfos order by id");
        /// <summary>
        /// Now is Unix seconds in UTC, the unit the stored lasttime uses here; for example, Now -
        /// 29 * 86400 backdates a login by 29 days.
        /// </summary>
        static double Now => (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;

        // Boots to the login menu, whose guest button the main scene's active state shows.
        static void BootToMenu(Action<string> edit = null)
        {
            TestApp.Boot(edit);
            // Waiting for the opaque guest button, and not merely the loaded scene, makes sure
            // later clicks reach a ready menu.
            Assert.True(TestApp.RunUntil(() => Shown("MainLayerUI/Panel/GuestLoginButton")));
        }

        // Boots once to create the database, stores a user row as the app's SQL does, and boots again on it.
        static void BootWithStoredUser(string unionid, int type, string refreshtoken, string lasttime, Action<string> edit = null)
        {
            TestApp.Boot(edit);
            // The first boot must reach the login scene so that the working database and its
            // userinfos table exist before the insert.
            Assert.True(TestApp.RunUntil(() => Loaded("mainSceneugui")));
            // lastuser = 1 marks the row as the one to restore; type is 1 for a guest, 2 for
            // WeChat and 0 for admin, as the other tests assert.
            DBHelper.dbManager.Execute("insert into userinfos (unionid,username,headimgurl,refreshtoken,lasttime,type,lastuser) values (?,?,?,?,?,?,?)",
                unionid, "stored", "", refreshtoken, lasttime, type, 1);
            // clean: false keeps the database just written, so this second boot starts from the
            // stored row.
            TestApp.Boot(edit, clean: false);
        }

        static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).isLoaded;

        [Fact]
        public void GuestButtonSavesTheGuestAndOpensTheShelfAndTheGuestLogsInAgainAfterRestart()
        {
            BootToMenu();
            TestApp.Command("click MainLayerUI/Panel/GuestLoginButton");
            Assert.True(TestApp.RunUntil(() => InScene("BrowserSceneugui")));
            var u = Assert.Single(Users());
            // The guest row is stored with unionid "guest", type 1 and lastuser 1, which is what
            // lets it be restored after the restart below.
            Assert.Equal(("guest", 1, 1), (u.unionid, u.type, u.lastuser));
            // Logging in also points the web view at the shop index under the configured root.
            Assert.EndsWith("free/shop/index.html", ExtConfig.WEBVIEWURL);

            // Restarting on the same data must skip the menu entirely: the login scene is never
            // loaded (IsValid is false), not just hidden.
            TestApp.Boot(clean: false);
            Assert.True(TestApp.RunUntil(() => InScene("BrowserSceneugui")));
            Assert.Equal("guest", CurrentUser.unionid);
            Assert.False(SceneManager.GetSceneByName("mainSceneugui").IsValid());
        }

        [Fact]
        public void ChannelMinusOneLogsTheAdminInWithoutTheMenu()
        {
            // The edit replaces "channelid": 0 with -1 before boot; channel -1 logs in as admin
            // (type 0) with no menu.
            TestApp.Boot(TestApp.ExtConfig("\"channelid\": 0", "\"channelid\": -1"));
            Assert.True(TestApp.RunUntil(() => InScene("BrowserSceneugui")));
            Assert.Equal(-1, ExtConfig.channelid);
            var u = Assert.Single(Users());
            Assert.Equal(("admin", 0), (u.unionid, u.type));
            Assert.False(SceneManager.GetSceneByName("mainSceneugui").IsValid());
        }

        [Fact]
        public void WeChatLoginFetchesTokenAndUserInfoAndSavesTheUser()
        {
            var log = new List<string>();
            Application.LogCallback onLog = (m, s, t) => log.Add(m);
            Application.logMessageReceived += onLog;
            try
            {
                BootToMenu(TestApp.ExtConfig("\"open_reporter\": 0", "\"open_reporter\": 1"));
                // Booting asks the device whether WeChat is installed, and until the answer
                // arrives the WeChat button stays hidden.
                Assert.Contains(log, l => l.Contains("isWXAppInstalled"));
                Assert.False(Shown("MainLayerUI/Panel/WXLoginButton"));
                // The INSTALL reply shows the button at once; the check right after Command needs
                // no wait.
                TestApp.Command("sendmessage UserInfoController receiveWXCode INSTALL");
                Assert.True(Shown("MainLayerUI/Panel/WXLoginButton"));
                TestApp.Command("click MainLayerUI/Panel/WXLoginButton");
                Assert.Contains(log, l => l.Contains("loginByWeChat"));
                TestApp.Command("sendmessage UserInfoController receiveWXCode c42");
                Assert.True(TestApp.RunUntil(() => InScene("BrowserSceneugui")));
            }
            finally { Application.logMessageReceived -= onLog; }
            var u = Assert.Single(Users());
            // The code c42 yields union-c42, user-c42 and a refresh token starting rt-c42-, so the
            // row shows the fetched data was stored.
            Assert.Equal(("union-c42", "user-c42", 2), (u.unionid, u.username, u.type));
            Assert.StartsWith("rt-c42-", u.refreshtoken);
            // lasttime must be a fresh Unix-seconds value, within a minute of now.
            Assert.InRange(Now - double.Parse(u.lasttime), 0, 60);
            Assert.Equal("chinaunicom", CurrentUser.Privilege[0]);
        }

        // A refresh token as the sign-in service issued it for that code, days ago, stored with that login's time.
        static void BootWithStoredWeChatUser(string code, int days) =>
            BootWithStoredUser("union-" + code, 2, StubServer.RefreshToken(code, DateTime.UtcNow.AddDays(-days)), (Now - days * 86400).ToString("R"));

        [Fact]
        public void AStoredWeChatUserLogsInByItselfAndRefreshesItsToken()
        {
            // A login 29 days old must still work, where the 31-day case further down is expired.
            BootWithStoredWeChatUser("c5", 29);
            string token = Users().Single().refreshtoken;
            // The stored username "stored" giving way to the fetched "user-c5" shows the app went
            // to the sign-in service instead of only reading the row.
            Assert.True(TestApp.RunUntil(() => InScene("BrowserSceneugui") && Users().Single().username == "user-c5"));
            Assert.Equal(0, CurrentUser.tokenexpired);
            Assert.InRange(Now - double.Parse(Users().Single().lasttime), 0, 60);
            // The refresh token stays the same while lasttime is renewed.
            Assert.Equal(token, Users().Single().refreshtoken);
        }

        [Fact]
        public void AnEmptyWeChatCodeRequestsNothingAndStaysOnTheMenu()
        {
            BootToMenu();
            TestApp.Command("sendmessage UserInfoController receiveWXCode INSTALL");
            TestApp.Command("click MainLayerUI/Panel/WXLoginButton");
            GameObject.Find("UserInfoController").SendMessage("receiveWXCode", "");
            // Sixty frames give a login request time to happen; no row and the still-loaded login
            // scene show that none did.
            TestApp.Frames(60);
            Assert.Empty(Users());
            Assert.True(Loaded("mainSceneugui"));
        }

        // The login scene's dialog shows the tip: 重试 asks the sign-in service again (refused again), 取消 sends its message.
        [Fact]
        public void ACodeTheSignInServiceRejectsShowsTheLoginFailureDialog()
        {
            // WX_APPID is a static that this boot's edit blanks, so it is saved here and restored
            // in finally for later tests.
            string appid = ExtConfig.WX_APPID, dialog = "Canvas/LoginDialogTipUI/div/";
            try
            {
                // The edit inserts an empty WX_APPID ahead of channelid for this boot, and the
                // sign-in service then rejects the code.
                BootToMenu(TestApp.ExtConfig("\"channelid\"", "\"WX_APPID\": \"\", \"channelid\""));
                TestApp.Command("sendmessage UserInfoController receiveWXCode INSTALL");
                TestApp.Command("click MainLayerUI/Panel/WXLoginButton");
                TestApp.Command("sendmessage UserInfoController receiveWXCode c1");
                Assert.True(TestApp.RunUntil(() => GameObject.Find("Canvas/LoginDialogTipUI").GetComponent<CanvasGroup>().alpha == 1));
                Assert.Equal(new[] { "登陆失败", TipString.errors.LOGIN_ERROR, "重试", "取消" },
                    new[] { "errortitle", "errormsg", "YesButton/Text", "NoButton/Text" }.Select(p => GameObject.Find(dialog + p).GetComponent<Text>().text));
                var l = new Listener();
                // Registering on ErrorManager for both ids records which message each dialog
                // button sends.
                Singleton<ErrorManager>.Instance.RegisterMessage(l, (ushort)C2C.Error_NetError, (ushort)C2C.Check_Config_Net_AsynCheckNetState);
                TestApp.Run("click " + dialog + "YesButton");
                Assert.True(TestApp.RunUntil(() => l.got.Contains((ushort)C2C.Error_NetError)));
                TestApp.Run("click " + dialog + "NoButton");
                // Last() is checked because the retry has already added Error_NetError to the
                // list.
                Assert.Equal((ushort)C2C.Check_Config_Net_AsynCheckNetState, l.got.Last());
            }
            finally { ExtConfig.WX_APPID = appid; }
            Assert.Empty(Users());
            Assert.False(InScene("BrowserSceneugui"));
        }

        // Two notify tips with yes messages come before a click: the click sends the shown tip's messages only.
        [Fact]
        public void ANotifyTipClickSendsOnlyTheLastTipsMessages()
        {
            BootToMenu();
            TestApp.Command("click MainLayerUI/Panel/GuestLoginButton");
            Assert.True(TestApp.RunUntil(() => InScene("BrowserSceneugui") && GameObject.Find("Canvas/NotifyTipsUI/Button") != null));
            var l = new Listener();
            Singleton<UIManager>.Instance.RegisterMessage(l, 15901, 15902);
            foreach (ushort id in new ushort[] { 15901, 15902 })
                MessageCenter.Instance.SendMsg(new ObjectMessage((ushort)WindowMsgID.NotifyMsgTip, new TipsBean { message = "tip", yesmsgs = new[] { new MessageBase(id) } }));
            TestApp.Run("click Canvas/NotifyTipsUI/Button");
            // The exact one-element list also shows the shown tip's message is sent only once.
            Assert.Equal(new ushort[] { 15902 }, l.got);
        }

        [Theory]
        [InlineData("ERR_USER_CANCEL")]
        [InlineData("ERR_AUTH_DENIED")]
        public void ACancelledWeChatLoginShowsTheMenuAgain(string code)
        {
            BootToMenu();
            TestApp.Command("sendmessage UserInfoController receiveWXCode INSTALL");
            TestApp.Command("click MainLayerUI/Panel/WXLoginButton");
            // Clicking the WeChat button hides the menu while the login is pending.
            Assert.False(Shown("MainLayerUI/Panel/GuestLoginButton"));
            TestApp.Command("sendmessage UserInfoController receiveWXCode " + code);
            // Both cancel codes bring the menu back at once and store no user.
            Assert.True(Shown("MainLayerUI/Panel/GuestLoginButton"));
            Assert.Empty(Users());
        }

        [Fact]
        public void LogoutFromTheAccountPageReturnsToTheMenuAndKeepsTheUser()
        {
            BootToMenu();
            TestApp.Command("click MainLayerUI/Panel/GuestLoginButton");
            Assert.True(TestApp.RunUntil(() => InScene("BrowserSceneugui") && GameObject.Find("MenuUI/content/userdomain/LogoutButton") != null));
            TestApp.Command("click MenuUI/content/userdomain/LogoutButton");
            // Logout first asks for confirmation; only the dialog's YesButton logs out.
            Assert.True(TestApp.RunUntil(() => GameObject.Find("DialogTipUI/div/YesButton") != null));
            TestApp.Command("click DialogTipUI/div/YesButton");
            Assert.True(TestApp.RunUntil(() => InScene("mainSceneugui") && Shown("MainLayerUI/Panel/GuestLoginButton")));
            // Logging out clears the current user but keeps the guest's row, so the guest button
            // below logs in on it again.
            Assert.Null(CurrentUser);
            Assert.Equal("guest", Assert.Single(Users()).unionid);
            TestApp.Command("click MainLayerUI/Panel/GuestLoginButton");
            Assert.True(TestApp.RunUntil(() => InScene("BrowserSceneugui")));
        }

        // The dialog's buttons close it: 取消 hides the logout dialog (tree marks it hidden), the user stays, and the
        // next logout click opens it again. A click while the body still rises does not close it, so the test waits it out.
        [Fact]
        public void CancelClosesTheLogoutDialogAndTheNextLogoutOpensItAgain()
        {
            BootToMenu();
            TestApp.Command("click MainLayerUI/Panel/GuestLoginButton");
            Assert.True(TestApp.RunUntil(() => InScene("BrowserSceneugui") && GameObject.Find("MenuUI/content/userdomain/LogoutButton") != null));
            TestApp.Run("click MenuUI/content/userdomain/LogoutButton");
            // In the tree output, the name indented with no mark means the dialog is shown, while
            // "(hidden) " before it means hidden.
            Assert.True(TestApp.RunUntil(() => TestApp.Command("tree").Contains("    DialogTipUI\n")));
            TestApp.Frames(40);
            TestApp.Run("click Canvas/DialogTipUI/div/NoButton");
            Assert.True(TestApp.RunUntil(() => TestApp.Command("tree").Contains("(hidden) DialogTipUI\n")));
            TestApp.Run("click MenuUI/content/userdomain/LogoutButton");
            Assert.True(TestApp.RunUntil(() => TestApp.Command("tree").Contains("    DialogTipUI\n")));
            // A second logout click on the open dialog closes it and opens it again, touchable.
            TestApp.Frames(40);
            TestApp.Run("click MenuUI/content/userdomain/LogoutButton");
            // After 80 frames the reopened dialog must be opaque and take raycasts, that is,
            // usable again.
            TestApp.Frames(80);
            var dialog = GameObject.Find("Canvas/DialogTipUI").GetComponent<CanvasGroup>();
            Assert.True(dialog.alpha == 1 && dialog.blocksRaycasts);
            Assert.True(InScene("BrowserSceneugui"));
            // Cancel never logged out: the guest is still the current user.
            Assert.Equal("guest", CurrentUser.unionid);
        }

        [Fact]
        public void AnExpiredWeChatUserIsAskedToLogInAgain()
        {
            // At 31 days the stored user still loads, but its token counts as expired.
            BootWithStoredWeChatUser("old", 31);
            Assert.True(TestApp.RunUntil(() => InScene("BrowserSceneugui") && GameObject.Find("MenuUI/title/username") != null));
            // The extra frames let the expiry flag and the title text settle before they are read.
            TestApp.Frames(30);
            Assert.Equal(1, CurrentUser.tokenexpired);
            // 点击登录 takes the username's place, and clicking it returns to the login scene.
            Assert.Equal("点击登录", GameObject.Find("MenuUI/title/username").GetComponent<Text>().text);
            TestApp.Command("click MenuUI/title/username");
            Assert.True(TestApp.RunUntil(() => InScene("mainSceneugui")));
        }

        // The expiry rule at its boundary: a token as old as TOKEN_EXPIRED_TIME (or unreadable) is expired.
        [Theory]
        [InlineData(-60, 0)]
        [InlineData(0, 1)]
        [InlineData(null, 1)]
        public void TokenExpiryBoundary(int? overBy, int expired)
        {
            // With overBy -60 the stored time is 60 seconds younger than TOKEN_EXPIRED_TIME and
            // stays valid (0). With 0 it is exactly that age and counts as expired (1). With null
            // the text "not-a-time" cannot be parsed and is expired too.
            string lasttime = overBy == null ? "not-a-time" : (Now - ExtConfig.TOKEN_EXPIRED_TIME - overBy.Value).ToString("R");
            // The refresh token is issued at the same age as lasttime; for null, overBy counts as
            // 0.
            BootWithStoredUser("union-b", 2, StubServer.RefreshToken("b", DateTime.UtcNow.AddSeconds(-ExtConfig.TOKEN_EXPIRED_TIME - (overBy ?? 0))), lasttime);
            Assert.True(TestApp.RunUntil(() => CurrentUser != null));
            Assert.Equal(expired, CurrentUser.tokenexpired);
        }

        [Fact]
        public void UserInfosRoundTripKeepsOneRowPerUserAndTheNewestDecides()
        {
            TestApp.Boot();
            Assert.True(TestApp.RunUntil(() => Loaded("mainSceneugui")));
            var a = new UserInfoBean { unionid = "u1", username = "名", headimgurl = "http://h/1.png", refreshtoken = "rt-1", lasttime = "123.5", type = 2 };
            Assert.True(DBHelper.CreateUserinfo(a));
            Assert.True(DBHelper.CreateUserinfo(new UserInfoBean { unionid = "guest", type = 1 }));
            // Storing the guest after u1 leaves no type-2 user marked as the last one, so this
            // lookup is null.
            Assert.Null(DBHelper.GetLastUser(2));
            a.username = "new";
            // Saving u1 again updates its own row and marks it last user again, leaving two rows
            // in all.
            DBHelper.CreateUserinfo(a);
            var back = DBHelper.GetLastUser(2);
            Assert.Equal(("u1", "new", "http://h/1.png", "rt-1", "123.5", 1), (back.unionid, back.username, back.headimgurl, back.refreshtoken, back.lasttime, back.lastuser));
            Assert.Equal(2, Users().Count);
        }

        [Fact]
        public void TheOldDatabasesBooksAreMergedIntoTheWorkingOne()
        {
            TestApp.Boot();
            Assert.True(TestApp.RunUntil(() => Loaded("mainSceneugui")));
            // The book goes straight into the old database file, which the first boot leaves under
            // persistentDataPath beside the working one.
            using (var old = new SQLite.SQLiteConnection(Path.Combine(Application.persistentDataPath, Scenes.OldDatabase)))
                old.Execute("insert into bookinfo (appid,name,type,tag,money,intruduction,isBuy,dlurl) values (?,?,?,?,?,?,?,?)", "a7", "Book", 1, "&300|301", 0, "i", 1, "http://cdn/a7");
            // On the next boot the book must be found through DBHelper with its name, download url
            // and bought flag intact.
            TestApp.Boot(clean: false);
            Assert.True(TestApp.RunUntil(() => Loaded("mainSceneugui")));
            var book = DBHelper.GetSingleAppByAppID("a7");
            Assert.Equal(("Book", "http://cdn/a7", 1), (book.name, book.dlurl, book.isBuy));
            // The manager still works on the working file, so the book was copied across, not read
            // from the old file.
            Assert.Equal(Scenes.WorkingDatabase, DBHelper.dbManager.workingName);
        }

        [Fact]
        public void WifiOnlySwitchIsStoredPerUserAndReadBack()
        {
            BootToMenu();
            TestApp.Command("click MainLayerUI/Panel/GuestLoginButton");
            Assert.True(TestApp.RunUntil(() => InScene("BrowserSceneugui")));
            // Exactly one switch must be bound to the OnlyWiFiDown key.
            var sw = Object.FindObjectsOfType<SwitchMsgUI>().Single(s => s.key == "OnlyWiFiDown");
            Assert.True(TestApp.RunUntil(() => PlayerPrefs.HasKey("OnlyWiFiDown")));
            // flipped is the opposite of the stored pref: 0 when it holds 1, and 1 when it holds
            // 0. The current user starts with the stored value.
            int flipped = 1 - PlayerPrefs.GetInt("OnlyWiFiDown");
            Assert.Equal(1 - flipped, CurrentUser.isonlywifi);
            TestApp.Command("click " + PathOf(sw.transform));
            // The click is saved under a key prefixed with the guest's id, which is what keeps the
            // pref per user.
            Assert.True(TestApp.RunUntil(() => PlayerPrefs.GetInt("guestONLYWIFI", -1) == flipped));
            Assert.Equal(flipped, CurrentUser.isonlywifi);

            // After a restart the current user must read the flipped value back.
            TestApp.Boot(clean: false);
            Assert.True(TestApp.RunUntil(() => CurrentUser != null));
            Assert.Equal(flipped, CurrentUser.isonlywifi);
        }

        /// <summary>
        /// PathOf builds the slash path from the root down, the form the click command takes.
        /// </summary>
        static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        /// <summary>
        /// Listener records each received message id in arrival order and reports every message as
        /// handled.
        /// </summary>
        class Listener : IMessageListener
        {
            public readonly List<ushort> got = new List<ushort>();
            public bool HandleMessage(MessageBase msg) { got.Add(msg.msgID); return true; }
            public int MessagePriority() => 0;
        }
    }
}
