/*
 * Exposes JalnetoSDK to Lua through ToLua. Register opens a Lua class table, binds each Lua name
 * to a static wrapper, then closes it, so it must run on a LuaState before scripts use these
 * names. Each wrapper checks the exact argument count, converts stack values to C# types, forwards
 * the call and returns how many results it pushed. Exceptions become Lua errors instead of
 * crossing the native boundary.
 */
using System;
using LuaInterface;

public class JalnetoSDKWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Giving MonoBehaviour as the base lets Lua resolve inherited members; every RegFunction
		// call must sit between BeginClass and EndClass.
		L.BeginClass(typeof(JalnetoSDK), typeof(UnityEngine.MonoBehaviour));
		L.RegFunction("Init", Init);
		L.RegFunction("initSDK", initSDK);
		L.RegFunction("Login", Login);
		L.RegFunction("enterGame", enterGame);
		L.RegFunction("pay", pay);
		L.RegFunction("openCustomerService", openCustomerService);
		L.RegFunction("openWebview", openWebview);
		L.RegFunction("openPlatform", openPlatform);
		L.RegFunction("payOthers", payOthers);
		L.RegFunction("initSDKSuccess", initSDKSuccess);
		L.RegFunction("loginSuccess", loginSuccess);
		L.RegFunction("onLoginFailed", onLoginFailed);
		// __eq and __tostring are Lua metamethods, so == and tostring() on wrapped objects route
		// here.
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.EndClass();
	}

	/// <summary>
	/// Marks the method as callable from native Lua code, which ahead-of-time compiled platforms
	/// need for reverse callbacks.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Init(IntPtr L)
	{
		try
		{
			// Requires exactly a Lua function at index 1 and a table at index 2; a wrong count or
			// type raises a Lua error.
			ToLua.CheckArgsCount(L, 2);
			LuaFunction arg0 = ToLua.CheckLuaFunction(L, 1);
			LuaTable arg1 = ToLua.CheckLuaTable(L, 2);
			JalnetoSDK.Init(arg0, arg1);
			// Zero tells Lua that no results were pushed.
			return 0;
		}
		catch(Exception e)
		{
			// Converts the exception into a Lua error that the calling script receives.
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int initSDK(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			JalnetoSDK.initSDK();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Login(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			JalnetoSDK.Login();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int enterGame(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			// CheckObject rejects values that are not PlayerInfo, so the cast does not fail on a
			// wrong type.
			PlayerInfo arg0 = (PlayerInfo)ToLua.CheckObject<PlayerInfo>(L, 1);
			JalnetoSDK.enterGame(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int pay(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			OrederInfo arg0 = (OrederInfo)ToLua.CheckObject<OrederInfo>(L, 1);
			JalnetoSDK.pay(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int openCustomerService(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			PlayerInfo arg0 = (PlayerInfo)ToLua.CheckObject<PlayerInfo>(L, 1);
			JalnetoSDK.openCustomerService(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int openWebview(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			PlayerInfo arg0 = (PlayerInfo)ToLua.CheckObject<PlayerInfo>(L, 1);
			JalnetoSDK.openWebview(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int openPlatform(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			PlayerInfo arg0 = (PlayerInfo)ToLua.CheckObject<PlayerInfo>(L, 1);
			JalnetoSDK.openPlatform(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int payOthers(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			JalnetoSDK.payOthers();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int initSDKSuccess(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			// Instance methods take the object as the first argument, as in sdk:initSDKSuccess(),
			// so the count is 1 rather than 0.
			JalnetoSDK obj = (JalnetoSDK)ToLua.CheckObject<JalnetoSDK>(L, 1);
			obj.initSDKSuccess();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int loginSuccess(IntPtr L)
	{
		try
		{
			// Index 1 is the instance and index 2 the string forwarded to loginSuccess.
			ToLua.CheckArgsCount(L, 2);
			JalnetoSDK obj = (JalnetoSDK)ToLua.CheckObject<JalnetoSDK>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			obj.loginSuccess(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int onLoginFailed(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			JalnetoSDK obj = (JalnetoSDK)ToLua.CheckObject<JalnetoSDK>(L, 1);
			obj.onLoginFailed();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int op_Equality(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			// ToObject does no type check, so a value that is not a UnityEngine.Object makes this
			// cast throw, and the catch reports it to Lua.
			UnityEngine.Object arg0 = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)ToLua.ToObject(L, 2);
			// UnityEngine.Object's overloaded == treats a destroyed object as equal to null.
			bool o = arg0 == arg1;
			LuaDLL.lua_pushboolean(L, o);
			// One result, the boolean just pushed.
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
