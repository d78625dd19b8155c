/// <summary>
/// Exposes OrederInfo to Lua through tolua. Register opens a class table for the type with object
/// as its base, then binds a zero-argument New, the getStr method, __tostring, and a getter/setter
/// pair for each of four string fields. Every registration must sit between BeginClass and
/// EndClass. Each binding is a static callback that reads its arguments from the Lua stack, calls
/// into the C# object, pushes any result, and returns how many values it pushed. Exceptions are
/// caught and reported as Lua errors, so they do not unwind through the native Lua caller.
/// </summary>
public class OrederInfoWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(OrederInfo), typeof(object), null);
		L.RegFunction("getStr", new LuaInterface.LuaCSFunction(getStr));
		L.RegFunction("New", new LuaInterface.LuaCSFunction(_CreateOrederInfo));
		// __tostring is routed to the shared tolua helper rather than a callback in this class.
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaInterface.ToLua.op_ToString));
		// RegVar takes the getter first and the setter second, so Lua reads of info.cpOrderId call
		// get_cpOrderId and writes call set_cpOrderId.
		L.RegVar("cpOrderId", new LuaInterface.LuaCSFunction(get_cpOrderId), new LuaInterface.LuaCSFunction(set_cpOrderId));
		L.RegVar("productId", new LuaInterface.LuaCSFunction(get_productId), new LuaInterface.LuaCSFunction(set_productId));
		L.RegVar("roleLevel", new LuaInterface.LuaCSFunction(get_roleLevel), new LuaInterface.LuaCSFunction(set_roleLevel));
		L.RegVar("customize", new LuaInterface.LuaCSFunction(get_customize), new LuaInterface.LuaCSFunction(set_customize));
		L.EndClass();
	}
	
	/// <summary>
	/// Bound as OrederInfo.New. Only a call with no arguments builds an object, so
	/// OrederInfo.New(x) raises the ctor error instead of ignoring x.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateOrederInfo(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				OrederInfo obj = new OrederInfo();
				LuaInterface.ToLua.PushObject(L, obj);
				// Returns 1 because exactly one value, the new object, was pushed.
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: OrederInfo.New");
			}
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Called from Lua as info:getStr(), so self sits in slot 1. CheckArgsCount rejects extra
	/// arguments, and CheckObject verifies the type before the method runs.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int getStr(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			OrederInfo obj = (OrederInfo)LuaInterface.ToLua.CheckObject<OrederInfo>(L, 1);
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
	/// Lua passes the object in slot 1. Unlike getStr, this uses ToObject with no type check, so a
	/// null object fails on the field read and a wrong type fails at the cast; both land in the
	/// catch.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_cpOrderId(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			OrederInfo obj = (OrederInfo)o;
			string ret = obj.cpOrderId;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			// o is still null if slot 1 held nothing usable, and it is passed to the error helper
			// together with the nil-index text.
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index cpOrderId on a nil value");
		}
	}

	/// <summary>
	/// Same read path as get_cpOrderId, for productId.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_productId(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			OrederInfo obj = (OrederInfo)o;
			string ret = obj.productId;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index productId on a nil value");
		}
	}

	/// <summary>
	/// roleLevel is held as a string here, so it reaches Lua as a string, not a number.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_roleLevel(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			OrederInfo obj = (OrederInfo)o;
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
	static int get_customize(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			OrederInfo obj = (OrederInfo)o;
			string ret = obj.customize;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index customize on a nil value");
		}
	}

	/// <summary>
	/// Setters receive the object in slot 1 and the new value in slot 2. The value is read with
	/// CheckString before the assignment, so a failed check leaves the field unchanged.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_cpOrderId(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			OrederInfo obj = (OrederInfo)o;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.cpOrderId = arg0;
			// Returns 0 because a setter pushes nothing back to Lua.
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index cpOrderId on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_productId(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			OrederInfo obj = (OrederInfo)o;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.productId = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index productId on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_roleLevel(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			OrederInfo obj = (OrederInfo)o;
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
	/// Last of the four setters; it follows the same order of object lookup, value check, then
	/// assignment.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_customize(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			OrederInfo obj = (OrederInfo)o;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.customize = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index customize on a nil value");
		}
	}
}
