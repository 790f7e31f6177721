// Stand-in for ToLua's LuaDLL, LuaCSFunction, attributes, Debugger, LuaException and LuaConst (LuaInterface), over KeraLua.
using System;
using KeraLua;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr L);

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type t) { }
    }

    public class NoToLuaAttribute : Attribute { }

    public class LuaException : Exception
    {
        public LuaException(string msg) : base(msg) { }
    }

    public static class Debugger
    {
        public static void Log(string s) => UnityEngine.Debug.Log(s);
        public static void LogWarning(string s) => UnityEngine.Debug.LogWarning(s);
        public static void LogError(string s) => UnityEngine.Debug.LogError(s);
    }

    public static class LuaConst
    {
        public static bool openLuaSocket = true;
        public static string luaDir = UnityEngine.Application.dataPath + "/Lua";
    }

    public static class LuaDLL
    {
        internal static readonly IntPtr Marker = System.Runtime.InteropServices.Marshal.AllocHGlobal(1);

        internal static Lua S(IntPtr L) => Lua.FromIntPtr(L);

        internal static LuaException ArgError(IntPtr L, int n, string expected)
        {
            var l = S(L);
            return new LuaException($"bad argument #{n} ({expected} expected, got {l.TypeName(l.Type(n))})");
        }

        public static int lua_gettop(IntPtr L) => S(L).GetTop();

        public static void lua_pushstring(IntPtr L, string s)
        {
            if (s == null) S(L).PushNil(); else S(L).PushString(s);
        }

        public static void lua_pushinteger(IntPtr L, long n) => S(L).PushInteger(n);
        public static void lua_pushboolean(IntPtr L, bool b) => S(L).PushBoolean(b);
        public static void lua_pushnumber(IntPtr L, double d) => S(L).PushNumber(d);
        public static void lua_pushnil(IntPtr L) => S(L).PushNil();

        public static double luaL_checknumber(IntPtr L, int n)
        {
            var l = S(L);
            if (!l.IsNumber(n)) throw ArgError(L, n, "number");
            return l.ToNumber(n);
        }

        public static bool luaL_checkboolean(IntPtr L, int n)
        {
            var l = S(L);
            if (l.Type(n) != LuaType.Boolean) throw ArgError(L, n, "boolean");
            return l.ToBoolean(n);
        }

        public static long tolua_checkint64(IntPtr L, int n)
        {
            var l = S(L);
            if (l.IsInteger(n)) return l.ToInteger(n);
            if (!l.IsNumber(n)) throw ArgError(L, n, "int64");
            return (long)l.ToNumber(n);
        }

        /// <summary>
        /// Unlike ToLua, where this raises the Lua error at once, this stub only pushes a marker
        /// and the message and returns 2. The error is raised later, by the Lua wrapper that
        /// PushFunction puts around each C function.
        /// </summary>
        public static int luaL_throw(IntPtr L, string msg)
        {
            var l = S(L);
            l.PushLightUserData(Marker);
            l.PushString(msg);
            return 2;
        }

        public static int toluaL_exception(IntPtr L, Exception ex) => luaL_throw(L, ex.Message);

        public static int toluaL_exception(IntPtr L, Exception ex, object o, string msg) => luaL_throw(L, o == null ? msg : ex.Message);
    }
}
