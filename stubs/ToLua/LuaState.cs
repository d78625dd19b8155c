// Stand-in for tolua's LuaInterface.LuaState: a real Lua 5.4 state (KeraLua) with the standard
// libraries, search paths for DoFile/require, and tolua-style class registration
// (BeginClass/RegFunction/RegVar/EndClass, BeginEnum/EndEnum).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;

namespace LuaInterface
{
    public class LuaState : IDisposable
    {
        // Lua side of the class machinery. C functions registered by wraps never raise Lua errors
        // themselves: they return (ERR, message) and `chk`, a Lua function, raises the error, so no
        // longjmp ever crosses a managed frame.
        const string Bootstrap = @"
local ERR, gc, tostr = ...
local rawget, rawset, error, setmetatable, tostring = rawget, rawset, error, setmetatable, tostring
local info = {}
local function chk(a, ...)
  if a == ERR then error((...), 2) end
  return a, ...
end
local function wrap(f) return function(...) return chk(f(...)) end end
local function find(c, k)
  while c do
    local v = rawget(c, k)
    if v ~= nil then return v, false end
    local i = info[c]
    if not i then return nil end
    v = i.get[k]
    if v then return v, true end
    c = i.base
  end
end
local function setter(c, k)
  while c do
    local i = info[c]
    if not i then return nil end
    local s = i.set[k]
    if s then return s end
    if i.get[k] then return false end
    c = i.base
  end
end
local M = {info = info, wrap = wrap}
function M.newclass(cls, name)
  info[cls] = {get = {}, set = {}, name = name}
  cls.__name = name
  cls.__gc = gc
  cls.__index = function(o, k)
    local v, g = find(cls, k)
    if g then return chk(v(o)) end
    return v
  end
  cls.__newindex = function(o, k, v)
    local s = setter(cls, k)
    if s then return chk(s(o, v)) end
    if s == false then error(""property '"" .. tostring(k) .. ""' of "" .. name .. "" is read-only"", 2) end
    error(""field or property '"" .. tostring(k) .. ""' does not exist in "" .. name, 2)
  end
  setmetatable(cls, {
    __index = function(t, k)
      local v, g = find(cls, k)
      if g then return chk(v(t)) end
      return v
    end,
    __newindex = function(t, k, v)
      local s = setter(cls, k)
      if s then return chk(s(t, v)) end
      if s == false then error(""property '"" .. tostring(k) .. ""' of "" .. name .. "" is read-only"", 2) end
      rawset(t, k, v)
    end,
  })
end
function M.get(t, k) return t[k] end
function M.set(t, k, v) t[k] = v end
function M.regfunc(cls, name, f) rawset(cls, name, wrap(f)) end
function M.regvar(cls, name, g, s) info[cls].get[name] = g; info[cls].set[name] = s end
function M.setbase(cls, base) info[cls].base = base end
function M.enumdefaults(cls) if rawget(cls, '__tostring') == nil then rawset(cls, '__tostring', wrap(tostr)) end end
local generic = {__name = 'System.Object', __gc = gc, __tostring = wrap(tostr)}
info[generic] = {get = {}, set = {}, name = 'System.Object'}
M.generic = generic
M.cache = setmetatable({}, {__mode = 'v'})
return M
";
        internal static readonly IntPtr ErrTag = new IntPtr(0x7E57EA1);
        static readonly ConcurrentDictionary<IntPtr, LuaState> states = new ConcurrentDictionary<IntPtr, LuaState>();
        static readonly ConcurrentDictionary<IntPtr, string> pendingErrors = new ConcurrentDictionary<IntPtr, string>();

        internal Lua lua;
        readonly List<object> keepAlive = new List<object>();     // delegates handed to native Lua
        readonly List<string> searchPaths = new List<string>();
        readonly ConcurrentQueue<int> deadRefs = new ConcurrentQueue<int>();
        int helpers, infoRef, cacheRef, genericRef;

