// Stand-in for tolua's small LuaInterface types (LuaCSFunction, MonoPInvokeCallbackAttribute,
// LuaIndexes, LuaException, LuaByteBuffer, LuaLooper, TypeTraits, StackTraits, TypeChecker),
// written for real Lua 5.4 through KeraLua.
using System;
using System.Runtime.InteropServices;

namespace LuaInterface
{
    /// <summary>A C# function callable from Lua: reads its arguments from the stack, pushes its results, returns their count.</summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int LuaCSFunction(IntPtr luaState);

    /// <summary>Marks a static method handed to native Lua (needed by AOT players; informative here).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public Type Type { get; }
        public MonoPInvokeCallbackAttribute(Type type) { Type = type; }
    }

    public static class LuaIndexes
    {
        /// <summary>Lua 5.4's pseudo-index of the registry (-LUAI_MAXSTACK - 1000).</summary>
        public const int LUA_REGISTRYINDEX = -1001000;
    }

    /// <summary>A Lua error seen from C#; Message is Lua's error message.</summary>
    public class LuaException : Exception
    {
        public LuaException(string message) : base(message) { }
        public LuaException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>Raw bytes that travel to Lua as a Lua string.</summary>
    public class LuaByteBuffer
    {
        public byte[] buffer;
        public int Length => buffer == null ? 0 : buffer.Length;
        public LuaByteBuffer(byte[] buf) { buffer = buf; }
    }

    /// <summary>Runs a step of Lua's garbage collector every frame.</summary>
    public class LuaLooper : UnityEngine.MonoBehaviour
    {
        public LuaState luaState;

        void Update()
        {
            if (luaState != null) luaState.StepCollect();
        }
    }

    /// <summary>Per-type check hook that wraps may install.</summary>
    public static class TypeTraits<T>
    {
        public static Func<IntPtr, int, bool> Check = (L, pos) => TypeChecker.CheckType(typeof(T), L, pos);
    }

    /// <summary>Per-type push hook that wraps may install.</summary>
    public static class StackTraits<T>
    {
        public static Action<IntPtr, T> Push = (L, o) => ToLua.Push(L, o);
    }

    public static class TypeChecker
    {
        /// <summary>True when the value at pos is an enum value of exactly that type.</summary>
        public static bool CheckEnumType(Type type, IntPtr L, int pos)
        {
            object o = ToLua.ToObject(L, pos);
            return o != null && o.GetType() == type;
        }

        /// <summary>True when the value at pos is nil or can be taken as a value of the type.</summary>
        public static bool CheckType(Type type, IntPtr L, int pos)
        {
            object o = ToLua.ToObject(L, pos);
            return o == null ? !type.IsValueType : type.IsInstanceOfType(o);
        }
    }
}
