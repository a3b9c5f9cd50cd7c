/*
 * Manages the guest account through bus messages, like the admin controller but with guest message
 * ids, type 1 and unionid "guest". Saving a guest points ExtConfig.WEBVIEWURL at the bucket's free
 * shop page. The previous URL is kept in url so that clear can restore it. Saving also queues a
 * texture download of the user's head image. That download reports back through User_guestheadimg,
 * which stores the texture on curUserBean.
 */
using UnityEngine;
using ObdaZa;

/// <summary>离线UI应用账户信息数据处理模块</summary>
public class GuestUserDataController : DataControllerBase
{
	private DataBase data;
	private UserInfoBean curUserBean;
	/// <summary>
	/// The WEBVIEWURL in effect before the last guest save; it stays empty until the first save.
	/// </summary>
	private string url = string.Empty;

	private void Awake()
	{
		//注册消息处理
		msgids = new ushort[] { (ushort)GlobalDefine.User_guestinit,(ushort)GlobalDefine.User_guestsave
							,(ushort)GlobalDefine.User_guestclear,(ushort)GlobalDefine.User_guestother, (ushort)GlobalDefine.User_guestload
								,(ushort)GlobalDefine.User_guestgetdata,(ushort)GlobalDefine.User_guestonlywifi
								,(ushort)GlobalDefine.User_guestheadimg};
		RegisterSelf(this, msgids);
		ConvertInstance();
	}

	public override bool HandleMessage(MessageBase msg)
	{
		switch (msg.msgID)
		{
			case (ushort)GlobalDefine.User_guestinit:
				initUserInfo();
				break;

			case (ushort)GlobalDefine.User_guestsave:
				saveUserInfo();
				// The current URL is captured before it is overwritten.
				url = ExtConfig.WEBVIEWURL;
				ExtConfig.WEBVIEWURL = ExtConfig.BUCKETROOTURL + "free/shop/index.html";
				RegisterSelf(this, new ushort[] { (ushort)GlobalDefine.Config_changeSystemConfig });
				// Sends the guest user type, 1, to the network layer as a header value.
				SendMsg(new ContextMessage((ushort)GlobalDefine.Network_setHeaderContent, new IntegerMessage((ushort)GlobalDefine.KeyID_userType, curUserBean.type)));
				break;

			case (ushort)GlobalDefine.User_guestclear:
				clearCurUserInfo();
				ExtConfig.WEBVIEWURL = url;
				Debug.Log("ExtConfig.WEBVIEWURL = " + ExtConfig.WEBVIEWURL);
				UnRegisterSelf(this, new ushort[] { (ushort)GlobalDefine.Config_changeSystemConfig });
				break;

			case (ushort)GlobalDefine.User_guestother:
				break;

			case (ushort)GlobalDefine.User_guestgetdata:
				EventMessage eventMsg = msg as EventMessage;
				// Puts the current bean in the first slot of the caller's array and returns the
				// array through the callback.
				eventMsg.datas[0] = data.Value;
				eventMsg.callback(eventMsg.datas);
				break;

			case (ushort)GlobalDefine.User_guestonlywifi:
				StringMessage swimssage = msg as StringMessage;
				string strisonleywifi = swimssage.value;
				curUserBean.isonlywifi = System.Convert.ToInt32(strisonleywifi);
				Debug.LogWarning("isonleywifi  setting = " + strisonleywifi);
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

			case (ushort)GlobalDefine.User_guestheadimg:
				ObjectMessage seccmsg = msg as ObjectMessage;
				ResloadInfo info = seccmsg.value as ResloadInfo;
				// Only infos whose Tag contains "@userhead" are taken, which matches the tag set
				// in CreateUserConfigdataOrder.
				if (info.Tag.Contains("@userhead"))
				{
					curUserBean.headImgTexture = info.data as Texture2D;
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
		// Passes 1, the same value saveUserInfo stores as type.
		curUserBean = DBHelper.GetLastUser(1);
		if (curUserBean != null)
		{
			curUserBean.isonlywifi = PlayerPrefs.GetInt(curUserBean.unionid + "ONLYWIFI", 1);
			data = new DataBase("userbean", curUserBean);
			SendMsg(new ObjectMessage((ushort)GlobalDefine.User_saveSuccess, curUserBean));
		}
	}

	private void saveUserInfo()
	{
        Debug.Log("saveUserinfo guestinfo");
		curUserBean = new UserInfoBean();
		curUserBean.unionid = "guest";
		curUserBean.lastuser = 1;
		curUserBean.type = 1;
        // The key works out to "guestONLYWIFI" and reads as 1 when unset.
        curUserBean.isonlywifi = PlayerPrefs.GetInt(curUserBean.unionid + "ONLYWIFI", 1);
        DBHelper.CreateUserinfo(curUserBean);
		if (data != null)
		{
			data.Value = curUserBean;
		}
		else
		{
			data = new DataBase("userbean", curUserBean);
		}
		Debug.Log("saveUserinfo guestinfo");
		// Runs last, once curUserBean is the new guest bean that the head-image handler writes
		// into.
		CreateUserConfigdataOrder(curUserBean);
	}

	public void clearCurUserInfo()
	{
		UserInfoBean Bean = data.Value as UserInfoBean;
		data.Value = null;
		data = null;
	}

	private StreamDataOrder CreateUserConfigdataOrder(UserInfoBean bean)
	{
		Debug.Log("CreateUserConfigdataOrder");
		StreamDataOrder order = new StreamDataOrder();
		// The CreatorID is this GameObject's name followed by "@icon".
		order.CreatorID = this.gameObject.name + "@icon";
		ResloadInfo info = new ResloadInfo();
		info.type = InfoType.TextureInfo;
		info.taskType = TaskType.StreamDataTask;
		info.url = bean.headimgurl;
		// Appending keeps any existing tag text and adds "@userhead".
		info.Tag += "@userhead";
		order.needhandleRes.Add(info);
		order.autoAssignTask = true;
		order.autoStartTask = true;
		// Updates for this order are sent to both the head-image handler and
		// AinmeGeneral_PlayAnime.
		order.updateOrderTargetMsgID.Add((ushort)GlobalDefine.User_guestheadimg);
		order.updateOrderTargetMsgID.Add((ushort)GlobalDefine.AinmeGeneral_PlayAnime);
		ObjectMessage msg = new ObjectMessage((ushort)GlobalDefine.DownLoad_startload, order);
		SendMsg(msg);
		return order;
	}
}