        // C# objects living in Lua as full userdata holding an int id.
        readonly Dictionary<object, int> objToId = new Dictionary<object, int>(new IdentityComparer());
        readonly Dictionary<int, object> idToObj = new Dictionary<int, object>();
        int nextId = 1;

        // Registered classes.
        readonly Dictionary<Type, int> classRefs = new Dictionary<Type, int>();
        readonly Dictionary<Type, Type> declaredBase = new Dictionary<Type, Type>();
        readonly Dictionary<Type, int> metaCache = new Dictionary<Type, int>();
        Type curType;
        int curCls;

        public IntPtr L => lua.Handle;

        public LuaState()
        {
            lua = new Lua(true);
            lua.Encoding = Encoding.UTF8;
            states[lua.Handle] = this;
            if (lua.LoadString(Bootstrap, "=tolua") != LuaStatus.OK) throw new LuaException(lua.ToString(-1, false));
            lua.PushLightUserData(ErrTag);
            lua.PushCFunction(Keep<KeraLua.LuaFunction>(GcObject));
            lua.PushCFunction(Keep(Trampoline(ToLua.op_ToString)));
            Check(lua.PCall(3, 1, 0));
            lua.PushCopy(-1);
            helpers = lua.Ref(LuaRegistry.Index);
            infoRef = FieldRef("info");
            cacheRef = FieldRef("cache");
            genericRef = FieldRef("generic");
            lua.Pop(1);
            lua.PushCFunction(Keep<KeraLua.LuaFunction>(Print));
            lua.SetGlobal("print");
        }

        /// <summary>Lua's print goes to Debug.Log, as under tolua.</summary>
        static int Print(IntPtr L)
        {
            var l = Lua.FromIntPtr(L);
            var sb = new StringBuilder();
            for (int i = 1, n = l.GetTop(); i <= n; i++)
                sb.Append(i > 1 ? "\t" : "").Append(l.ToString(i, true));
            UnityEngine.Debug.Log(sb.ToString());
            return 0;
        }

        int FieldRef(string name)
        {
            lua.GetField(-1, name);
            return lua.Ref(LuaRegistry.Index);
        }

        T Keep<T>(T d) { keepAlive.Add(d); return d; }

        internal static LuaState Get(IntPtr L)
        {
            if (states.TryGetValue(L, out LuaState s)) return s;
            var l = Lua.FromIntPtr(L);                       // a coroutine: find its main thread
            l.RawGetInteger(LuaRegistry.Index, 1);
            IntPtr main = l.ToPointer(-1);
            l.Pop(1);
            if (states.TryGetValue(main, out s)) return s;
            throw new LuaException("no LuaState for this lua_State");
        }

        internal static Lua LuaOf(IntPtr L) => Lua.FromIntPtr(L);

        // ---- errors recorded by toluaL_exception / luaL_throw, raised once the wrap has returned ----

        internal static void RecordError(IntPtr L, string msg) => pendingErrors[L] = msg ?? "error";

        /// <summary>The native function Lua calls for a wrap: runs it, and reports a recorded error as (ERR, msg).</summary>
        internal static KeraLua.LuaFunction Trampoline(LuaCSFunction f)
        {
            return L =>
            {
                int n;
                try { n = f(L); }
                catch (Exception e) { RecordError(L, e.Message); n = 0; }
                if (!pendingErrors.TryRemove(L, out string err)) return n;
                var l = Lua.FromIntPtr(L);
                l.PushLightUserData(ErrTag);
                l.PushBuffer(Encoding.UTF8.GetBytes(err));
                return 2;
            };
        }

        /// <summary>Pushes f as a Lua function whose C# errors become Lua errors.</summary>
        internal void PushFunction(IntPtr L, LuaCSFunction f)
        {
            var l = Lua.FromIntPtr(L);
            l.RawGetInteger(LuaRegistry.Index, helpers);
            l.GetField(-1, "wrap");
            l.Remove(-2);
            l.PushCFunction(Keep(Trampoline(f)));
            l.Call(1, 1);
        }

