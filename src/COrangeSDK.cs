using UnityEngine;
using LuaInterface;

using Object = System.Object;

/// <summary>
/// 橙光渠道包类
/// </summary>
#if COrange
    public class COrangeSDK : MonoBehaviour
{
	private static LuaTable callbackTable;
	private static GameObject thisGo = null;
	private static LuaFunction callbackFunction = null;

	public static void init(LuaFunction lf, LuaTable lt)
	{
		callbackFunction = lf;
		callbackTable = lt;
		thisGo = GameObject.Find("orangeSDK");
		if (thisGo == null)
		{
			Debug.Log("init OrangeSDK");
			thisGo = new GameObject("orangeSDK");
			thisGo.AddComponent<COrangeSDK>();
			DontDestroyOnLoad(thisGo);
		}
	}

	public void loginSuccess(string info)
	{
		callbackFunction.Call(callbackTable, "loginSuccess", info);
	}

	public void paySuccess(string info)
	{
		callbackFunction.Call(callbackTable, "paySuccess", info);
	}

	public void payFail(string info)
	{
		callbackFunction.Call(callbackTable, "payFail", info);
	}

	public static void login()
	{
	}

	public static void pay(string productId, string orderId, string extra)
	{
	}

	public static void SetRoleInfo(string roleId, string roleName, string roleLv, string vipLv, string serverId,string serverName)
	{
	}

    public static void payOthers()
	{
	}

	public static void openCustomerService()
	{
	}
	public static void openPlatform()
	{
	}

	public static void openWebview()
	{
	}
}
#endif
