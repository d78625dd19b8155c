// Stand-in for tolua's LuaInterface.LuaDLL: the lua_/luaL_/tolua_ calls the wraps make, on Lua 5.4
// through KeraLua, plus luaopen_cjson (a `cjson` module with encode/decode through LitJson).
// luaL_throw and toluaL_exception only record the error: the native function registered for the
// wrap raises it once the wrap has returned (a Lua error raised inside a C# catch hangs .NET).
// The luaL_check* calls throw LuaException, which the wraps' catch hands to toluaL_exception.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using KeraLua;
using LitJson;

namespace LuaInterface
{
    public static class LuaDLL
    {
        static Lua Of(IntPtr L) => LuaState.LuaOf(L);

        public static int lua_gettop(IntPtr L) => Of(L).GetTop();
        public static void lua_pushnumber(IntPtr L, double n) => ToLua.PushNumber(Of(L), n);
        public static void lua_pushinteger(IntPtr L, long n) => Of(L).PushInteger(n);
        public static void lua_pushboolean(IntPtr L, bool b) => Of(L).PushBoolean(b);
        public static void lua_pushstring(IntPtr L, string s) => ToLua.Push(L, s);
        public static double lua_tonumber(IntPtr L, int index) => Of(L).ToNumber(index);

        public static double luaL_checknumber(IntPtr L, int index)
        {
            var l = Of(L);
            if (!l.IsNumber(index)) throw ToLua.ArgError(L, index, "number");
            return l.ToNumber(index);
        }


        public static bool luaL_checkboolean(IntPtr L, int index)
        {
            var l = Of(L);
            if (l.Type(index) != LuaType.Boolean) throw ToLua.ArgError(L, index, "boolean");
            return l.ToBoolean(index);
        }

        /// <summary>Records a Lua error for the running wrap (raised when it returns).</summary>
        public static int luaL_throw(IntPtr L, string message)
        {
            LuaState.RecordError(L, message);
            return 0;
        }

        /// <summary>Records e as a Lua error; when obj is null and msg is given (a nil self), msg is the message.</summary>
        public static int toluaL_exception(IntPtr L, Exception e, object obj = null, string msg = null)
        {
            LuaState.RecordError(L, obj == null && msg != null ? msg : e.Message);
            return 0;
        }

        // ---- cjson ----

        static readonly LuaCSFunction encodeFn = Encode, decodeFn = Decode;

        /// <summary>
        /// Only encode, decode and null are set; lua-cjson also exports new and settings functions
        /// such as encode_sparse_array.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int luaopen_cjson(IntPtr L)
        {
            var l = Of(L);
            var state = LuaState.Get(L);
            l.NewTable();
            state.PushFunction(L, encodeFn);
            l.SetField(-2, "encode");
            state.PushFunction(L, decodeFn);
            l.SetField(-2, "decode");
            l.PushLightUserData(IntPtr.Zero);
            l.SetField(-2, "null");
            return 1;
        }

        static int Encode(IntPtr L)
        {
            ToLua.CheckArgsCount(L, 1);
            var sb = new StringBuilder();
            var w = new JsonWriter(sb);
            EncodeValue(Of(L), 1, w, 0);
            ToLua.Push(L, sb.ToString());
            return 1;
        }

