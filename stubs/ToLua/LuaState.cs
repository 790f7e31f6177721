// Stand-in for ToLua's LuaState (LuaInterface), over KeraLua.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;

namespace LuaInterface
{
    public class LuaState : IDisposable
    {
        const string Helpers = @"
local M, gc, eq, tostr = ...
local G, getters, setters, baseOf, byKey = _G, {}, {}, {}, {}
local function cnt(...) return select('#', ...), ... end
local function fin(n, a, ...)
    if n == 2 and a == M then error((...), 0) end
    if n > 0 then return a, ... end
end
local function wrap(f) return function(...) return fin(cnt(f(...))) end end
eq, tostr = wrap(eq), wrap(tostr)
local function lookup(c, o, k)
    repeat
        local v = rawget(c, k)
        if v ~= nil then return v end
        local g = getters[c][k]
        if g then return g(o) end
        c = byKey[baseOf[c]]
    until not c
end
local function assign(c, o, k, v)
    repeat
        local s = setters[c][k]
        if s then return s(o, v) end
        if getters[c][k] then error(""property '"" .. tostring(k) .. ""' is read-only"", 2) end
        c = byKey[baseOf[c]]
    until not c
    error(""field or property '"" .. tostring(k) .. ""' does not exist"", 2)
end
local function newclass(c, key, base)
    getters[c], setters[c], baseOf[c] = {}, {}, base
    if key then byKey[key] = c end
    local i = function(o, k) return lookup(c, o, k) end
    local ni = function(o, k, v) return assign(c, o, k, v) end
    c.__index, c.__newindex, c.__gc, c.__eq, c.__tostring = i, ni, gc, eq, tostr
    setmetatable(c, { __index = i, __newindex = ni })
end
local function regvar(c, k, g, s) getters[c][k], setters[c][k] = g, s end
local function walk(n, ...)
    local t = G
    for i = 1, n do
        local ty = type(t)
        if ty ~= 'table' and ty ~= 'userdata' then return nil end
        t = t[(select(i, ...))]
    end
    return t
end
local function get(...) return walk(select('#', ...), ...) end
local function set(v, ...)
    local n = select('#', ...)
    walk(n - 1, ...)[(select(n, ...))] = v
end
local function trace(m)
    m = tostring(m)
    return debug and debug.traceback(m, 2) or m
end
local function addsearcher(f) table.insert(package.searchers, 2, f) end
return wrap, newclass, regvar, get, set, trace, addsearcher";

        const int Reg = (int)LuaRegistry.Index;
        static readonly ConcurrentDictionary<IntPtr, LuaState> states = new ConcurrentDictionary<IntPtr, LuaState>();
        static readonly ConcurrentDictionary<Delegate, KeraLua.LuaFunction> fns = new ConcurrentDictionary<Delegate, KeraLua.LuaFunction>();
        internal Lua L;
        readonly List<object> objs = new List<object> { null };
        readonly Stack<int> freeHandles = new Stack<int>();
        readonly Dictionary<object, int> handles = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<Type, int> classes = new Dictionary<Type, int>();
        readonly int cacheRef, metaRef, wrapRef, classRef, varRef, getRef, setRef, searchRef;
        internal readonly int traceRef;

        public LuaState()
        {
            L = new Lua(false);
            L.Encoding = Encoding.UTF8;
            states[L.Handle] = this;
            L.OpenBasicLibrary();
            L.SetTop(0);
            L.NewTable();
            L.NewTable();
            L.PushString("__mode");
            L.PushString("v");
            L.RawSet(-3);
            L.SetMetaTable(-2);
            cacheRef = L.Ref(LuaRegistry.Index);
            L.LoadString(Helpers, "tolua");
            L.PushLightUserData(LuaDLL.Marker);
            L.PushCFunction(Tramp(Gc));
            L.PushCFunction(Tramp(Eq));
            L.PushCFunction(Tramp(ToLua.op_ToString));
            if (L.PCall(4, 7, 0) != LuaStatus.OK) throw new LuaException(L.ToString(-1, false));
            searchRef = L.Ref(LuaRegistry.Index);
            traceRef = L.Ref(LuaRegistry.Index);
            setRef = L.Ref(LuaRegistry.Index);
            getRef = L.Ref(LuaRegistry.Index);
            varRef = L.Ref(LuaRegistry.Index);
            classRef = L.Ref(LuaRegistry.Index);
            wrapRef = L.Ref(LuaRegistry.Index);
            L.NewTable();
            L.PushCopy(-1);
            metaRef = L.Ref(LuaRegistry.Index);
            NewClass(null, null);
            L.SetTop(0);
        }

        internal bool Disposed => L == null;

        internal static LuaState Get(IntPtr p)
        {
            if (states.TryGetValue(p, out var s)) return s;
            return states[Lua.FromIntPtr(p).MainThread.Handle];
        }

