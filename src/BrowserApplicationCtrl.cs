/*
 * Handles application lifecycle messages. These switch between init and active states, pause or
 * resume through Time.timeScale, quit, open network settings, and change scenes. Every scene
 * change goes through LoadSceneAsync. It ignores a request while isloading is set; otherwise it
 * runs a coroutine that announces the exit, destroys root objects that are not protected, loads
 * nextScene additively, sets the system bars, unloads the old scene and then promotes nextScene to
 * curScene. Callers must set nextScene before triggering a load. OpenPacketScene does this for
 * packet scenes, and the opensubapp case loads whatever nextScene holds.
 */
using System.Collections;
using ObdaZa;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BrowserApplicationCtrl : ApplicationController
{
	/// <summary>
	/// Blocks overlapping loads. StartCoroutine runs the body up to its first yield at once, so
	/// this is already true when LoadSceneAsync returns, and it is cleared only at the coroutine's
	/// end.
	/// </summary>
	private bool isloading = false;

	private void Awake()
	{
		//注册消息处理
		msgids = new ushort[] { (ushort)GlobalDefine.Application_init, (ushort)GlobalDefine.Application_active, (ushort)GlobalDefine.Application_pause
								, (ushort)GlobalDefine.Application_loadscene, (ushort)GlobalDefine.Application_reloadscene, (ushort)GlobalDefine.Application_resume
								, (ushort)GlobalDefine.Application_opensubapp, (ushort)GlobalDefine.Application_quit,(ushort)GlobalDefine.Application_toMain,(ushort)GlobalDefine.Application_systemSetting};
		// The state machine is built before registration, so it exists by the time any message can
		// be delivered.
		initFSM();
		RegisterSelf(this, msgids);
		ConvertInstance();
	}

	private void Start()
	{
		// The first curScene is an empty SceneBean.
		curScene = new SceneBean();
		BrowserApplicationInitState init = new BrowserApplicationInitState(this);
		init.AddTransition(152, 152);
		BrowserApplicationActiveState active = new BrowserApplicationActiveState(this);
		active.AddTransition(152, 152);

		RegisterState(init, active);
	}

	public override bool HandleMessage(MessageBase msg)
	{
		switch (msg.msgID)
		{
			case (ushort)GlobalDefine.Application_init:
				ChangeState(ApplicationTranID.init);
				break;

			case (ushort)GlobalDefine.Application_active:
				ChangeState(ApplicationTranID.active);
				break;

			case (ushort)GlobalDefine.Application_quit:
				Application.Quit();
				break;

			case (ushort)GlobalDefine.Application_pause:
				// Only scaled time stops. The WaitForSeconds steps in the load coroutine use
				// scaled time, so a load started while paused waits there until resume.
				Time.timeScale = 0f;
				break;

			case (ushort)GlobalDefine.Application_resume:
				Time.timeScale = 1f;
				break;

			case (ushort)GlobalDefine.Application_loadscene:
				// The payload must be a SceneBean; it becomes the load target.
				nextScene = (msg as ObjectMessage).value as SceneBean;
				LoadSceneAsync();
				break;

			case (ushort)GlobalDefine.Application_unloadscene:
				break;

			case (ushort)GlobalDefine.Application_reloadscene:
				PacketResConfig cong = (msg as ObjectMessage).value as PacketResConfig;
				OpenPacketScene(cong);
				break;

			case (ushort)GlobalDefine.Application_opensubapp:
				LoadSceneAsync();
				break;

			case (ushort)GlobalDefine.Application_toMain:
				// Does nothing when the current scene is already "BrowserSceneugui".
				if (!curScene.name.Equals("BrowserSceneugui"))
				{
					nextScene = new SceneBean("BrowserSceneugui", SceneType.inbulid);
					LoadSceneAsync();
				}
				break;
			case (ushort)GlobalDefine.Application_systemSetting:

				// Only Android and iOS open network settings; other platforms ignore the message.
				switch (Application.platform)
				{
					case RuntimePlatform.Android:
						AndroidHelper.OpenNetSetting();
						break;
					case RuntimePlatform.IPhonePlayer:
						IOSHelper.OpenNetSetting();
						break;
					default:
						break;
				}
				break;
			default:
				break;
		}
		return true;
	}

	public override void LoadSceneAsync()
	{
		if (isloading)
		{
			Debug.LogWarning("_LoadSceneAsync");
			return;
		}

		// Listeners get the target scene before any teardown starts.
		SendMsg(new ObjectMessage((ushort)GlobalDefine.Scene_beforeloadScene, nextScene));
		StartCoroutine(_LoadSceneAsync());
	}

	public void closeSystemUi()
	{
		// Goes full screen and hides both Android bars, or the iOS status bar; other platforms
		// only change fullScreen.
		Screen.fullScreen = true;
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
				AndroidHelper.SwitchSystemStateBar(AndroidBarStates.Hidden);
				AndroidHelper.SwitchSystemNavigationBar(AndroidBarStates.Hidden);
				break;

			case RuntimePlatform.IPhonePlayer:
				IOSHelper.ShowStatusBar(false);
				break;

			default:
				break;
		}
	}

	public void showSystemUi()
	{
		// Reverses closeSystemUi. Android gets a translucent status bar over the content and a
		// visible navigation bar.
		Screen.fullScreen = false;
		switch (Application.platform)
		{
			case RuntimePlatform.Android:
				AndroidHelper.SwitchSystemStateBar(AndroidBarStates.TranslucentOverContent);
				AndroidHelper.SwitchSystemNavigationBar(AndroidBarStates.Visible);
				break;

			case RuntimePlatform.IPhonePlayer:
				IOSHelper.ShowStatusBar(true);
				break;

			default:
				break;
		}
	}

	private IEnumerator _LoadSceneAsync()
	{
		isloading = true;
		SendMsg(new MessageBase(SceneMsgID.changeExtendScene));//当前场景离开 (Main/Browser/Extend)
		SendMsg(new MessageBase(SceneMsgID.exitExtendScene));
		// Destruction starts half a second of scaled time after the exit messages.
		yield return new WaitForSeconds(0.5f);
		var objArr = SceneManager.GetActiveScene().GetRootGameObjects();
		foreach (var obj in objArr)
		{
			// A root object survives only if it or a child has an InstanceMonoBehavior, or if it
			// has any hideFlags set. Every other root object is deactivated and destroyed
			// immediately.
			if (obj.GetComponentInChildren<InstanceMonoBehavior>() == null && obj.hideFlags == HideFlags.None)
			{
				obj.SetActive(false);
				GameObject.DestroyImmediate(obj);
			}
		}
		yield return new WaitForEndOfFrame();
		SendMsg(new MessageBase((ushort)GlobalDefine.Scene_afterloadScene));

		//异步加载场景
		switch (nextScene.type)
		{
			case SceneType.inbulid:
				// Additive mode keeps the surviving objects and the current scene loaded until the
				// unload below.
				AsyncOperation inao = SceneManager.LoadSceneAsync(nextScene.name, LoadSceneMode.Additive);
				yield return inao;
				break;

			case SceneType.extend:
				// Every extend scene loads the shared "ExtendScene"; nextScene.name is not used to
				// load in this case.
				AsyncOperation exao = SceneManager.LoadSceneAsync("ExtendScene", LoadSceneMode.Additive);
				yield return exao;
				break;

			default:
				break;
		}

		//状态栏，底栏
		if (nextScene.isShowSystemUi)
		{
			showSystemUi();
		}
		else
		{
			closeSystemUi();
		}

		yield return null;

		//卸载当前场景
		if (SceneManager.GetSceneByName(curScene.name).IsValid())
		{
			AsyncOperation unloadao = SceneManager.UnloadSceneAsync(curScene.name);
			yield return unloadao;
		}
		Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(0.1f);
		ChangeScreenOrientation();
		// curScene changes only after the unload and the short wait, and only then are new loads
		// accepted.
		curScene = nextScene;
		isloading = false;
	}

	public override int MessagePriority()
	{
		return 1000;
	}

	public void OpenPacketScene(PacketResConfig packetconfig)
	{
		// A null config is logged and ignored, and nextScene is left unchanged.
		if (packetconfig == null)
		{
			UnityEngine.Debug.LogError("This packetconfig is null");
			return;
		}
		string targetpacketid = packetconfig.packetid;

		// Sends the packet id and Application_opensubapp to the loading module. The opensubapp
		// case above loads nextScene.
		SendMsg(new OrderMessage((ushort)GlobalDefine.Loading_loadscene, targetpacketid, new ushort[] { (ushort)GlobalDefine.Application_opensubapp }));

		// A packet scene is an extend scene: full screen without system bars, landscape-right,
		// named by the packet's scenetemplate and tagged with the packet id as fid.
		nextScene = new SceneBean();
		nextScene.type = SceneType.extend;
		nextScene.isShowSystemUi = false;
		nextScene.screenOrientation = ScreenOrientation.LandscapeRight;
		nextScene.name = packetconfig.scenetemplate;
		nextScene.fid = targetpacketid;
	}
}
