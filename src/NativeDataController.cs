/*
 * Turns the native network state, given as a numeric string, into the matching network message.
 */
using UnityEngine;
using ObdaZa;

/// <summary>原生开发数据控制单例</summary>
public class NativeDataController : DataControllerBase
{
	private void Awake()
	{
		name = "NativeDataController";
		ConvertInstance();
	}

	/// <summary>0没有可用网络 1wifi 2移动网络 3其他可用网络</summary>
	public void receiveNativeNetWorkState(string state)
	{
		// int.Parse throws on text that is not a number. Values outside 0 to 3 send nothing, and 3
		// is reported the same as Wi-Fi.
		switch (int.Parse(state))
		{
			case 0:
				SendMsg(new MessageBase((ushort)GlobalDefine.NetMessage_NetDisconnect));
				break;

			case 1:
				SendMsg(new MessageBase((ushort)GlobalDefine.NetMessage_WifiConnect));
				break;

			case 2:
				SendMsg(new MessageBase((ushort)GlobalDefine.NetMessage_MobileConnect));
				break;

			case 3:
				SendMsg(new MessageBase((ushort)GlobalDefine.NetMessage_WifiConnect));//其他可以用网
				break;

			default:
				break;
		}
	}
}
