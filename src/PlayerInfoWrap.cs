/// <summary>
/// Exposes PlayerInfo to Lua through tolua in the same way as the order wrapper. Register opens a
/// class table with object as its base and binds a zero-argument New, two string-returning methods
/// (getStr and csStr), __tostring, and getter/setter pairs for six string fields, all between
/// BeginClass and EndClass. Each callback reads the Lua stack, forwards to the PlayerInfo instance,
/// pushes a result or nothing, and returns the count of pushed values. Method bindings check both
/// the argument count and the object type. Field accessors only cast what ToObject returns, so
/// their failures surface as exceptions that the catch blocks turn into Lua errors carrying a
/// nil-index message.
/// </summary>
public class PlayerInfoWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(PlayerInfo), typeof(object), null);
		// getStr and csStr are separate C# methods bound under their own names, so Lua can call
		// either one.
		L.RegFunction("getStr", new LuaInterface.LuaCSFunction(getStr));
		L.RegFunction("csStr", new LuaInterface.LuaCSFunction(csStr));
		L.RegFunction("New", new LuaInterface.LuaCSFunction(_CreatePlayerInfo));
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaInterface.ToLua.op_ToString));
		// Each RegVar pairs a getter with a setter; leaving out the setter would make the field
		// read-only from Lua.
		L.RegVar("roleId", new LuaInterface.LuaCSFunction(get_roleId), new LuaInterface.LuaCSFunction(set_roleId));
		L.RegVar("roleName", new LuaInterface.LuaCSFunction(get_roleName), new LuaInterface.LuaCSFunction(set_roleName));
		L.RegVar("roleLevel", new LuaInterface.LuaCSFunction(get_roleLevel), new LuaInterface.LuaCSFunction(set_roleLevel));
		L.RegVar("serverCode", new LuaInterface.LuaCSFunction(get_serverCode), new LuaInterface.LuaCSFunction(set_serverCode));
		L.RegVar("serverName", new LuaInterface.LuaCSFunction(get_serverName), new LuaInterface.LuaCSFunction(set_serverName));
		// vipLevel, like roleLevel, is a string field, so Lua code comparing it to a number needs
		// tonumber.
		L.RegVar("vipLevel", new LuaInterface.LuaCSFunction(get_vipLevel), new LuaInterface.LuaCSFunction(set_vipLevel));
		L.EndClass();
	}
	
	/// <summary>
	/// Bound as PlayerInfo.New. Any argument count other than zero takes the else branch and raises
	/// a Lua error naming the ctor.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int _CreatePlayerInfo(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				PlayerInfo obj = new PlayerInfo();
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				// luaL_throw's result is returned directly, so this branch pushes no object.
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: PlayerInfo.New");
			}
		}
		catch(System.Exception e)
		{
			// Exceptions thrown while constructing or pushing the object are converted here rather
			// than escaping the native callback.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Expects exactly one argument, the instance from info:getStr(). A call with a dot and no self
	/// fails CheckArgsCount.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int getStr(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			PlayerInfo obj = (PlayerInfo)LuaInterface.ToLua.CheckObject<PlayerInfo>(L, 1);
			string o = obj.getStr();
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Same checks as getStr, but forwards to csStr. The two differ only in which C# method
	/// produces the pushed string.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int csStr(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			PlayerInfo obj = (PlayerInfo)LuaInterface.ToLua.CheckObject<PlayerInfo>(L, 1);
			string o = obj.csStr();
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Field getter: slot 1 holds the object, which is cast without a prior type check. A nil
	/// object throws on the field read, and a foreign type throws at the cast.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_roleId(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			PlayerInfo obj = (PlayerInfo)o;
			string ret = obj.roleId;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			// o is null when slot 1 yielded nothing, and it is passed with the nil-index text so
			// the error can describe that case.
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index roleId on a nil value");
		}
	}

	/// <summary>
	/// The remaining getters repeat this shape, differing only in the field read and the name in
	/// the error text.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_roleName(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			PlayerInfo obj = (PlayerInfo)o;
			string ret = obj.roleName;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index roleName on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_roleLevel(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			PlayerInfo obj = (PlayerInfo)o;
			string ret = obj.roleLevel;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index roleLevel on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_serverCode(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			PlayerInfo obj = (PlayerInfo)o;
			string ret = obj.serverCode;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index serverCode on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_serverName(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			PlayerInfo obj = (PlayerInfo)o;
			string ret = obj.serverName;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index serverName on a nil value");
		}
	}

	/// <summary>
	/// Last getter. Like the others, it returns 1 after pushing the field's string.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_vipLevel(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			PlayerInfo obj = (PlayerInfo)o;
			string ret = obj.vipLevel;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index vipLevel on a nil value");
		}
	}

	/// <summary>
	/// Setter: object in slot 1, new value in slot 2. CheckString runs before the assignment, so a
	/// rejected value never reaches the field.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_roleId(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			PlayerInfo obj = (PlayerInfo)o;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.roleId = arg0;
			// Returns 0 because assignments push no results.
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index roleId on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_roleName(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			PlayerInfo obj = (PlayerInfo)o;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.roleName = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index roleName on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_roleLevel(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			PlayerInfo obj = (PlayerInfo)o;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.roleLevel = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index roleLevel on a nil value");
		}
	}

	/// <summary>
	/// serverCode is assigned as a string, so any numeric value from Lua must pass CheckString
	/// first.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_serverCode(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			PlayerInfo obj = (PlayerInfo)o;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.serverCode = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index serverCode on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_serverName(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			PlayerInfo obj = (PlayerInfo)o;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.serverName = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index serverName on a nil value");
		}
	}

	/// <summary>
	/// Last setter; it keeps the same lookup, check, then assign order as the others.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_vipLevel(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			PlayerInfo obj = (PlayerInfo)o;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.vipLevel = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			// A failing setter reports the same nil-index message as its getter, so the message
			// alone does not show whether a read or a write failed.
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index vipLevel on a nil value");
		}
	}
}
