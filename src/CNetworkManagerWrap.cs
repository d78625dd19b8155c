/// <summary>
/// Lua bindings for CNetworkManager; scripts reach the single instance as CNetworkManager.Inst,
/// which luaMain keeps as networkMgr, and call it with colon syntax.
/// </summary>
public class CNetworkManagerWrap
{
	/// <summary>
	/// Binds CNetworkManager the same way ByteBufferWrap binds ByteBuffer: functions are called
	/// with colon syntax on the instance, which Lua obtains through Inst.
	/// </summary>
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(CNetworkManager), typeof(System.Object), null);
		L.RegFunction("Init", Init);
		L.RegFunction("IsConnected", IsConnected);
		L.RegFunction("SendConect", SendConect);
		L.RegFunction("SendReconnect", SendReconnect);
		L.RegFunction("SendMessage", SendMessage);
		L.RegFunction("AddEvent", AddEvent);
		L.RegFunction("CloseConnect", CloseConnect);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// Inst is bound with a getter and no setter, so Lua can read it but this binding gives no
		// way to assign it.
		L.RegVar("Inst", get_Inst, null);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int Init(System.IntPtr L)
	{
		try
		{
			// networkMgr:Init() passes only the instance; any extra argument raises a Lua error.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			CNetworkManager obj = (CNetworkManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(CNetworkManager));
			obj.Init();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int IsConnected(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			CNetworkManager obj = (CNetworkManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(CNetworkManager));
			bool o = obj.IsConnected();
			// The C# bool becomes a Lua true or false.
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int SendConect(System.IntPtr L)
	{
		try
		{
			// networkMgr:SendConect(host, port) gives three arguments: the instance, a string and
			// a number.
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			CNetworkManager obj = (CNetworkManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(CNetworkManager));
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			// The port arrives as a double and is truncated to int, so 8080.9 becomes 8080.
			int arg1 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			obj.SendConect(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int SendReconnect(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			CNetworkManager obj = (CNetworkManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(CNetworkManager));
			obj.SendReconnect();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int SendMessage(System.IntPtr L)
	{
		try
		{
			// Sends a buffer that Lua built with ByteBuffer.New and the Write calls.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			CNetworkManager obj = (CNetworkManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(CNetworkManager));
			// Raises a Lua error unless argument 2 is a ByteBuffer, so a Lua table or string
			// cannot be sent.
			ByteBuffer arg0 = (ByteBuffer)LuaInterface.ToLua.CheckObject(L, 2, typeof(ByteBuffer));
			obj.SendMessage(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int AddEvent(System.IntPtr L)
	{
		try
		{
			// networkMgr:AddEvent(id, buffer): a numeric id, truncated to int, paired with a
			// ByteBuffer.
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			CNetworkManager obj = (CNetworkManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(CNetworkManager));
			int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			ByteBuffer arg1 = (ByteBuffer)LuaInterface.ToLua.CheckObject(L, 3, typeof(ByteBuffer));
			obj.AddEvent(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int CloseConnect(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			CNetworkManager obj = (CNetworkManager)LuaInterface.ToLua.CheckObject(L, 1, typeof(CNetworkManager));
			obj.CloseConnect();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_Inst(System.IntPtr L)
	{
		try
		{
			// Pushes whatever CNetworkManager.Inst holds at the moment of each read.
			LuaInterface.ToLua.PushObject(L, CNetworkManager.Inst);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
