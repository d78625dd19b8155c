/// <summary>
/// Lua bindings for ByteBuffer: the protocol code that ProtocolParser writes builds messages with
/// ByteBuffer.New() and the Write calls, and reads received ones with the Read calls.
/// </summary>
public class ByteBufferWrap
{
	/// <summary>
	/// Opens a Lua class table for ByteBuffer with System.Object as base, binds each callback under
	/// its Lua name, and closes the table. Every RegFunction must sit between BeginClass and
	/// EndClass. Lua code calls these with colon syntax, so argument 1 is always the buffer itself.
	/// </summary>
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(ByteBuffer), typeof(System.Object), null);
		L.RegFunction("New", _CreateByteBuffer);
		L.RegFunction("WriteByte", WriteByte);
		L.RegFunction("WriteShort", WriteShort);
		L.RegFunction("WriteInt", WriteInt);
		L.RegFunction("WriteLong", WriteLong);
		L.RegFunction("WriteFloat", WriteFloat);
		L.RegFunction("WriteDouble", WriteDouble);
		L.RegFunction("WriteString", WriteString);
		L.RegFunction("ReadByte", ReadByte);
		L.RegFunction("ReadShort", ReadShort);
		L.RegFunction("ReadInt", ReadInt);
		L.RegFunction("ReadLong", ReadLong);
		L.RegFunction("ReadFloat", ReadFloat);
		L.RegFunction("ReadDouble", ReadDouble);
		L.RegFunction("ReadString", ReadString);
		// Lets Lua's tostring() print a buffer through ToLua's generic formatter.
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.EndClass();
	}

	/// <summary>
	/// Marks the method as a native Lua callback, which ahead-of-time compiled platforms need
	/// before native code can call it; every callback below carries it.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateByteBuffer(System.IntPtr L)
	{
		try
		{
			// lua_gettop is the number of arguments Lua passed, so ByteBuffer.New() gives 0 and
			// ByteBuffer.New(x) gives 1.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			// Only the empty, writable buffer is made from Lua; received buffers come from C#.
			if (count == 0)
			{
				ByteBuffer obj = new ByteBuffer();
				LuaInterface.ToLua.PushObject(L, obj);
				// Returning 1 tells Lua that the one pushed value, the new buffer, is the call's
				// result.
				return 1;
			}
			else
			{
				// Raises a Lua error naming the call instead of returning a value.
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: ByteBuffer.New");
			}
		}
		catch (System.Exception e)
		{
			// Any C# exception is turned into a Lua error here rather than left to unwind through
			// native Lua frames; every callback ends this way.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int WriteByte(System.IntPtr L)
	{
		try
		{
			// buf:WriteByte(v) passes exactly the buffer and the value; any other count raises a
			// Lua error.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// Raises a Lua error if argument 1 is not a ByteBuffer, which is what happens when a
			// script uses a dot instead of a colon.
			ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject(L, 1, typeof(ByteBuffer));
			// luaL_checknumber yields a double and the cast drops the fraction, so 3.7 is written
			// as 3; a value outside 0–255 has no defined result under C#'s unchecked conversion.
			byte arg0 = (byte)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.WriteByte(arg0);
			// No values are returned to Lua.
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int WriteShort(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject(L, 1, typeof(ByteBuffer));
			// Same truncation as WriteByte, for the range -32768 to 32767; 40000 falls outside it.
			short arg0 = (short)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.WriteShort(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int WriteInt(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject(L, 1, typeof(ByteBuffer));
			// Truncated toward zero: -2.9 becomes -2.
			int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.WriteInt(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int WriteLong(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject(L, 1, typeof(ByteBuffer));
			// A Lua number is a double, so an integer above 2^53 has already lost precision before
			// this cast; 2^53+1 arrives as 2^53.
			long arg0 = (long)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.WriteLong(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int WriteFloat(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject(L, 1, typeof(ByteBuffer));
			// Narrowed to the nearest float, so 0.1 is written as roughly 0.100000001.
			float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.WriteFloat(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int WriteDouble(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject(L, 1, typeof(ByteBuffer));
			// The double passes through unchanged.
			double arg0 = LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.WriteDouble(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int WriteString(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject(L, 1, typeof(ByteBuffer));
			// The string's byte layout in the buffer is decided by ByteBuffer.WriteString, not
			// here.
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.WriteString(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int ReadByte(System.IntPtr L)
	{
		try
		{
			// Read callbacks take a single argument, the buffer.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject(L, 1, typeof(ByteBuffer));
			byte o = obj.ReadByte();
			// lua_pushnumber takes a double; a byte widens to it exactly.
			LuaInterface.LuaDLL.lua_pushnumber(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int ReadShort(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject(L, 1, typeof(ByteBuffer));
			short o = obj.ReadShort();
			// The sign is kept: a short of -2 reaches Lua as -2.
			LuaInterface.LuaDLL.lua_pushnumber(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int ReadInt(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject(L, 1, typeof(ByteBuffer));
			int o = obj.ReadInt();
			LuaInterface.LuaDLL.lua_pushnumber(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int ReadLong(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject(L, 1, typeof(ByteBuffer));
			long o = obj.ReadLong();
			// Widened to double for Lua, so a long above 2^53 reaches Lua rounded, the reverse of
			// WriteLong's loss.
			LuaInterface.LuaDLL.lua_pushnumber(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int ReadFloat(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject(L, 1, typeof(ByteBuffer));
			float o = obj.ReadFloat();
			// Widening is exact, so a stored 0.1f shows in Lua as about 0.10000000149, not 0.1.
			LuaInterface.LuaDLL.lua_pushnumber(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int ReadDouble(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject(L, 1, typeof(ByteBuffer));
			double o = obj.ReadDouble();
			LuaInterface.LuaDLL.lua_pushnumber(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int ReadString(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			ByteBuffer obj = (ByteBuffer)LuaInterface.ToLua.CheckObject(L, 1, typeof(ByteBuffer));
			string o = obj.ReadString();
			// The string read by ByteBuffer is pushed as a Lua string and returned as the one
			// result.
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
