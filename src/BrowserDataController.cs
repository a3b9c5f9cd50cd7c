/*
 * Runs startup data setup. On Data_init it picks the SQLite managers, then queues the bundled JSON
 * configs from StreamingAssets as one text download order whose finish target is Config_load.
 * Config_load passes each loaded text to a parser chosen by resource name. It then enables the
 * reporter or turns logging off, and sends the login and activation messages. A PlayerPrefs flag
 * keyed by the app version plus "INITFINISH" marks first-run work as done for that version. While
 * the flag is unset, supportConfig.json is also loaded and the old database is merged. The
 * unzip-fail handler sets the flag; handleData deletes the flag of the previously stored version.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SimpleSQL;
using ObdaZa;
using LitJson;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

[RequireComponent(typeof(SimpleSQLManager))]
public class BrowserDataController : DataControllerBase
{
	/// <summary>
	/// Unzip messages are matched against its Packetid. After extconfig loads it is rebuilt with
	/// Packetid "browser".
	/// </summary>
	private AppDataBean bean;

	private void Awake()
	{
		//注册消息处理

		msgids = new ushort[] { (ushort)GlobalDefine.Data_init, (ushort)GlobalDefine.Config_load, (ushort)GlobalDefine.UnZip_unZipFinish
			,(ushort)GlobalDefine.UnZip_unZipFail, (ushort)GlobalDefine.Update_unZipFinish};
		bean = new AppDataBean();
		RegisterSelf(this, msgids);
		ConvertInstance();
        UnityEngine.Debug.Log("Application.version" + Application.version);
		lzma.persitentDataPath = Application.persistentDataPath;
		// A screen height of exactly 2436 sets Config.ISIPHONEX.
		if (Screen.currentResolution.height == 2436)
		{
			Config.ISIPHONEX = true;
		}
	}

	public void init()
	{
		string version = Application.version;
        UnityEngine.Debug.Log("init");
		//做数据库清理和数据迁移 如果版本没有变动就不用做数据清理
		initDataDB();

        SendMsg(new MessageBase((ushort)GlobalDefine.RecoverExtensionOrder));

        ResLoadOrder order = new ResLoadOrder();
		string extconfigpath = Path.Combine(Application.streamingAssetsPath, "extconfig.json");
		string httpconfigpath = Path.Combine(Application.streamingAssetsPath, "httpconfig.json");
		string errorstrpath = Path.Combine(Application.streamingAssetsPath, "errorstr.json");
		ResloadInfo extconfiginfo = new ResloadInfo();
		extconfiginfo.path = extconfigpath;
		extconfiginfo.resname = "extconfig";
		extconfiginfo.type = InfoType.TextInfo;

		ResloadInfo httpconfiginfo = new ResloadInfo();
		httpconfiginfo.path = httpconfigpath;
		httpconfiginfo.resname = "httpconfig";
		httpconfiginfo.type = InfoType.TextInfo;

		ResloadInfo errorstrinfo = new ResloadInfo();
		errorstrinfo.path = errorstrpath;
		errorstrinfo.resname = "errorstr";
		errorstrinfo.type = InfoType.TextInfo;
		// supportConfig joins the order only while this version's first-run flag is unset.
		if (PlayerPrefs.GetInt(version + "INITFINISH", 0) == 0)
		{
			string supportpath = Path.Combine(Application.streamingAssetsPath, "supportConfig.json");
			ResloadInfo supportinfo = new ResloadInfo();
			supportinfo.path = supportpath;
			supportinfo.resname = "supportConfig";
			supportinfo.type = InfoType.TextInfo;
			order.needhandleRes.Add(supportinfo);
		}

		order.needhandleRes.Add(extconfiginfo);
		order.needhandleRes.Add(httpconfiginfo);
		order.needhandleRes.Add(errorstrinfo);
		// The finished order comes back to this controller as Config_load, which is registered in
		// Awake.
		order.CreatorID = "BrowserApplicationData";
		order.autoStartTask = true;
		order.autoAssignTask = true;
		order.needsave = false;
		order.OrderFinishTargetMsgID.Add((ushort)GlobalDefine.Config_load);
		SendMsg(new ObjectMessage((ushort)GlobalDefine.DownLoad_startload, order));
	}

	public override bool HandleMessage(MessageBase msg)
	{
		switch (msg.msgID)
		{
			case (ushort)GlobalDefine.Data_init:
				init();
				break;
			case (ushort)GlobalDefine.Config_load:
				ObjectMessage omsg = msg as ObjectMessage;
				OrderBase com = omsg.value as OrderBase;
				List<InfoBase> list = com.needhandleRes;
				// Each entry is matched by resname together with the TextInfo type; entries with
				// other names are skipped.
				for (int i = 0; i < list.Count; i++)
				{
					ResloadInfo loadinfo = list[i] as ResloadInfo;
					if (loadinfo.resname == "supportConfig" && loadinfo.type == InfoType.TextInfo)
					{
							handleData(loadinfo.data as string);
					}
					else if (loadinfo.resname == "extconfig" && loadinfo.type == InfoType.TextInfo)
					{
							initExtConfig(loadinfo.data as string);
						// The bean is rebuilt after the ext config parse, so its Url comes from
						// Config.PlatformStreamingAssetPath("packets/").
						bean = new AppDataBean();
						bean.Packetid = "browser";
						string fullPath = "packets/";
						bean.Url = Config.PlatformStreamingAssetPath(fullPath);
						DataBase data = new DataBase("appdata", bean);
					}
					else if (loadinfo.resname == "httpconfig" && loadinfo.type == InfoType.TextInfo)
					{
							initHttpConfig(loadinfo.data as string);
					}
					else if (loadinfo.resname == "errorstr" && loadinfo.type == InfoType.TextInfo)
					{
							initErrorStrConfig(loadinfo.data as string);
					}
				}
				// A value of 1 opens the reporter; any other value turns off all Unity logging.
				if (ExtConfig.open_reporter == 1)
				{
					SendMsg(new MessageBase((ushort)GlobalDefine.Reporter_open));
				}
				else
				{
					Debug.unityLogger.logEnabled = false;
				}
				SendMsg(new MessageBase((ushort)GlobalDefine.Login_init));
				SendMsg(new MessageBase((ushort)GlobalDefine.Application_active));
				SendMsg(new MessageBase(18014));
				break;
			case (ushort)GlobalDefine.UnZip_unZipFinish:
				ObjectMessage unzipsucMsg = msg as ObjectMessage;
				OrderBase orderbase = unzipsucMsg.value as OrderBase;
				// Acts only when the order's CreatorID equals bean.Packetid, which is "browser"
				// once extconfig has loaded.
				if (orderbase.CreatorID.Equals(bean.Packetid))
				{
					UnityEngine.Debug.Log("dec");
				}
				break;
			case (ushort)GlobalDefine.UnZip_unZipFail:
				ObjectMessage unzipfailMsg = msg as ObjectMessage;
				OrderBase orderbase1 = unzipfailMsg.value as OrderBase;
				if (orderbase1.CreatorID.Equals(bean.Packetid))
				{
					Debug.Log("local");
					// An unzip failure for this packet marks this version's first run as done and
					// sends the same login and activation messages that Config_load sends.
					PlayerPrefs.SetInt(Application.version + "INITFINISH", 1);
					SendMsg(new MessageBase((ushort)GlobalDefine.Login_init));
					SendMsg(new MessageBase((ushort)GlobalDefine.Application_active));
				}
				break;
			case (ushort)GlobalDefine.Update_unZipFinish:
				ObjectMessage updunzipsucMsg = msg as ObjectMessage;
				OrderBase updorderbase = updunzipsucMsg.value as OrderBase;
				if (updorderbase.CreatorID.Equals(bean.Packetid))
				{
					Debug.Log("upd");
				}
				break;
			default:
				break;
		}
		return true;
	}

	private void initDataDB()
	{
		// The number of SimpleSQLManager components on this object decides the mode. With none,
		// DBHelper is left alone. With one, it becomes the current manager. With two or more, they
		// are split by workingName against ExtConfig.sqlversion.
		SimpleSQLManager[] dbManagers = GetComponents<SimpleSQLManager>();
		if (dbManagers.Length == 0)
		{
			return;
		}
		else if (dbManagers.Length < 2)
		{
			DBHelper.dbManager = dbManagers[0];
			return;
		}
		else
		{
			string version = ObdaZa.ExtConfig.sqlversion;
			string version1 = Application.version;
			for (int i = 0; i < dbManagers.Length; i++)
			{
				// Every manager whose workingName differs becomes olddbManager, so the last
				// mismatch wins. For example, names "1" and "2" with sqlversion "2" give old "1"
				// and current "2".
				if (!dbManagers[i].workingName.Equals(version))
				{
					DBHelper.olddbManager = dbManagers[i];
				}
				else
				{
					DBHelper.dbManager = dbManagers[i];
				}
			}
			// mergeDB runs only on a version's first run, but the old manager is closed on every
			// run.
			if (PlayerPrefs.GetInt(version1 + "INITFINISH", 0) == 0)
			{
				DBHelper.mergeDB();
			}
			DBHelper.olddbManager.Close();
		}
	}

	private void initExtConfig(string jsonstring)
	{
		JsonHelper.loadExtConfigJSON(jsonstring);
		// The update-check spans are copied into PlayerPrefs after parsing.
		PlayerPrefs.SetFloat("APP_CHECK_UPDATE_SPAN", ExtConfig.APP_CHECK_UPDATE_SPAN);
		PlayerPrefs.SetFloat("SUBAPP_CHECK_UPDATE_SPAN", ExtConfig.SUBAPP_CHECK_UPDATE_SPAN);
	}

	private void initHttpConfig(string jsonstring)
	{
		JsonHelper.loadHttpConfigJSON(jsonstring);
	}

	private void initErrorStrConfig(string jsonstring)
	{
		JsonHelper.loadErrorStrConfigJSON(jsonstring);
	}

	private void handleData(string jsonstring)
	{
		JsonData data = JsonMapper.ToObject(jsonstring);
        UnityEngine.Debug.Log("jsonstring = " + jsonstring);
		string platform = string.Empty;
		// The platform key is fixed to "android", so the JSON must contain android.bundle,
		// android.ver and android.build.
		platform = "android";

		PlayerPrefs.SetString("bundleid", (string)data[platform]["bundle"]);
		// Example: a stored version of "1.2.0" removes "1.2.0INITFINISH", and then the stored
		// version becomes the JSON's ver. "1.0.0" is used when no version is stored.
		string nowver = PlayerPrefs.GetString("version", "1.0.0");
        if (PlayerPrefs.HasKey(nowver + "INITFINISH"))
        {
			PlayerPrefs.DeleteKey(nowver + "INITFINISH");
        }
		PlayerPrefs.SetString("version", (string)data[platform]["ver"]);
		// build goes through ToString and int.Parse, so it may be a JSON number or a numeric
		// string.
		PlayerPrefs.SetInt("buildVersionCode", int.Parse((data[platform]["build"]).ToString()));
	}
}