        static KeraLua.LuaFunction Tramp(LuaCSFunction f) => fns.GetOrAdd(f, _ => p =>
        {
            try { return f(p); }
            catch (Exception e) { return LuaDLL.toluaL_exception(p, e); }
        });

        static int Gc(IntPtr p)
        {
            var l = LuaDLL.S(p);
            if (l.Type(1) == LuaType.UserData) Get(p).Free(Marshal.ReadInt32(l.ToUserData(1)));
            return 0;
        }

        static int Eq(IntPtr p)
        {
            var s = Get(p);
            var l = LuaDLL.S(p);
            object a = s.ObjAt(l, 1);
            l.PushBoolean(a != null && a.Equals(s.ObjAt(l, 2)));
            return 1;
        }

        static int Loader(IntPtr p)
        {
            var l = LuaDLL.S(p);
            string name = l.ToString(1, false);
            byte[] b = LuaFileUtils.Instance?.ReadFile(name.Replace('.', '/'));
            if (b == null)
            {
                l.PushString("\n\tno file '" + name + "' in LuaFileUtils");
                return 1;
            }
            if (l.LoadBuffer(b, "@" + name) != LuaStatus.OK) return LuaDLL.luaL_throw(p, l.ToString(-1, false));
            return 1;
        }

        internal void PushFunction(Lua l, LuaCSFunction f)
        {
            l.RawGetInteger(Reg, wrapRef);
            l.PushCFunction(Tramp(f));
            l.PCall(1, 1, 0);
        }

        internal void SetFunction(Lua l, string name, LuaCSFunction f)
        {
            l.PushString(name);
            PushFunction(l, f);
            l.RawSet(-3);
        }

        void Free(int h)
        {
            object o = objs[h];
            objs[h] = null;
            freeHandles.Push(h);
            if (o != null && handles.TryGetValue(o, out int cur) && cur == h) handles.Remove(o);
        }

        internal object ObjAt(Lua l, int i)
        {
            if (l.Type(i) != LuaType.UserData) return null;
            i = l.AbsIndex(i);
            int h = Marshal.ReadInt32(l.ToUserData(i));
            l.RawGetInteger(Reg, cacheRef);
            l.RawGetInteger(-1, h);
            bool ok = l.RawEqual(-1, i);
            l.Pop(2);
            return ok ? objs[h] : null;
        }

        internal void PushObj(Lua l, object o)
        {
            if (o == null)
            {
                l.PushNil();
                return;
            }
            l.RawGetInteger(Reg, cacheRef);
            if (handles.TryGetValue(o, out int h))
            {
                if (l.RawGetInteger(-1, h) == LuaType.UserData)
                {
                    l.Remove(-2);
                    return;
                }
                l.Pop(1);
            }
            if (freeHandles.Count > 0) objs[h = freeHandles.Pop()] = o;
            else
            {
                h = objs.Count;
                objs.Add(o);
            }
            handles[o] = h;
            Marshal.WriteInt32(l.NewUserData(4), h);
            int meta = metaRef;
            for (var t = o.GetType(); t != null; t = t.BaseType)
                if (classes.TryGetValue(t, out int m))
                {
                    meta = m;
                    break;
                }
            l.RawGetInteger(Reg, meta);
            l.SetMetaTable(-2);
            l.PushCopy(-1);
            l.RawSetInteger(-3, h);
            l.Remove(-2);
        }

        internal object ToVar(Lua l, int i)
        {
            switch (l.Type(i))
            {
                case LuaType.Boolean: return l.ToBoolean(i);
                case LuaType.Number: return l.IsInteger(i) ? l.ToInteger(i) : (object)l.ToNumber(i);
                case LuaType.String: return l.ToString(i, false);
                case LuaType.UserData: return ObjAt(l, i);
                case LuaType.Table:
                    l.PushCopy(i);
                    return new LuaTable(this, l.Ref(LuaRegistry.Index));
                case LuaType.Function:
                    l.PushCopy(i);
                    return new LuaFunction(this, l.Ref(LuaRegistry.Index));
                default: return null;
            }
        }

        internal void PushVar(Lua l, object o)
        {
            switch (o)
            {
                case null: l.PushNil(); break;
                case string s: l.PushString(s); break;
                case bool b: l.PushBoolean(b); break;
                case int or long or short or byte or uint or sbyte or ushort: l.PushInteger(Convert.ToInt64(o)); break;
                case float or double or decimal: l.PushNumber(Convert.ToDouble(o)); break;
                case LuaBaseRef r: l.RawGetInteger(Reg, r.Ref); break;
                case string[] a:
                    l.CreateTable(a.Length, 0);
                    for (int k = 0; k < a.Length; k++)
                    {
                        LuaDLL.lua_pushstring(l.Handle, a[k]);
                        l.RawSetInteger(-2, k + 1);
                    }
                    break;
                default: PushObj(l, o); break;
            }
        }

