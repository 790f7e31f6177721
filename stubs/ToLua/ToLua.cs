// Stand-in for ToLua's ToLua static helpers (LuaInterface), over KeraLua.
using System;
using KeraLua;

namespace LuaInterface
{
    public static class ToLua
    {
        public static void CheckArgsCount(IntPtr L, int n)
        {
            int c = LuaDLL.lua_gettop(L);
            if (c != n) throw new LuaException($"no overload for method takes '{c}' arguments");
        }

        public static string CheckString(IntPtr L, int n)
        {
            var l = LuaDLL.S(L);
            switch (l.Type(n))
            {
                case LuaType.None:
                case LuaType.Nil: return null;
                case LuaType.String: return l.ToString(n, false);
                case LuaType.Number:
                    l.PushCopy(n);
                    string s = l.ToString(-1, false);
                    l.Pop(1);
                    return s;
            }
            throw LuaDLL.ArgError(L, n, "string");
        }

        static object CheckRef(IntPtr L, int n, LuaType t)
        {
            var l = LuaDLL.S(L);
            var ty = l.Type(n);
            if (ty <= LuaType.Nil) return null;
            if (ty != t) throw LuaDLL.ArgError(L, n, l.TypeName(t));
            return LuaState.Get(L).ToVar(l, n);
        }

        public static LuaTable CheckLuaTable(IntPtr L, int n) => (LuaTable)CheckRef(L, n, LuaType.Table);

        public static LuaFunction CheckLuaFunction(IntPtr L, int n) => (LuaFunction)CheckRef(L, n, LuaType.Function);

        public static object CheckObject<T>(IntPtr L, int n) => CheckObject(L, n, typeof(T));

        public static object CheckObject(IntPtr L, int n, Type t)
        {
            var l = LuaDLL.S(L);
            var ty = l.Type(n);
            if (ty <= LuaType.Nil) return null;
            if (t.IsEnum && ty == LuaType.Number) return Enum.ToObject(t, (long)l.ToNumber(n));
            object o = ty == LuaType.UserData ? ToObject(L, n) : null;
            if (o != null && t.IsInstanceOfType(o)) return o;
            throw new LuaException($"bad argument #{n} (expected {t.FullName}, got {(o != null ? o.GetType().FullName : l.TypeName(ty))})");
        }

        public static object ToObject(IntPtr L, int n) => LuaState.Get(L).ObjAt(LuaDLL.S(L), n);

        public static Type CheckMonoType(IntPtr L, int n)
        {
            var l = LuaDLL.S(L);
            if (l.Type(n) <= LuaType.Nil) return null;
            if (LuaState.Get(L).ObjAt(l, n) is Type t) return t;
            throw LuaDLL.ArgError(L, n, "Type");
        }

        public static string[] CheckStringArray(IntPtr L, int n)
        {
            var l = LuaDLL.S(L);
            var ty = l.Type(n);
            if (ty <= LuaType.Nil) return null;
            // Only a Lua table is accepted here, whereas ToLua also accepts an array pushed as
            // userdata.
            if (ty != LuaType.Table) throw LuaDLL.ArgError(L, n, "string[]");
            var a = new string[l.RawLen(n)];
            for (int i = 0; i < a.Length; i++)
            {
                l.RawGetInteger(n, i + 1);
                string s = l.Type(-1) == LuaType.String ? l.ToString(-1, false) : null;
                l.Pop(1);
                a[i] = s ?? throw new LuaException($"bad argument #{n} (string[] expected, element {i + 1} is not a string)");
            }
            return a;
        }

        public static void PushObject(IntPtr L, object o) => LuaState.Get(L).PushObj(LuaDLL.S(L), o);

        public static void PushSealed<T>(IntPtr L, T o) => PushObject(L, o);

        public static void Push(IntPtr L, object o) => LuaState.Get(L).PushVar(LuaDLL.S(L), o);

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int op_ToString(IntPtr L)
        {
            LuaDLL.lua_pushstring(L, ToObject(L, 1)?.ToString() ?? "nil");
            return 1;
        }
    }
}
