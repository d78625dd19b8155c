// Stand-in for tolua's LuaInterface.ToLua: moving values between C# and the Lua stack.
// C# objects travel as full userdata (one Lua value per object), null as nil, strings, booleans
// and numbers as Lua values, Vector2 as a table {x=, y=}; numbers come back as double, tables as
// LuaTable, functions as LuaFunction. The Check* calls throw LuaException, which the wraps' catch
// hands to toluaL_exception, so it reaches Lua as an error.
using System;
using System.Text;
using KeraLua;

namespace LuaInterface
{
    public static class ToLua
    {
        public static void Push(IntPtr L, object o)
        {
            var l = LuaState.LuaOf(L);
            switch (o)
            {
                case null: l.PushNil(); break;
                case string s: l.PushBuffer(Encoding.UTF8.GetBytes(s)); break;
                case bool b: l.PushBoolean(b); break;
                case double d: PushNumber(l, d); break;
                case float f: PushNumber(l, f); break;
                case decimal m: l.PushNumber((double)m); break;
                case int or long or short or sbyte or byte or ushort or uint: l.PushInteger(Convert.ToInt64(o)); break;
                case ulong u: l.PushNumber(u); break;
                case char c: l.PushInteger(c); break;
                case UnityEngine.Vector2 v:
                    l.CreateTable(0, 2);
                    l.PushNumber(v.x); l.SetField(-2, "x");
                    l.PushNumber(v.y); l.SetField(-2, "y");
                    break;
                case LuaBaseRef r: r.PushSelf(L); break;
                case LuaByteBuffer bb: l.PushBuffer(bb.buffer ?? new byte[0]); break;
                default: LuaState.Get(L).PushUserData(L, o); break;
            }
        }

        /// <summary>A whole number goes to Lua as an integer (so it prints as "3", as under tolua's LuaJIT), others as floats.</summary>
        internal static void PushNumber(Lua l, double d)
        {
            if (Math.Floor(d) == d && Math.Abs(d) < 9.0e15) l.PushInteger((long)d); else l.PushNumber(d);
        }

        public static void PushObject(IntPtr L, object o) => Push(L, o);
        public static void PushSealed<T>(IntPtr L, T o) => Push(L, o);

        /// <summary>The value at index as a C# value: null, bool, double, string, LuaTable, LuaFunction or the pushed C# object.</summary>
        public static object ToObject(IntPtr L, int index)
        {
            var l = LuaState.LuaOf(L);
            switch (l.Type(index))
            {
                case LuaType.Boolean: return l.ToBoolean(index);
                case LuaType.Number: return l.ToNumber(index);
                case LuaType.String: return Encoding.UTF8.GetString(l.ToBuffer(index, false));
                case LuaType.Table: return new LuaTable(L, index);
                case LuaType.Function: return new LuaFunction(L, index);
                case LuaType.UserData: return LuaState.Get(L).ToUserDataObject(L, index, out _);
                default: return null;
            }
        }

        static string TypeNameAt(IntPtr L, int index)
        {
            var l = LuaState.LuaOf(L);
            if (l.Type(index) == LuaType.UserData)
            {
                object o = LuaState.Get(L).ToUserDataObject(L, index, out bool ours);
                if (o != null) return o.GetType().FullName;
            }
            return l.TypeName(l.Type(index));
        }

        internal static LuaException ArgError(IntPtr L, int index, string expected) =>
            new LuaException($"bad argument #{index} ({expected} expected, got {TypeNameAt(L, index)})");

        /// <summary>nil gives null; otherwise the value must be an object of type t.</summary>
        public static object CheckObject(IntPtr L, int index, Type t)
        {
            var l = LuaState.LuaOf(L);
            if (l.IsNoneOrNil(index)) return null;
            object o = l.Type(index) == LuaType.UserData ? LuaState.Get(L).ToUserDataObject(L, index, out _) : null;
            if (o == null || !t.IsInstanceOfType(o)) throw ArgError(L, index, t.FullName);
            return o;
        }

        public static T CheckObject<T>(IntPtr L, int index)
        {
            object o = CheckObject(L, index, typeof(T));
            return o == null ? default : (T)o;
        }

