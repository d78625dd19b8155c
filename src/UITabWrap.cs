/// <summary>
/// Exposes UITab to Lua through tolua by binding its methods, two metamethods and five fields to
/// static callbacks that read their arguments from the Lua stack. Register must run on a LuaState
/// first: it opens a class table whose base type is EventSender, binds each callback by name, then
/// closes the table. Every callback returns how many values it left on the Lua stack. Each callback
/// also catches any exception and turns it into a Lua error, so the exception does not cross into
/// the native Lua runtime. Method callbacks check the argument count and the receiver's type, while
/// field accessors read the receiver without a type check and rely on the catch to report a nil
/// receiver.
/// </summary>
public class UITabWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Every registration between BeginClass and EndClass is attached to UITab's class table,
		// with EventSender given as its base type.
		L.BeginClass(typeof(UITab), typeof(EventSender), null);
		L.RegFunction("OnPointerClick", OnPointerClick);
		L.RegFunction("onSelect", onSelect);
		L.RegFunction("onDeselect", onDeselect);
		L.RegFunction("select", select);
		L.RegFunction("deselect", deselect);
		// __eq and __tostring are Lua metamethods, so == between two values and tostring() reach
		// these callbacks rather than named methods.
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// Each RegVar pairs a getter with a setter, so Lua reads and assigns tab.active and the
		// others as plain fields.
		L.RegVar("active", get_active, set_active);
		L.RegVar("inactive", get_inactive, set_inactive);
		L.RegVar("content", get_content, set_content);
		L.RegVar("tabs", get_tabs, set_tabs);
		L.RegVar("selected", get_selected, set_selected);
		L.EndClass();
	}

	/// <summary>
	/// Lua calls this as tab:OnPointerClick(eventData), so slot 1 holds the receiver and slot 2 the
	/// event data, and exactly two arguments are required.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int OnPointerClick(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UITab obj = (UITab)LuaInterface.ToLua.CheckObject(L, 1, typeof(UITab));
			UnityEngine.EventSystems.PointerEventData arg0 = (UnityEngine.EventSystems.PointerEventData)LuaInterface.ToLua.CheckObject(L, 2, typeof(UnityEngine.EventSystems.PointerEventData));
			obj.OnPointerClick(arg0);
			// Returns 0 because the C# call produces no Lua results.
			return 0;
		}
		catch (System.Exception e)
		{
			// toluaL_exception converts the caught exception into a Lua error for the calling
			// script.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// onSelect, onDeselect, select and deselect each take only the receiver, so any extra argument
	/// fails the count check before the UITab is touched.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int onSelect(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UITab obj = (UITab)LuaInterface.ToLua.CheckObject(L, 1, typeof(UITab));
			obj.onSelect();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int onDeselect(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UITab obj = (UITab)LuaInterface.ToLua.CheckObject(L, 1, typeof(UITab));
			obj.onDeselect();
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
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UITab obj = (UITab)LuaInterface.ToLua.CheckObject(L, 1, typeof(UITab));
			obj.select();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int deselect(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UITab obj = (UITab)LuaInterface.ToLua.CheckObject(L, 1, typeof(UITab));
			obj.deselect();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Uses UnityEngine.Object's overloaded ==, so Unity's equality rules apply rather than plain
	/// reference comparison; an operand that is not a UnityEngine.Object makes the cast throw, and
	/// the catch turns that into a Lua error.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int op_Equality(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object arg0 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			bool o = arg0 == arg1;
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			// Returns 1 for the single boolean pushed.
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Getters read slot 1 with ToObject, which does no type check; a nil receiver makes the member
	/// access throw, and the catch hands the null o to toluaL_exception along with a message about
	/// indexing a nil value.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_active(System.IntPtr L)
	{
		// o is declared outside the try block so the catch can still see the receiver, which may
		// be null.
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			UITab obj = (UITab)o;
			UnityEngine.GameObject ret = obj.active;
			// GameObject fields are pushed with PushSealed, while the UITabs value in get_tabs
			// goes through the general Push.
			LuaInterface.ToLua.PushSealed(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index active on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_inactive(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			UITab obj = (UITab)o;
			UnityEngine.GameObject ret = obj.inactive;
			LuaInterface.ToLua.PushSealed(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index inactive on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_content(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			UITab obj = (UITab)o;
			UnityEngine.GameObject ret = obj.content;
			LuaInterface.ToLua.PushSealed(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index content on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_tabs(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			UITab obj = (UITab)o;
			// tabs is a UITabs value, pushed through the general Push overload.
			UITabs ret = obj.tabs;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index tabs on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_selected(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			UITab obj = (UITab)o;
			bool ret = obj.selected;
			// selected crosses into Lua as a boolean.
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index selected on a nil value");
		}
	}

	/// <summary>
	/// Setters read the receiver the same way as the getters and take the new value from slot 2,
	/// which CheckObject checks against GameObject, so a value of the wrong type fails before the
	/// field is assigned.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_active(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			UITab obj = (UITab)o;
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
			obj.active = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index active on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_inactive(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			UITab obj = (UITab)o;
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
			obj.inactive = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index inactive on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_content(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			UITab obj = (UITab)o;
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
			obj.content = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index content on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_tabs(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			UITab obj = (UITab)o;
			// set_tabs requires slot 2 to hold a UITabs value.
			UITabs arg0 = (UITabs)LuaInterface.ToLua.CheckObject(L, 2, typeof(UITabs));
			obj.tabs = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index tabs on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_selected(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			UITab obj = (UITab)o;
			// luaL_checkboolean requires slot 2 to be a Lua boolean.
			bool arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.selected = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index selected on a nil value");
		}
	}
}
