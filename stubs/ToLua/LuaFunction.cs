// Stand-in for tolua's LuaInterface.LuaBaseRef, LuaFunction and LuaTable: C# handles on Lua
// values, each holding a registry reference (luaL_ref) and its LuaState. Calls run protected;
// a Lua error throws LuaException carrying Lua's message.
using System;
using System.Collections.Generic;
using System.Text;
using KeraLua;

namespace LuaInterface
{
    public abstract class LuaBaseRef : IDisposable
    {
        protected LuaState state;
        protected int reference;

        protected LuaBaseRef(IntPtr L, int index)
        {
            state = LuaState.Get(L);
            var l = LuaState.LuaOf(L);
            l.PushCopy(index);
            reference = l.Ref(LuaRegistry.Index);
        }

        public LuaState GetLuaState() => state;
        protected Lua Main => state.lua ?? throw new LuaException("the LuaState is disposed");

        internal void PushSelf(IntPtr L) => LuaState.LuaOf(L).RawGetInteger(LuaRegistry.Index, reference);

        public void Dispose()
        {
            if (reference > 0 && !state.Disposed) Main.Unref(LuaRegistry.Index, reference);
            reference = 0;
            GC.SuppressFinalize(this);
        }

        // The registry slot is freed on the Lua thread later (LuaState.StepCollect).
        ~LuaBaseRef() { if (!state.Disposed) state.ReleaseRef(reference); }

        public override bool Equals(object o) => o is LuaBaseRef r && r.state == state && RawEquals(r);
        public override int GetHashCode() => state.GetHashCode();

        bool RawEquals(LuaBaseRef r)
        {
            var l = Main;
            PushSelf(l.Handle);
            r.PushSelf(l.Handle);
            bool eq = l.RawEqual(-1, -2);
            l.Pop(2);
            return eq;
        }

        /// <summary>Calls the function on top of the stack (below its args) with protection; returns all results.</summary>
        internal static object[] PCallResults(Lua l, int baseTop, int nargs)
        {
            var status = l.PCall(nargs, -1, 0);
            if (status != LuaStatus.OK)
            {
                string msg = ToLua.ErrorText(l, -1);
                l.SetTop(baseTop);
                throw new LuaException(msg);
            }
            var results = ToLua.ToParamsObject(l.Handle, baseTop + 1, l.GetTop() - baseTop);
            l.SetTop(baseTop);
            return results;
        }

        internal static void PushArgList(Lua l, object[] args)
        {
            if (args == null) return;
            l.CheckStack(args.Length + 1);
            foreach (object a in args) ToLua.Push(l.Handle, a);
        }

        /// <summary>Converts a value from Lua to R (a Lua table to object[] when R is object[]).</summary>
        internal static R Convert<R>(object v, object[] all = null)
        {
            if (typeof(R) == typeof(object[]))
            {
                if (v is LuaTable t) return (R)(object)t.ToArray();
                return (R)(object)(all != null && all.Length > 0 ? all : null);
            }
            if (v == null) return default;
            if (v is R r) return r;
            Type target = Nullable.GetUnderlyingType(typeof(R)) ?? typeof(R);
            if (target.IsEnum) return (R)Enum.ToObject(target, System.Convert.ToInt64(v));
            return (R)System.Convert.ChangeType(v, target);
        }
    }

    public class LuaFunction : LuaBaseRef
    {
        readonly Stack<int> pcallTops = new Stack<int>();

        public LuaFunction(IntPtr L, int index) : base(L, index) { }

        object[] CallArgs(object[] args)
        {
            var l = Main;
            int top = l.GetTop();
            PushSelf(l.Handle);
            PushArgList(l, args);
            return PCallResults(l, top, args == null ? 0 : args.Length);
        }

        public void Call() => CallArgs(null);
        public void Call(params object[] args) => CallArgs(args ?? new object[] { null });
        public void Call<T1>(T1 a1) => CallArgs(new object[] { a1 });
        public void Call<T1, T2>(T1 a1, T2 a2) => CallArgs(new object[] { a1, a2 });
        public void Call<T1, T2, T3>(T1 a1, T2 a2, T3 a3) => CallArgs(new object[] { a1, a2, a3 });
        public void Call<T1, T2, T3, T4>(T1 a1, T2 a2, T3 a3, T4 a4) => CallArgs(new object[] { a1, a2, a3, a4 });


        public R Invoke<R>()
        {
            var r = CallArgs(null);
            return Convert<R>(r.Length > 0 ? r[0] : null, r);
        }

