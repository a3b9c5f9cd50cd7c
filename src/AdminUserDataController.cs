/*
 * Keeps the admin account as state driven by bus messages. Init restores the last stored user
 * queried with 0, save builds and stores a fixed "admin" user, clear drops it, and getdata hands
 * the current bean to the caller's callback. The only-Wi-Fi flag is kept in PlayerPrefs under the
 * user's unionid plus "ONLYWIFI" and reads as 1 when unset. The direct message and system-config
 * changes both rewrite it. Config_changeSystemConfig is subscribed after a save and unsubscribed
 * on clear, so config changes only reach curUserBean while a user is active.
 */
using UnityEngine;
using ObdaZa;

/// <summary>离线UI应用账户信息数据处理模块</summary>
public class AdminUserDataController: DataControllerBase
{
	/// <summary>
	/// Holds curUserBean under the name "userbean". It is created by init or save and set to null
	/// on clear.
	/// </summary>
	private DataBase data;
	private UserInfoBean curUserBean;

	private void Awake()
	{
		//注册消息处理
		msgids = new ushort[] { (ushort)GlobalDefine.User_init,(ushort)GlobalDefine.User_save, (ushort)GlobalDefine.User_clear
								,(ushort)GlobalDefine.User_other, (ushort)GlobalDefine.User_load,(ushort)GlobalDefine.User_getdata
							,(ushort)GlobalDefine.User_onlywifi};
		RegisterSelf(this, msgids);
		ConvertInstance();
	}

	public override bool HandleMessage(MessageBase msg)
	{
		switch (msg.msgID)
		{
			case (ushort)GlobalDefine.User_init:
				initUserInfo();
				break;

			case (ushort)GlobalDefine.User_save:
				saveUserInfo();
				// Subscribing only after saveUserInfo has built curUserBean means the config
				// handler below always has a bean to write into.
				RegisterSelf(this, new ushort[] { (ushort)GlobalDefine.Config_changeSystemConfig });
				// Sends the user type to the network layer as a header value; for this account it
				// is 0.
				SendMsg(new ContextMessage((ushort)GlobalDefine.Network_setHeaderContent, new IntegerMessage((ushort)GlobalDefine.KeyID_userType, curUserBean.type)));
				break;

			case (ushort)GlobalDefine.User_clear:
				clearCurUserInfo();
				UnRegisterSelf(this, new ushort[] { (ushort)GlobalDefine.Config_changeSystemConfig });
				break;

			case (ushort)GlobalDefine.User_other:
				break;

			case (ushort)GlobalDefine.User_getdata:
				EventMessage eventMsg = msg as EventMessage;
				// Puts the current bean in the first slot of the caller's array and returns the
				// array through the callback.
				eventMsg.datas[0] = data.Value;
				eventMsg.callback(eventMsg.datas);
				break;

			case (ushort)GlobalDefine.User_onlywifi:
				StringMessage swimssage = msg as StringMessage;
				string strisonleywifi = swimssage.value;
				curUserBean.isonlywifi = System.Convert.ToInt32(strisonleywifi);
				//跟个人领域相关
				PlayerPrefs.SetInt(curUserBean.unionid + "ONLYWIFI", curUserBean.isonlywifi);
				break;

			case (ushort)GlobalDefine.Config_changeSystemConfig:
				ObjectMessage cObjmsg = msg as ObjectMessage;
				PlayerPrefsBean cPre = cObjmsg.value as PlayerPrefsBean;
				Debug.LogWarning("SystemConfigDataSwitch");
				// Only the "OnlyWiFiDown" key is applied; other keys are logged and ignored.
				if (cPre.Key.Equals("OnlyWiFiDown"))
				{
					curUserBean.isonlywifi = cPre.IntValue;
					Debug.LogWarning("isonleywifi  setting = " + curUserBean.unionid + "ONLYWIFI");
					PlayerPrefs.SetInt(curUserBean.unionid + "ONLYWIFI", curUserBean.isonlywifi);
				}
				break;
			default:
				break;
		}
		return true;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void initUserInfo()
	{
		// Passes 0, the same value saveUserInfo stores as type.
		curUserBean = DBHelper.GetLastUser(0);
		if (curUserBean != null)
		{
			curUserBean.isonlywifi = PlayerPrefs.GetInt(curUserBean.unionid + "ONLYWIFI", 1);
			data = new DataBase("userbean", curUserBean);
			SendMsg(new ObjectMessage((ushort)GlobalDefine.User_saveSuccess, curUserBean));
		}
	}

	private void saveUserInfo()
	{
		Debug.Log("saveUserinfo admin");
		curUserBean = new UserInfoBean();
		curUserBean.unionid = "admin";
		curUserBean.lastuser = 1;
		curUserBean.type = 0;
        // The key works out to "adminONLYWIFI", so the admin's flag survives clear and save
        // cycles.
        curUserBean.isonlywifi = PlayerPrefs.GetInt(curUserBean.unionid + "ONLYWIFI", 1);
        DBHelper.CreateUserinfo(curUserBean);
		// Updates the existing wrapper in place instead of replacing it.
		if (data != null)
		{
			data.Value = curUserBean;
		}
		else
		{
			data = new DataBase("userbean", curUserBean);
			Debug.Log("saveUserinfo curUserBean");
		}
		Debug.Log("saveUserinfo admin");
	}

	public void clearCurUserInfo()
	{
		UserInfoBean Bean = data.Value as UserInfoBean;
		data.Value = null;
		data = null;
	}
}