        static void EncodeValue(Lua l, int index, JsonWriter w, int depth)
        {
            index = l.AbsIndex(index);
            switch (l.Type(index))
            {
                case LuaType.Nil: w.Write(null); return;
                case LuaType.LightUserData when l.ToUserData(index) == IntPtr.Zero: w.Write(null); return;
                case LuaType.Boolean: w.Write(l.ToBoolean(index)); return;
                case LuaType.Number:
                    if (l.IsInteger(index)) { w.Write(l.ToInteger(index)); return; }
                    double d = l.ToNumber(index);
                    if (double.IsNaN(d) || double.IsInfinity(d)) throw new LuaException("Cannot serialise number: must not be NaN or Inf");
                    // lua-cjson prints floats with 14 significant digits, so 0.1 + 0.2 encodes as
                    // 0.3; other floats here go to LitJson's writer.
                    if (Math.Floor(d) == d && Math.Abs(d) < 1e15) w.Write((long)d); else w.Write(d);
                    return;
                // Invalid UTF-8 bytes turn into U+FFFD here, where lua-cjson copies a string's
                // bytes through unchanged apart from escapes.
                case LuaType.String: w.Write(Encoding.UTF8.GetString(l.ToBuffer(index, false))); return;
                case LuaType.Table: break;
                default: throw new LuaException("Cannot serialise " + l.TypeName(l.Type(index)) + ": type not supported");
            }
            if (depth > 1000) throw new LuaException("Cannot serialise, excessive nesting (1001)");
            // An array when the keys are exactly 1..n (n > 0).
            long count = 0, max = 0;
            bool array = true;
            l.PushNil();
            while (l.Next(index))
            {
                count++;
                if (l.IsInteger(-2) && l.ToInteger(-2) > 0) max = Math.Max(max, l.ToInteger(-2));
                else array = false;
                l.Pop(1);
            }
            // lua-cjson also writes a mildly sparse table as an array padded with null, keys 1, 2
            // and 4 giving [a,b,null,d]; this stub writes it as an object with keys "1", "2" and
            // "4".
            if (array && count > 0 && max == count)
            {
                w.WriteArrayStart();
                for (long i = 1; i <= count; i++)
                {
                    l.RawGetInteger(index, i);
                    EncodeValue(l, -1, w, depth + 1);
                    l.Pop(1);
                }
                w.WriteArrayEnd();
                return;
            }
            w.WriteObjectStart();
            l.PushNil();
            while (l.Next(index))
            {
                string key;
                if (l.Type(-2) == LuaType.String) key = Encoding.UTF8.GetString(l.ToBuffer(-2, false));
                else if (l.Type(-2) == LuaType.Number)
                    key = l.IsInteger(-2) ? l.ToInteger(-2).ToString(CultureInfo.InvariantCulture) : l.ToNumber(-2).ToString("R", CultureInfo.InvariantCulture);
                else throw new LuaException("Cannot serialise " + l.TypeName(l.Type(-2)) + ": table key must be a number or string");
                w.WritePropertyName(key);
                EncodeValue(l, -1, w, depth + 1);
                l.Pop(1);
            }
            w.WriteObjectEnd();
        }

        static int Decode(IntPtr L)
        {
            ToLua.CheckArgsCount(L, 1);
            string text = ToLua.CheckString(L, 1) ?? throw ToLua.ArgError(L, 1, "string");
            var l = Of(L);
            int top = l.GetTop();
            try
            {
                var r = new JsonReader(new StringReader(text)) { AllowComments = false, AllowSingleQuotedStrings = false };
                if (!r.Read()) throw new LuaException("Expected value but found T_END at character 1");
                DecodeValue(l, r);
                if (r.Read() && r.Token != JsonToken.None) throw new LuaException("Expected the end but found more data");
            }
            catch (JsonException e)
            {
                l.SetTop(top);
                // lua-cjson reports parse errors as "Expected … but found … at character N"; here
                // a LitJson error comes out as its own message after this prefix.
                throw new LuaException("cjson.decode: " + e.Message);
            }
            return 1;
        }

        static void DecodeValue(Lua l, JsonReader r)
        {
            // Decoding has no nesting limit here; lua-cjson stops at 1000 levels by default.
            l.CheckStack(4);
            switch (r.Token)
            {
                case JsonToken.ObjectStart:
                    l.NewTable();
                    while (r.Read() && r.Token != JsonToken.ObjectEnd)
                    {
                        l.PushBuffer(Encoding.UTF8.GetBytes((string)r.Value));
                        r.Read();
                        DecodeValue(l, r);
                        l.RawSet(-3);
                    }
                    return;
                case JsonToken.ArrayStart:
                    l.NewTable();
                    long i = 1;
                    while (r.Read() && r.Token != JsonToken.ArrayEnd)
                    {
                        DecodeValue(l, r);
                        l.RawSetInteger(-2, i++);
                    }
                    return;
                case JsonToken.String: l.PushBuffer(Encoding.UTF8.GetBytes((string)r.Value)); return;
                case JsonToken.Boolean: l.PushBoolean((bool)r.Value); return;
                case JsonToken.Null: l.PushLightUserData(IntPtr.Zero); return;
                case JsonToken.Int:
                case JsonToken.Long: l.PushInteger(Convert.ToInt64(r.Value)); return;
                case JsonToken.Double: l.PushNumber(Convert.ToDouble(r.Value)); return;
                default:
                    if (r.Value is IConvertible c) { l.PushNumber(c.ToDouble(CultureInfo.InvariantCulture)); return; }
                    throw new LuaException("cjson.decode: unexpected " + r.Token);
            }
        }
    }
}
