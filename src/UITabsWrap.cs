/// <summary>
/// Exposes UITabs to Lua through tolua, with base type Proxy: two selection methods, equality and
/// string metamethods, and a tabs field that holds a UITab array. Each callback checks or reads its
/// arguments from the Lua stack, calls the matching UITabs member and turns any exception into a
/// Lua error.
/// </summary>
public class UITabsWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(UITabs), typeof(Proxy), null);
		L.RegFunction("selectTab", selectTab);
		L.RegFunction("select", select);
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.RegVar("tabs", get_tabs, set_tabs);
		L.EndClass();
	}

	/// <summary>
	/// selectTab takes the receiver and a UITab instance, so it needs exactly two arguments.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int selectTab(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UITabs obj = (UITabs)LuaInterface.ToLua.CheckObject(L, 1, typeof(UITabs));
			UITab arg0 = (UITab)LuaInterface.ToLua.CheckObject(L, 2, typeof(UITab));
			obj.selectTab(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int select(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UITabs obj = (UITabs)LuaInterface.ToLua.CheckObject(L, 1, typeof(UITabs));
			// select takes a numeric index instead; luaL_checknumber yields a double and the int
			// cast truncates toward zero, so 2.7 becomes 2 and -0.5 becomes 0.
			int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.select(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int op_Equality(System.IntPtr L)
	{
		try
		{
			// Uses the same Unity equality as UITab's __eq; operands that are not
			// UnityEngine.Object values throw at the cast.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object arg0 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			bool o = arg0 == arg1;
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_tabs(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			UITabs obj = (UITabs)o;
			UITab[] ret = obj.tabs;
			// The array is pushed as one Lua value, so the getter reports a single result.
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index tabs on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_tabs(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			UITabs obj = (UITabs)o;
			// CheckObjectArray reads slot 2 as a UITab array, which then replaces the whole tabs
			// field.
			UITab[] arg0 = LuaInterface.ToLua.CheckObjectArray<UITab>(L, 2);
			obj.tabs = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index tabs on a nil value");
		}
	}
}