        /// <summary>Pushes t[key] (metamethods apply, errors become LuaException) for the table on top, which is popped.</summary>
        internal void GetFieldProtected(string key)
        {
            var l = lua;
            l.RawGetInteger(LuaRegistry.Index, helpers);
            l.GetField(-1, "get");
            l.Remove(-2);
            l.Rotate(-2, 1);
            l.PushString(key);
            Check(l.PCall(2, 1, 0));
        }

        /// <summary>t[key] = value for the table on top, which is popped.</summary>
        internal void SetFieldProtected(string key, object value)
        {
            var l = lua;
            l.RawGetInteger(LuaRegistry.Index, helpers);
            l.GetField(-1, "set");
            l.Remove(-2);
            l.Rotate(-2, 1);
            l.PushString(key);
            ToLua.Push(l.Handle, value);
            Check(l.PCall(3, 0, 0));
        }

        void Check(LuaStatus status)
        {
            if (status == LuaStatus.OK) return;
            string msg = ToLua.ErrorText(lua, -1);
            lua.Pop(1);
            throw new LuaException(msg);
        }

        // ---- running code ----

        public void Start() { }

        public void AddSearchPath(string dir)
        {
            dir = Path.GetFullPath(dir).Replace('\\', '/').TrimEnd('/');
            searchPaths.Remove(dir);
            searchPaths.Insert(0, dir);
            lua.GetGlobal("package");
            lua.GetField(-1, "path");
            string old = lua.ToString(-1, false);
            lua.Pop(1);
            lua.PushString(dir + "/?.lua;" + old);
            lua.SetField(-2, "path");
            lua.Pop(1);
        }

        /// <summary>Runs a file found on the search paths (".lua" may be left out).</summary>
        public void DoFile(string fileName)
        {
            string path = FindFile(fileName) ?? throw new LuaException("cannot open " + fileName + ": not found on the search paths");
            Run(File.ReadAllBytes(path), "@" + path);
        }

        public void DoString(string chunk, string chunkName = "LuaState.DoString")
        {
            Run(Encoding.UTF8.GetBytes(chunk), chunkName);
        }

        string FindFile(string name)
        {
            if (Path.IsPathRooted(name)) return File.Exists(name) ? name : null;
            foreach (string dir in searchPaths)
            {
                foreach (string n in new[] { name, name + ".lua" })
                {
                    string p = Path.Combine(dir, n);
                    if (File.Exists(p)) return p;
                }
            }
            return null;
        }

        void Run(byte[] code, string chunkName)
        {
            ProcessDeadRefs();
            int top = lua.GetTop();
            try
            {
                Check(lua.LoadBuffer(code, chunkName));
                Check(lua.PCall(0, 0, 0));
            }
            finally { lua.SetTop(top); }
        }

        /// <summary>Pushes the value at a dotted path of the globals ("a.b.c"), nil when absent.</summary>
        void PushPath(string path)
        {
            lua.PushGlobalTable();
            foreach (string part in path.Split('.'))
            {
                if (lua.Type(-1) != LuaType.Table) { lua.Pop(1); lua.PushNil(); return; }
                lua.PushString(part);
                lua.RawGet(-2);
                lua.Remove(-2);
            }
        }

        object GetPath(string path, LuaType want)
        {
            int top = lua.GetTop();
            PushPath(path);
            object o = lua.Type(-1) == want ? ToLua.ToObject(lua.Handle, -1) : null;
            lua.SetTop(top);
            return o;
        }

        /// <summary>
        /// A path that is missing, or that holds a value of another type, gives null here with
        /// nothing logged, whereas tolua's GetTable and GetFunction log an error for a miss unless
        /// their caller turns that off.
        /// </summary>
        public LuaTable GetTable(string path) => (LuaTable)GetPath(path, LuaType.Table);
        public LuaFunction GetFunction(string path) => (LuaFunction)GetPath(path, LuaType.Function);

