/// <summary>
/// Gives Lua a UniClipboard class with a New constructor and SetText and GetText, which bind to
/// static methods. Because those two need no instance, Lua calls them on the class itself.
/// </summary>
public class UniClipboardWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(UniClipboard), typeof(System.Object), null);
		L.RegFunction("SetText", SetText);
		L.RegFunction("GetText", GetText);
		L.RegFunction("New", _CreateUniClipboard);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateUniClipboard(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			// The constructor takes no arguments; any argument count above zero raises an error
			// naming UniClipboard.New instead of building an object.
			if (count == 0)
			{
				UniClipboard obj = new UniClipboard();
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: UniClipboard.New");
			}
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int SetText(System.IntPtr L)
	{
		try
		{
			// SetText requires exactly one argument, the string, because there is no receiver
			// slot.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			UniClipboard.SetText(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetText(System.IntPtr L)
	{
		try
		{
			// GetText requires zero arguments and pushes the returned string as its only result.
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			string o = UniClipboard.GetText();
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
