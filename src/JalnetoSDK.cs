/*
 * Connects a channel SDK to both Lua and Android. Init stores a Lua function and table and makes
 * sure one jalnetoSDK object carrying this component exists and survives scene loads. The static
 * methods invoke static methods of a Java class by name, passing a JSON or query string where
 * there is one. The instance methods, found by the object's name, forward each event to the stored
 * function with the table as first argument and the event name second. Init must run before any
 * event arrives, because callbackFunction starts as null.
 */
using UnityEngine;
using LuaInterface;

/// <summary>
/// Jalneto channel SDK: calls go to the Android side, whose answers come back through SendMessage
/// to the jalnetoSDK object and on to the Lua callback.
/// </summary>
public class JalnetoSDK : MonoBehaviour
{
	private static LuaTable callbackTable;
	private static GameObject thisGo = null;
	private static LuaFunction callbackFunction = null;

	public static void Init(LuaFunction lf, LuaTable lt)
	{
		callbackFunction = lf;
		callbackTable = lt;
		// An object left by an earlier Init is reused, so calling Init again only replaces the
		// callback and table and never adds a second component.
		thisGo = GameObject.Find("jalnetoSDK");
		if (thisGo == null)
		{
			Debug.Log("init JalnetoSDK");
			thisGo = new GameObject("jalnetoSDK");
			thisGo.AddComponent<JalnetoSDK>();
			DontDestroyOnLoad(thisGo);
		}
	}

	public void initSDKSuccess()
	{
		callbackFunction.Call(callbackTable, "initSDKSuccess");
	}

	public void loginSuccess(string info)
	{
		callbackFunction.Call(callbackTable, "loginSuccess", info);
	}

	public void onLoginFailed()
	{
		callbackFunction.Call(callbackTable, "onLoginFailed");
	}

	static void CallAndroid(string method, params object[] args)
	{
		AndroidJavaObject jo = new AndroidJavaObject("com.orange.shdgr.JalnetoSDK");
		jo.CallStatic(method, args);
	}

	public static void initSDK()
	{
		CallAndroid("initSDK");
	}

	public static void Login()
	{
		CallAndroid("login");
	}

	public static void enterGame(PlayerInfo info)
	{
		CallAndroid("enterGame", info.getStr());
	}

	public static void pay(OrederInfo info)
	{
		CallAndroid("pay", info.getStr());
	}

	public static void openCustomerService(PlayerInfo info)
	{
		CallAndroid("openCustomerService", info.csStr());
	}

	public static void openWebview(PlayerInfo info)
	{
		CallAndroid("openWebview", info.getStr());
	}

	public static void openPlatform(PlayerInfo info)
	{
		CallAndroid("openPlatform", info.getStr());
	}

	public static void payOthers()
	{
		CallAndroid("payOthers");
	}
}
