/// <summary>
/// Lua bindings for Proxy, the base of UIList and UITabs: a Lua panel sets its own handlers with
/// setProxy(self, name, function).
/// </summary>
public class ProxyWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(Proxy), typeof(EventSender), null);
		L.RegFunction("setProxy", setProxy);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int setProxy(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 4);
			Proxy obj = (Proxy)LuaInterface.ToLua.CheckObject(L, 1, typeof(Proxy));
			LuaInterface.LuaTable arg0 = LuaInterface.ToLua.CheckLuaTable(L, 2);
			string arg1 = LuaInterface.ToLua.CheckString(L, 3);
			LuaInterface.LuaFunction arg2 = LuaInterface.ToLua.CheckLuaFunction(L, 4);
			obj.setProxy(arg0, arg1, arg2);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