        /// <summary>Reads a value at a dotted path of the globals, or sets a global.</summary>
        public object this[string path]
        {
            get
            {
                int top = lua.GetTop();
                PushPath(path);
                object o = ToLua.ToObject(lua.Handle, -1);
                lua.SetTop(top);
                return o;
            }
            set
            {
                ToLua.Push(lua.Handle, value);
                lua.SetGlobal(path);
            }
        }

        public void LuaGetField(int index, string name) => lua.GetField(index, name);
        public void LuaSetField(int index, string name) => lua.SetField(index, name);

        /// <summary>Calls a library opener; what it returns (the module) stays on the stack.</summary>
        public void OpenLibs(LuaCSFunction open)
        {
            int top = lua.GetTop();
            int n = open(lua.Handle);
            if (n == 0) lua.PushNil();
            else if (n > 1) lua.SetTop(top + 1);
        }

        /// <summary>A step of the garbage collector, and release of refs dropped by C#.</summary>
        public void StepCollect()
        {
            ProcessDeadRefs();
            lua.GarbageCollector(KeraLua.LuaGC.Step, 0);
        }

        internal void ReleaseRef(int reference) { if (reference > 0) deadRefs.Enqueue(reference); }

        void ProcessDeadRefs()
        {
            while (deadRefs.TryDequeue(out int r)) lua.Unref(LuaRegistry.Index, r);
        }

        public void Dispose()
        {
            if (lua == null) return;
            lua.Close();
            states.TryRemove(lua.Handle, out _);
            lua = null;
        }

        internal bool Disposed => lua == null;

        // ---- class registration ----

        public void BeginClass(Type t, Type baseType, string name = null)
        {
            curType = t;
            declaredBase[t] = baseType;
            string full = t.FullName.Replace('+', '.');
            if (name != null)
            {
                int dot = full.LastIndexOf('.');
                full = dot < 0 ? name : full.Substring(0, dot + 1) + name;
            }
            // Get or create the nested tables down to the class table.
            lua.PushGlobalTable();
            foreach (string part in full.Split('.'))
            {
                lua.GetField(-1, part);
                if (lua.Type(-1) != LuaType.Table)
                {
                    lua.Pop(1);
                    lua.NewTable();
                    lua.PushCopy(-1);
                    lua.SetField(-3, part);
                }
                lua.Remove(-2);
            }
            curCls = lua.Ref(LuaRegistry.Index);
            CallHelper("newclass", curCls, full);
        }

        public void BeginEnum(Type t) => BeginClass(t, null);

        public void RegFunction(string name, LuaCSFunction f)
        {
            lua.RawGetInteger(LuaRegistry.Index, helpers);
            lua.GetField(-1, "regfunc");
            lua.RawGetInteger(LuaRegistry.Index, curCls);
            lua.PushString(name);
            lua.PushCFunction(Keep(Trampoline(f)));
            Check(lua.PCall(3, 0, 0));
            lua.Pop(1);
        }

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            lua.RawGetInteger(LuaRegistry.Index, helpers);
            lua.GetField(-1, "regvar");
            lua.RawGetInteger(LuaRegistry.Index, curCls);
            lua.PushString(name);
            if (get != null) lua.PushCFunction(Keep(Trampoline(get))); else lua.PushNil();
            if (set != null) lua.PushCFunction(Keep(Trampoline(set))); else lua.PushNil();
            Check(lua.PCall(4, 0, 0));
            lua.Pop(1);
        }

        public void EndClass()
        {
            classRefs[curType] = curCls;
            metaCache.Clear();
            // (Re)link every registered class to its nearest registered base, whatever the order of registration.
            foreach (var kv in classRefs)
            {
                int baseRef = 0;
                for (Type b = declaredBase[kv.Key]; b != null && baseRef == 0; b = b.BaseType)
                    classRefs.TryGetValue(b, out baseRef);
                CallHelper("setbase", kv.Value, baseRef);
            }
            curType = null;
        }