        /// <summary>Calls with one argument (an object[] argument is spread into several) and converts the first result.</summary>
        public R Invoke<T1, R>(T1 a1)
        {
            var r = CallArgs(a1 is object[] arr ? arr : new object[] { a1 });
            return Convert<R>(r.Length > 0 ? r[0] : null, r);
        }

        public R Invoke<T1, T2, R>(T1 a1, T2 a2)
        {
            var r = CallArgs(new object[] { a1, a2 });
            return Convert<R>(r.Length > 0 ? r[0] : null, r);
        }

        // Step-by-step call: BeginPCall, Push/PushArgs, PCall, EndPCall.
        public void BeginPCall()
        {
            var l = Main;
            pcallTops.Push(l.GetTop());
            PushSelf(l.Handle);
        }

        public void Push(object o) => ToLua.Push(Main.Handle, o);

        public void PushArgs(object[] args) => PushArgList(Main, args);

        public void PCall()
        {
            var l = Main;
            int top = pcallTops.Peek();
            var status = l.PCall(l.GetTop() - top - 1, -1, 0);
            if (status != LuaStatus.OK)
            {
                string msg = ToLua.ErrorText(l, -1);
                l.SetTop(top);
                pcallTops.Pop();
                throw new LuaException(msg);
            }
        }

        public void EndPCall()
        {
            if (pcallTops.Count > 0) Main.SetTop(pcallTops.Pop());
        }
    }

    public class LuaTable : LuaBaseRef
    {
        public LuaTable(IntPtr L, int index) : base(L, index) { }

        /// <summary>A field (metamethods apply).</summary>
        public object this[string key]
        {
            get
            {
                var l = Main;
                PushSelf(l.Handle);
                state.GetFieldProtected(key);
                object o = ToLua.ToObject(l.Handle, -1);
                l.Pop(1);
                return o;
            }
            set
            {
                PushSelf(Main.Handle);
                state.SetFieldProtected(key, value);
            }
        }

        /// <summary>A raw element.</summary>
        public object this[int key]
        {
            get
            {
                var l = Main;
                PushSelf(l.Handle);
                l.RawGetInteger(-1, key);
                object o = ToLua.ToObject(l.Handle, -1);
                l.Pop(2);
                return o;
            }
            set
            {
                var l = Main;
                PushSelf(l.Handle);
                ToLua.Push(l.Handle, value);
                l.RawSetInteger(-2, key);
                l.Pop(1);
            }
        }

        public int Length
        {
            get
            {
                var l = Main;
                PushSelf(l.Handle);
                int n = (int)l.RawLen(-1);
                l.Pop(1);
                return n;
            }
        }

        /// <summary>Elements 1..n as ToObject gives them.</summary>
        public object[] ToArray()
        {
            int n = Length;
            var a = new object[n];
            for (int i = 0; i < n; i++) a[i] = this[i + 1];
            return a;
        }

        /// <summary>The function in field name, or null.</summary>
        public LuaFunction GetLuaFunction(string name) => this[name] as LuaFunction;

        object[] CallField(string name, object[] args)
        {
            var l = Main;
            int top = l.GetTop();
            PushSelf(l.Handle);
            state.GetFieldProtected(name);
            if (l.Type(-1) != LuaType.Function)
            {
                l.SetTop(top);
                throw new LuaException($"Lua function {name} not exists");
            }
            PushArgList(l, args);
            return PCallResults(l, top, args == null ? 0 : args.Length);
        }

        public void Call(string name) => CallField(name, null);
        public void Call(string name, params object[] args) => CallField(name, args);
        public void Call<T1>(string name, T1 a1) => CallField(name, new object[] { a1 });
        public void Call<T1, T2>(string name, T1 a1, T2 a2) => CallField(name, new object[] { a1, a2 });
        public void Call<T1, T2, T3>(string name, T1 a1, T2 a2, T3 a3) => CallField(name, new object[] { a1, a2, a3 });
        public void Call<T1, T2, T3, T4>(string name, T1 a1, T2 a2, T3 a3, T4 a4) => CallField(name, new object[] { a1, a2, a3, a4 });

        /// <summary>Calls the field function with no arguments and converts its first result.</summary>
        public R Invoke<R>(string name)
        {
            var r = CallField(name, null);
            return Convert<R>(r.Length > 0 ? r[0] : null, r);
        }

        public R Invoke<T1, R>(string name, T1 a1)
        {
            var r = CallField(name, new object[] { a1 });
            return Convert<R>(r.Length > 0 ? r[0] : null, r);
        }

        public override string ToString() => "LuaTable";
    }
}