        internal int Begin(int fref)
        {
            if (Disposed) throw new LuaException("LuaState has been disposed");
            int top = L.GetTop();
            L.CheckStack(20);
            L.RawGetInteger(Reg, traceRef);
            L.RawGetInteger(Reg, fref);
            return top;
        }

        internal object End(int top, bool want)
        {
            var st = L.PCall(L.GetTop() - top - 2, want ? 1 : 0, top + 1);
            object r = st != LuaStatus.OK ? L.ToString(-1, false) : want ? ToVar(L, -1) : null;
            L.SetTop(top);
            if (st != LuaStatus.OK) throw new LuaException((string)r);
            return r;
        }

        internal object Call(int fref, bool want, params object[] args)
        {
            int top = Begin(fref);
            foreach (var a in args) PushVar(L, a);
            return End(top, want);
        }

        void Run(byte[] code, string name)
        {
            int top = L.GetTop();
            L.RawGetInteger(Reg, traceRef);
            if (L.LoadBuffer(code, name) != LuaStatus.OK)
            {
                string m = L.ToString(-1, false);
                L.SetTop(top);
                throw new LuaException(m);
            }
            End(top, false);
        }

        void Parent()
        {
            if (L.GetTop() == 0) L.PushGlobalTable();
        }

        void NewClass(string key, string baseKey)
        {
            L.RawGetInteger(Reg, classRef);
            L.PushCopy(-2);
            LuaDLL.lua_pushstring(L.Handle, key);
            LuaDLL.lua_pushstring(L.Handle, baseKey);
            L.PCall(3, 0, 0);
        }

        void NewTableIn(string name)
        {
            Parent();
            L.NewTable();
            L.PushString(name);
            L.PushCopy(-2);
            L.RawSet(-4);
        }

        public void BeginModule(string name)
        {
            if (name == null)
            {
                L.PushGlobalTable();
                return;
            }
            Parent();
            L.PushString(name);
            if (L.RawGet(-2) != LuaType.Table)
            {
                L.Pop(1);
                NewTableIn(name);
            }
        }

        public void EndModule() => L.Pop(1);

        public void BeginClass(Type t, Type baseType, string name = null)
        {
            NewTableIn(name ?? t.Name);
            L.PushCopy(-1);
            classes[t] = L.Ref(LuaRegistry.Index);
            NewClass(t.FullName, baseType?.FullName);
        }

        public void EndClass() => L.Pop(1);

        public void BeginStaticLibs(string name)
        {
            NewTableIn(name);
            NewClass(null, null);
        }

        public void EndStaticLibs() => L.Pop(1);

        public void BeginPreLoad()
        {
            L.PushGlobalTable();
            L.PushString("package");
            L.RawGet(-2);
            L.PushString("preload");
            L.RawGet(-2);
            L.Remove(-2);
            L.Remove(-2);
        }

        public void EndPreLoad() => L.Pop(1);

        public void RegFunction(string name, LuaCSFunction f) => SetFunction(L, name, f);

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            L.RawGetInteger(Reg, varRef);
            L.PushCopy(-2);
            L.PushString(name);
            if (get != null) PushFunction(L, get); else L.PushNil();
            if (set != null) PushFunction(L, set); else L.PushNil();
            L.PCall(4, 0, 0);
        }

        public void OpenLibs()
        {
            L.OpenLibs();
            int top = Begin(searchRef);
            PushFunction(L, Loader);
            End(top, false);
        }

        /// <summary>
        /// Unlike ToLua, whose Start also loads its base Lua libraries, this stub only clears the
        /// stack.
        /// </summary>
        public void Start()
        {
            L.SetTop(0);
        }

        public void DoFile(string name)
        {
            byte[] b = LuaFileUtils.Instance?.ReadFile(name);
            if (b == null) throw new LuaException("cannot open " + name);
            Run(b, "@" + name);
        }

        public void DoString(string chunk, string chunkName = "chunk") => Run(Encoding.UTF8.GetBytes(chunk), chunkName);

        public object this[string name]
        {
            get => Call(getRef, true, name.Split('.'));
            set
            {
                var parts = name.Split('.');
                var args = new object[parts.Length + 1];
                args[0] = value;
                parts.CopyTo(args, 1);
                Call(setRef, false, args);
            }
        }

        public LuaFunction GetFunction(string name, bool logMiss = true)
        {
            object o = this[name];
            if (o is LuaFunction f) return f;
            (o as LuaBaseRef)?.Dispose();
            if (logMiss) Debugger.LogWarning("Lua function " + name + " not exists");
            return null;
        }

        public LuaTable GetTable(string name)
        {
            object o = this[name];
            if (o is LuaTable t) return t;
            (o as LuaBaseRef)?.Dispose();
            return null;
        }

        public void Dispose()
        {
            if (L == null) return;
            IntPtr h = L.Handle;
            L.Dispose();
            states.TryRemove(h, out _);
            L = null;
        }
    }
}