        public void EndEnum()
        {
            CallHelper("enumdefaults", curCls, null);
            EndClass();
        }

        void CallHelper(string fn, int clsRef, object arg)
        {
            lua.RawGetInteger(LuaRegistry.Index, helpers);
            lua.GetField(-1, fn);
            lua.RawGetInteger(LuaRegistry.Index, clsRef);
            if (arg is int r) { if (r > 0) lua.RawGetInteger(LuaRegistry.Index, r); else lua.PushNil(); }
            else if (arg is string s) lua.PushString(s);
            else lua.PushNil();
            Check(lua.PCall(2, 0, 0));
            lua.Pop(1);
        }

        // ---- C# objects as userdata ----

        int MetatableFor(Type t)
        {
            if (metaCache.TryGetValue(t, out int r)) return r;
            int found = genericRef;
            for (Type b = t; b != null; b = b.BaseType)
                if (classRefs.TryGetValue(b, out int c)) { found = c; break; }
            metaCache[t] = found;
            return found;
        }

        /// <summary>Pushes o as a full userdata; the same object pushed again gives the same Lua value.</summary>
        internal void PushUserData(IntPtr L, object o)
        {
            var l = Lua.FromIntPtr(L);
            l.RawGetInteger(LuaRegistry.Index, cacheRef);
            if (objToId.TryGetValue(o, out int id))
            {
                if (l.RawGetInteger(-1, id) == LuaType.UserData) { l.Remove(-2); return; }
                l.Pop(1);
            }
            id = nextId++;
            objToId[o] = id;
            idToObj[id] = o;
            IntPtr mem = l.NewUserData(sizeof(int));
            Marshal.WriteInt32(mem, id);
            l.RawGetInteger(LuaRegistry.Index, MetatableFor(o.GetType()));
            l.SetMetaTable(-2);
            l.PushCopy(-1);
            l.RawSetInteger(-3, id);
            l.Remove(-2);
        }

        /// <summary>The C# object of a userdata made by PushUserData, else null (ours is true when it is one).</summary>
        internal object ToUserDataObject(IntPtr L, int index, out bool ours)
        {
            ours = false;
            var l = Lua.FromIntPtr(L);
            index = l.AbsIndex(index);
            if (!l.GetMetaTable(index)) return null;
            l.RawGetInteger(LuaRegistry.Index, infoRef);
            l.Rotate(-2, 1);
            ours = l.RawGet(-2) != LuaType.Nil;
            l.Pop(2);
            if (!ours) return null;
            int id = Marshal.ReadInt32(l.ToUserData(index));
            return idToObj.TryGetValue(id, out object o) ? o : null;
        }

        static int GcObject(IntPtr L)
        {
            if (!states.TryGetValue(L, out LuaState s) && !TryGet(L, out s)) return 0;
            IntPtr mem = Lua.FromIntPtr(L).ToUserData(1);
            if (mem == IntPtr.Zero) return 0;
            int id = Marshal.ReadInt32(mem);
            if (s.idToObj.TryGetValue(id, out object o))
            {
                s.idToObj.Remove(id);
                if (s.objToId.TryGetValue(o, out int cur) && cur == id) s.objToId.Remove(o);
            }
            return 0;
        }

        static bool TryGet(IntPtr L, out LuaState s)
        {
            try { s = Get(L); return true; } catch (LuaException) { s = null; return false; }
        }

        /// <summary>Reference identity for objects, value equality for boxed values (enums).</summary>
        sealed class IdentityComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => a is ValueType ? a.Equals(b) : ReferenceEquals(a, b);
            public int GetHashCode(object o) => o is ValueType ? o.GetHashCode() : RuntimeHelpers.GetHashCode(o);
        }
    }
}