        /// <summary>A string (numbers are converted, nil gives null).</summary>
        public static string CheckString(IntPtr L, int index)
        {
            var l = LuaState.LuaOf(L);
            switch (l.Type(index))
            {
                case LuaType.None:
                case LuaType.Nil: return null;
                case LuaType.String: return Encoding.UTF8.GetString(l.ToBuffer(index, false));
                case LuaType.Number:
                    l.PushCopy(index);
                    string s = Encoding.UTF8.GetString(l.ToBuffer(-1, false));
                    l.Pop(1);
                    return s;
                default: throw ArgError(L, index, "string");
            }
        }

        public static LuaFunction CheckLuaFunction(IntPtr L, int index)
        {
            var t = LuaState.LuaOf(L).Type(index);
            if (t == LuaType.Nil || t == LuaType.None) return null;
            if (t != LuaType.Function) throw ArgError(L, index, "function");
            return new LuaFunction(L, index);
        }

        public static LuaTable CheckLuaTable(IntPtr L, int index)
        {
            var t = LuaState.LuaOf(L).Type(index);
            if (t == LuaType.Nil || t == LuaType.None) return null;
            if (t != LuaType.Table) throw ArgError(L, index, "table");
            return new LuaTable(L, index);
        }

        /// <summary>count values from stack index start, as ToObject gives them.</summary>
        public static object[] ToParamsObject(IntPtr L, int start, int count)
        {
            var list = new object[Math.Max(count, 0)];
            for (int i = 0; i < list.Length; i++) list[i] = ToObject(L, start + i);
            return list;
        }

        /// <summary>A Lua table of T objects (1..n) as T[]; nil gives null.</summary>
        public static T[] CheckObjectArray<T>(IntPtr L, int index)
        {
            var l = LuaState.LuaOf(L);
            var type = l.Type(index);
            if (type == LuaType.Nil || type == LuaType.None) return null;
            if (type == LuaType.UserData && ToObject(L, index) is T[] arr) return arr;
            if (type != LuaType.Table) throw ArgError(L, index, typeof(T).FullName + "[]");
            index = l.AbsIndex(index);
            int n = (int)l.RawLen(index);
            var result = new T[n];
            for (int i = 1; i <= n; i++)
            {
                l.RawGetInteger(index, i);
                object o = ToObject(L, -1);
                l.Pop(1);
                if (o != null && !(o is T))
                    throw new LuaException($"bad argument #{index} (element {i}: {typeof(T).FullName} expected, got {o.GetType().FullName})");
                result[i - 1] = o == null ? default : (T)o;
            }
            return result;
        }

        /// <summary>A table {x=, y=} (or {x, y}) as a Vector2.</summary>
        public static UnityEngine.Vector2 ToVector2(IntPtr L, int index)
        {
            var l = LuaState.LuaOf(L);
            if (l.Type(index) != LuaType.Table) throw ArgError(L, index, "Vector2");
            index = l.AbsIndex(index);
            float Field(string name, int i)
            {
                l.PushString(name);
                if (l.RawGet(index) == LuaType.Nil) { l.Pop(1); l.RawGetInteger(index, i); }
                double d = l.ToNumber(-1);
                l.Pop(1);
                return (float)d;
            }
            return new UnityEngine.Vector2(Field("x", 1), Field("y", 2));
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int n = LuaState.LuaOf(L).GetTop();
            if (n != count) throw new LuaException($"no overload for method takes '{n}' arguments ({count} expected)");
        }

        /// <summary>__tostring for C# objects: the object's ToString().</summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int op_ToString(IntPtr L)
        {
            object o = ToObject(L, 1);
            Push(L, o == null ? "null" : o.ToString());
            return 1;
        }

        internal static string ErrorText(Lua l, int index)
        {
            if (l.Type(index) == LuaType.String) return Encoding.UTF8.GetString(l.ToBuffer(index, false));
            object o = ToObject(l.Handle, index);
            return o?.ToString() ?? l.TypeName(l.Type(index));
        }
    }
}
