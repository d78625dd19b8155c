/// <summary>
/// Exposes the UIList component to Lua scripts through the ToLua binding layer. Register opens a
/// Lua class for UIList with Proxy as its base, binds each Lua-visible method name to a static
/// callback, and pairs each property name with a getter and, where there is one, a setter. Every
/// callback takes the raw Lua state, reads arguments off the Lua stack with the UIList receiver at
/// index 1, calls the matching UIList member, pushes any return value and returns how many values
/// it pushed. Every callback catches exceptions and returns what toluaL_exception gives back, so C#
/// failures become Lua errors. refreshView, refresh and slideTo pick an overload by counting stack
/// arguments and raise a Lua error for any other count.
/// </summary>
public class UIListWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Opens the UIList class table with Proxy as its Lua-side base. Every RegFunction and
		// RegVar call must sit between this call and EndClass to attach to this class, so new
		// bindings belong before EndClass.
		L.BeginClass(typeof(UIList), typeof(Proxy), null);
		L.RegFunction("refreshContentSize", new LuaInterface.LuaCSFunction(UIListWrap.refreshContentSize));
		L.RegFunction("refreshPositions", new LuaInterface.LuaCSFunction(UIListWrap.refreshPositions));
		L.RegFunction("refreshView", new LuaInterface.LuaCSFunction(UIListWrap.refreshView));
		L.RegFunction("addItem", new LuaInterface.LuaCSFunction(UIListWrap.addItem));
		L.RegFunction("removeItem", new LuaInterface.LuaCSFunction(UIListWrap.removeItem));
		L.RegFunction("removeAt", new LuaInterface.LuaCSFunction(UIListWrap.removeAt));
		L.RegFunction("refresh", new LuaInterface.LuaCSFunction(UIListWrap.refresh));
		L.RegFunction("refreshItem", new LuaInterface.LuaCSFunction(UIListWrap.refreshItem));
		L.RegFunction("clear", new LuaInterface.LuaCSFunction(UIListWrap.clear));
		L.RegFunction("getItemList", new LuaInterface.LuaCSFunction(UIListWrap.getItemList));
		L.RegFunction("getItemCount", new LuaInterface.LuaCSFunction(UIListWrap.getItemCount));
		L.RegFunction("getItem", new LuaInterface.LuaCSFunction(UIListWrap.getItem));
		L.RegFunction("loopItems", new LuaInterface.LuaCSFunction(UIListWrap.loopItems));
		L.RegFunction("moveTo", new LuaInterface.LuaCSFunction(UIListWrap.moveTo));
		L.RegFunction("slideTo", new LuaInterface.LuaCSFunction(UIListWrap.slideTo));
		L.RegFunction("slideToEnd", new LuaInterface.LuaCSFunction(UIListWrap.slideToEnd));
		// Lua's __eq metamethod goes through op_Equality, which compares with UnityEngine.Object's
		// == operator instead of comparing the raw userdata.
		L.RegFunction("__eq", new LuaInterface.LuaCSFunction(UIListWrap.op_Equality));
		// __tostring is bound to ToLua's shared helper, not to a callback in this class.
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaInterface.ToLua.op_ToString));
		// RegVar pairs a Lua property name with a getter and a setter, and the setter runs when
		// Lua assigns to the field. A null setter, as for RectContent below, leaves the property
		// without an assignment callback.
		L.RegVar("direction", new LuaInterface.LuaCSFunction(UIListWrap.get_direction), new LuaInterface.LuaCSFunction(UIListWrap.set_direction));
		L.RegVar("align", new LuaInterface.LuaCSFunction(UIListWrap.get_align), new LuaInterface.LuaCSFunction(UIListWrap.set_align));
		L.RegVar("padding", new LuaInterface.LuaCSFunction(UIListWrap.get_padding), new LuaInterface.LuaCSFunction(UIListWrap.set_padding));
		L.RegVar("spacing", new LuaInterface.LuaCSFunction(UIListWrap.get_spacing), new LuaInterface.LuaCSFunction(UIListWrap.set_spacing));
		L.RegVar("poolSize", new LuaInterface.LuaCSFunction(UIListWrap.get_poolSize), new LuaInterface.LuaCSFunction(UIListWrap.set_poolSize));
		L.RegVar("maxSize", new LuaInterface.LuaCSFunction(UIListWrap.get_maxSize), new LuaInterface.LuaCSFunction(UIListWrap.set_maxSize));
		L.RegVar("refreshThreshold", new LuaInterface.LuaCSFunction(UIListWrap.get_refreshThreshold), new LuaInterface.LuaCSFunction(UIListWrap.set_refreshThreshold));
		L.RegVar("debugSize", new LuaInterface.LuaCSFunction(UIListWrap.get_debugSize), new LuaInterface.LuaCSFunction(UIListWrap.set_debugSize));
		L.RegVar("prefab", new LuaInterface.LuaCSFunction(UIListWrap.get_prefab), new LuaInterface.LuaCSFunction(UIListWrap.set_prefab));
		L.RegVar("view", new LuaInterface.LuaCSFunction(UIListWrap.get_view), new LuaInterface.LuaCSFunction(UIListWrap.set_view));
		L.RegVar("content", new LuaInterface.LuaCSFunction(UIListWrap.get_content), new LuaInterface.LuaCSFunction(UIListWrap.set_content));
		// RectContent is registered with a getter only, so it is the one property here with no
		// setter callback.
		L.RegVar("RectContent", new LuaInterface.LuaCSFunction(UIListWrap.get_RectContent), null);
		L.EndClass();
	}

	/// <summary>
	/// The attribute marks the static method as a callback that native Lua code invokes through the
	/// LuaCSFunction delegate, which ahead-of-time compiled builds need in order to call back into
	/// managed code.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int refreshContentSize(System.IntPtr L)
	{
		int result;
		try
		{
			// The call must carry exactly one stack value, the UIList receiver, which Lua's colon
			// syntax supplies; any extra or missing argument is rejected before UIList is touched.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UIList uIList = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
			int n = uIList.refreshContentSize();
			// The int from UIList is pushed as a Lua integer, and returning 1 tells Lua that one
			// result sits on the stack.
			LuaInterface.LuaDLL.lua_pushinteger(L, n);
			result = 1;
		}
		catch (System.Exception e)
		{
			// Converts the C# exception into a Lua error; its return value, not a push count, is
			// what the callback hands back.
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int refreshPositions(System.IntPtr L)
	{
		int result;
		try
		{
			// Same shape as refreshContentSize: receiver only, one integer result pushed for Lua.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UIList uIList = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
			int n = uIList.refreshPositions();
			LuaInterface.LuaDLL.lua_pushinteger(L, n);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int refreshView(System.IntPtr L)
	{
		int result;
		try
		{
			// lua_gettop counts every stack value including the receiver, so 1 means no extra
			// argument and 2 means one boolean follows.
			int num = LuaInterface.LuaDLL.lua_gettop(L);
			if (num == 1)
			{
				UIList uIList = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
				// The receiver-only form passes false, so list:refreshView() behaves like
				// list:refreshView(false).
				uIList.refreshView(false);
				result = 0;
			}
			else if (num == 2)
			{
				UIList uIList2 = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
				// luaL_checkboolean raises an error if argument 2 is not accepted as a boolean, so
				// the overload choice rests on the count alone and the type is checked afterwards.
				bool complete = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
				uIList2.refreshView(complete);
				result = 0;
			}
			else
			{
				// Any other count, for example three values on the stack, raises a Lua error
				// naming the method instead of guessing an overload.
				result = LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: UIList.refreshView");
			}
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int addItem(System.IntPtr L)
	{
		int result;
		try
		{
			// num includes the receiver, so the arguments after it number num - 1.
			int num = LuaInterface.LuaDLL.lua_gettop(L);
			UIList uIList = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
			// Gathers the stack values from index 2 onward into an object array; for
			// list:addItem(a, b) num is 3, so the array holds two objects, and for list:addItem()
			// it holds none.
			object[] paramList = LuaInterface.ToLua.ToParamsObject(L, 2, num - 1);
			UIList.Item o = uIList.addItem(paramList);
			// The Item returned by UIList is pushed back so Lua can keep it and pass it later to
			// removeItem, refreshItem, moveTo or slideTo.
			LuaInterface.ToLua.PushObject(L, o);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int removeItem(System.IntPtr L)
	{
		int result;
		try
		{
			// Needs exactly the receiver and one Item.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UIList uIList = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
			// CheckObject raises an error unless argument 2 is a UIList.Item, so a plain Lua table
			// or a number cannot reach removeItem.
			UIList.Item data = (UIList.Item)LuaInterface.ToLua.CheckObject<UIList.Item>(L, 2);
			uIList.removeItem(data);
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int removeAt(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UIList uIList = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
			// luaL_checknumber yields a double and the int cast truncates toward zero, so 2.7
			// becomes 2 and -0.5 becomes 0; the index is passed to UIList unchanged otherwise.
			int index = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			uIList.removeAt(index);
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int refresh(System.IntPtr L)
	{
		int result;
		try
		{
			// The argument count chooses between the default and the explicit form, as in
			// refreshView.
			int num = LuaInterface.LuaDLL.lua_gettop(L);
			if (num == 1)
			{
				UIList uIList = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
				// The receiver-only form passes true, the opposite default from refreshView, so
				// list:refresh() equals list:refresh(true).
				uIList.refresh(true);
				result = 0;
			}
			else if (num == 2)
			{
				UIList uIList2 = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
				bool force = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
				uIList2.refresh(force);
				result = 0;
			}
			else
			{
				// Any count other than 1 or 2 raises a Lua error naming UIList.refresh.
				result = LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: UIList.refresh");
			}
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int refreshItem(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UIList uIList = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
			// Argument 2 must be a UIList.Item; it is handed to refreshItem as given.
			UIList.Item data = (UIList.Item)LuaInterface.ToLua.CheckObject<UIList.Item>(L, 2);
			uIList.refreshItem(data);
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int clear(System.IntPtr L)
	{
		int result;
		try
		{
			// Takes the receiver only and returns nothing to Lua.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UIList uIList = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
			uIList.clear();
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int getItemList(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UIList uIList = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
			System.Collections.Generic.List<UIList.Item> o = uIList.getItemList();
			// The List from getItemList is pushed through PushSealed as a C# list object rather
			// than being turned into a Lua table here.
			LuaInterface.ToLua.PushSealed<System.Collections.Generic.List<UIList.Item>>(L, o);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int getItemCount(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UIList uIList = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
			// The count is pushed as a Lua integer.
			int n = uIList.getItemCount();
			LuaInterface.LuaDLL.lua_pushinteger(L, n);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int getItem(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UIList uIList = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
			// Same truncating conversion as removeAt: a Lua 3.9 arrives as index 3.
			int index = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			UIList.Item o = uIList.getItem(index);
			// Whatever getItem returns is pushed back as a single result.
			LuaInterface.ToLua.PushObject(L, o);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int loopItems(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UIList uIList = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
			// CheckLuaFunction raises an error unless argument 2 is a Lua function, which is then
			// handed to loopItems.
			LuaInterface.LuaFunction f = LuaInterface.ToLua.CheckLuaFunction(L, 2);
			uIList.loopItems(f);
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int moveTo(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UIList uIList = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
			// moveTo takes an Item, not an index, so Lua callers first obtain the Item from
			// addItem or getItem.
			UIList.Item item = (UIList.Item)LuaInterface.ToLua.CheckObject<UIList.Item>(L, 2);
			uIList.moveTo(item);
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int slideTo(System.IntPtr L)
	{
		int result;
		try
		{
			// Three forms: 2 values mean item only, 3 add a callback, 4 add a duration; a missing
			// callback becomes null and a missing duration becomes 0.5.
			int num = LuaInterface.LuaDLL.lua_gettop(L);
			if (num == 2)
			{
				UIList uIList = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
				UIList.Item item = (UIList.Item)LuaInterface.ToLua.CheckObject<UIList.Item>(L, 2);
				// With no callback supplied, slideTo gets null and the default 0.5 duration.
				uIList.slideTo(item, null, 0.5f);
				result = 0;
			}
			else if (num == 3)
			{
				UIList uIList2 = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
				UIList.Item item2 = (UIList.Item)LuaInterface.ToLua.CheckObject<UIList.Item>(L, 2);
				LuaInterface.LuaFunction func = LuaInterface.ToLua.CheckLuaFunction(L, 3);
				// The callback form still uses the 0.5 default duration.
				uIList2.slideTo(item2, func, 0.5f);
				result = 0;
			}
			else if (num == 4)
			{
				UIList uIList3 = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
				UIList.Item item3 = (UIList.Item)LuaInterface.ToLua.CheckObject<UIList.Item>(L, 2);
				LuaInterface.LuaFunction func2 = LuaInterface.ToLua.CheckLuaFunction(L, 3);
				// Argument 4 is narrowed from Lua's double to float; setting a duration requires
				// also passing a callback, because the 4-value form checks argument 3 as a
				// function.
				float duration = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
				uIList3.slideTo(item3, func2, duration);
				result = 0;
			}
			else
			{
				// One value, or five and more, raises a Lua error naming UIList.slideTo.
				result = LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: UIList.slideTo");
			}
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int slideToEnd(System.IntPtr L)
	{
		int result;
		try
		{
			// Unlike slideTo, slideToEnd has no form without a callback: exactly the receiver and
			// a Lua function are required.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UIList uIList = (UIList)LuaInterface.ToLua.CheckObject<UIList>(L, 1);
			LuaInterface.LuaFunction func = LuaInterface.ToLua.CheckLuaFunction(L, 2);
			uIList.slideToEnd(func);
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int op_Equality(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// ToObject does no type check, so the cast itself rejects a non-UnityEngine.Object
			// operand by throwing an InvalidCastException, which the catch turns into a Lua error.
			UnityEngine.Object x = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object y = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			// UnityEngine.Object's == operator treats a destroyed object as equal to null, so this
			// can differ from plain reference identity.
			bool b = x == y;
			LuaInterface.LuaDLL.lua_pushboolean(L, b);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_direction(System.IntPtr L)
	{
		// obj is declared before the try so the catch can pass the receiver, or null if it was
		// never read, to toluaL_exception along with the nil-index message.
		object obj = null;
		int result;
		try
		{
			// The getters read the receiver with ToObject rather than CheckObject; a nil receiver
			// gives null, which casts cleanly and then throws on member access, landing in the
			// catch below.
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			UIList.Direction d = uIList.direction;
			// Boxing to System.Enum selects ToLua's enum push overload, so Lua receives an enum
			// value rather than a bare number.
			LuaInterface.ToLua.Push(L, (System.Enum)d);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index direction on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_align(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			UIList.Align d = uIList.align;
			// Same enum push path as get_direction.
			LuaInterface.ToLua.Push(L, (System.Enum)d);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index align on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_padding(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			UnityEngine.RectOffset o = uIList.padding;
			// padding is a RectOffset and goes out through PushSealed, like the GameObject and
			// RectTransform properties below.
			LuaInterface.ToLua.PushSealed<UnityEngine.RectOffset>(L, o);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index padding on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_spacing(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			UnityEngine.Vector2 d = uIList.spacing;
			// Vector2 has its own Push overload in ToLua, unlike RectOffset.
			LuaInterface.ToLua.Push(L, d);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index spacing on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_poolSize(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			int n = uIList.poolSize;
			// poolSize goes to Lua as an integer.
			LuaInterface.LuaDLL.lua_pushinteger(L, n);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index poolSize on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_maxSize(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			int n = uIList.maxSize;
			// maxSize goes to Lua as an integer.
			LuaInterface.LuaDLL.lua_pushinteger(L, n);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index maxSize on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_refreshThreshold(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			float d = uIList.refreshThreshold;
			// The float is widened to double because lua_pushnumber takes a double; no precision
			// is lost this way.
			LuaInterface.LuaDLL.lua_pushnumber(L, (double)d);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index refreshThreshold on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_debugSize(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			float d = uIList.debugSize;
			// Same float-to-double widening as refreshThreshold.
			LuaInterface.LuaDLL.lua_pushnumber(L, (double)d);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index debugSize on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_prefab(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			UnityEngine.GameObject o = uIList.prefab;
			// prefab, view and content are all GameObjects and share this push path.
			LuaInterface.ToLua.PushSealed<UnityEngine.GameObject>(L, o);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index prefab on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_view(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			UnityEngine.GameObject o = uIList.view;
			// view is read and pushed the same way as prefab.
			LuaInterface.ToLua.PushSealed<UnityEngine.GameObject>(L, o);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index view on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_content(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			UnityEngine.GameObject o = uIList.content;
			// content is read and pushed the same way as prefab.
			LuaInterface.ToLua.PushSealed<UnityEngine.GameObject>(L, o);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index content on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_RectContent(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			UnityEngine.RectTransform o = uIList.RectContent;
			// RectContent is the only property here with no setter callback.
			LuaInterface.ToLua.PushSealed<UnityEngine.RectTransform>(L, o);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index RectContent on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_direction(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			// The setters read the receiver as the getters do, so a nil receiver fails on the
			// member assignment and reports through the catch with the matching property name.
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			// CheckObject validates argument 2 against the enum type and returns it boxed; the
			// double cast unboxes it as int and converts that to UIList.Direction.
			UIList.Direction direction = (UIList.Direction)((int)LuaInterface.ToLua.CheckObject(L, 2, typeof(UIList.Direction)));
			uIList.direction = direction;
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index direction on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_align(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			// Same validate, unbox and convert steps as set_direction, against UIList.Align.
			UIList.Align align = (UIList.Align)((int)LuaInterface.ToLua.CheckObject(L, 2, typeof(UIList.Align)));
			uIList.align = align;
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index align on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_padding(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			// CheckObject with an explicit type rejects any argument 2 that is not a RectOffset
			// before the assignment.
			UnityEngine.RectOffset padding = (UnityEngine.RectOffset)LuaInterface.ToLua.CheckObject(L, 2, typeof(UnityEngine.RectOffset));
			uIList.padding = padding;
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index padding on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_spacing(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			// ToVector2 reads the Lua-side vector at index 2; unlike the other setters, no
			// explicit type argument is passed here.
			UnityEngine.Vector2 spacing = LuaInterface.ToLua.ToVector2(L, 2);
			uIList.spacing = spacing;
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index spacing on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_poolSize(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			// The Lua number is truncated to int, so assigning 10.9 stores 10.
			int poolSize = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			uIList.poolSize = poolSize;
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index poolSize on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_maxSize(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			// Same truncation as poolSize: -1.5 becomes -1.
			int maxSize = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			uIList.maxSize = maxSize;
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index maxSize on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_refreshThreshold(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			// The Lua double is narrowed to float, so values with more precision than float holds
			// are rounded.
			float refreshThreshold = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			uIList.refreshThreshold = refreshThreshold;
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index refreshThreshold on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_debugSize(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			// Same double-to-float narrowing as refreshThreshold.
			float debugSize = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			uIList.debugSize = debugSize;
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index debugSize on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_prefab(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			// CheckObject rejects any argument 2 that is not a GameObject, so a component or
			// another object type cannot be assigned.
			UnityEngine.GameObject prefab = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
			uIList.prefab = prefab;
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index prefab on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_view(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			// Same GameObject check as set_prefab, for the view field.
			UnityEngine.GameObject view = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
			uIList.view = view;
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index view on a nil value");
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_content(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			UIList uIList = (UIList)obj;
			// Same GameObject check as set_prefab, for the content field.
			UnityEngine.GameObject content = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
			uIList.content = content;
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, obj, "attempt to index content on a nil value");
		}
		return result;
	}
}
