// Stand-in for ToLua's LuaClient, LuaFileUtils and LuaResLoader (LuaInterface), with cjson and mime.core, over KeraLua.
using System;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using KeraLua;

namespace LuaInterface
{
    /// <summary>
    /// Loads Lua from disk, starts a KeraLua state that runs Main.lua's Main, and supplies cjson
    /// and mime.core written in C#. LuaFileUtils looks only in LuaConst.luaDir, where ToLua's
    /// searches its list of search paths.
    /// </summary>
    public class LuaFileUtils
    {
        public static LuaFileUtils Instance { get; private set; }

        public LuaFileUtils() { Instance = this; }

        protected static string LuaName(string fileName) => fileName.EndsWith(".lua") ? fileName : fileName + ".lua";

        public virtual byte[] ReadFile(string fileName)
        {
            string p = Path.Combine(LuaConst.luaDir, LuaName(fileName));
            return File.Exists(p) ? File.ReadAllBytes(p) : null;
        }
    }

    public class LuaResLoader : LuaFileUtils
    {
        public override byte[] ReadFile(string fileName)
        {
            fileName = LuaName(fileName);
            string p = UnityEngine.Application.persistentDataPath + "/Lua/" + fileName;
            if (File.Exists(p)) return File.ReadAllBytes(p);
            var t = UnityEngine.Resources.Load<UnityEngine.TextAsset>("Lua/" + fileName);
            return t != null ? t.bytes : null;
        }
    }

    public class LuaClient : UnityEngine.MonoBehaviour
    {
        public static LuaClient Instance { get; protected set; }
        protected LuaState luaState;

        public static LuaState GetMainState() => Instance?.luaState;

        protected virtual LuaFileUtils InitLoader() => new LuaFileUtils();

        protected virtual void Awake()
        {
            Instance = this;
            InitLoader();
            luaState = new LuaState();
            OpenLibs();
            LuaBinder.Bind(luaState);
            OnLoadFinished();
        }

        protected virtual void OpenLibs()
        {
            luaState.OpenLibs();
            luaState.BeginModule(null);
            luaState.RegFunction("typeof", TypeOf);
            luaState.EndModule();
        }

        /// <summary>
        /// Starts no LuaLooper, so Lua gets no per-frame update events, unlike ToLua's LuaClient.
        /// </summary>
        protected virtual void OnLoadFinished()
        {
            luaState.Start();
            luaState.DoFile("Main.lua");
            LuaFunction main = luaState.GetFunction("Main");
            main?.Call();
            main?.Dispose();
        }

        static int TypeOf(IntPtr L)
        {
            string name = ToLua.CheckString(L, 1);
            Type t = Type.GetType(name);
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                t ??= a.GetType(name);
            ToLua.PushObject(L, t);
            return 1;
        }

        protected void OpenCJson()
        {
            luaState.BeginPreLoad();
            luaState.RegFunction("cjson", OpenCJsonLib);
            luaState.EndPreLoad();
            luaState.DoString("cjson = require 'cjson'", "cjson");
        }

        static int OpenCJsonLib(IntPtr L)
        {
            var l = LuaDLL.S(L);
            var s = LuaState.Get(L);
            l.NewTable();
            s.SetFunction(l, "encode", Encode);
            s.SetFunction(l, "decode", Decode);
            l.PushString("null");
            l.PushLightUserData(IntPtr.Zero);
            l.RawSet(-3);
            return 1;
        }

        static int Encode(IntPtr L)
        {
            var l = LuaDLL.S(L);
            var ms = new MemoryStream();
            // Forward slashes are written as they are, where lua-cjson escapes them as \/.
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteJson(l, 1, w);
            l.PushBuffer(ms.ToArray());
            return 1;
        }

        static void WriteJson(Lua l, int i, Utf8JsonWriter w)
        {
            i = l.AbsIndex(i);
            var ty = l.Type(i);
            if (ty == LuaType.Boolean) w.WriteBooleanValue(l.ToBoolean(i));
            else if (ty == LuaType.Number && l.IsInteger(i)) w.WriteNumberValue(l.ToInteger(i));
            else if (ty == LuaType.Number) w.WriteNumberValue(l.ToNumber(i));
            else if (ty == LuaType.String) w.WriteStringValue(l.ToString(i, false));
            else if (ty <= LuaType.Nil || ty == LuaType.LightUserData && l.ToUserData(i) == IntPtr.Zero) w.WriteNullValue();
            else if (ty != LuaType.Table) throw new LuaException("Cannot serialise " + l.TypeName(ty));
            else
            {
                l.CheckStack(4);
                long n = 0, max = 0;
                l.PushNil();
                while (l.Next(i))
                {
                    n++;
                    max = l.IsInteger(-2) && l.ToInteger(-2) > 0 && max >= 0 ? Math.Max(max, l.ToInteger(-2)) : -1;
                    l.Pop(1);
                }
                // Only a table with keys 1..n becomes an array. {1, 2, nil, 4} has n = 3 but max =
                // 4, so it becomes an object with keys "1", "2" and "4", where lua-cjson writes
                // [1,2,null,4].
                if (n > 0 && max == n)
                {
                    w.WriteStartArray();
                    for (long k = 1; k <= n; k++)
                    {
                        l.RawGetInteger(i, k);
                        WriteJson(l, -1, w);
                        l.Pop(1);
                    }
                    w.WriteEndArray();
                    return;
                }
                w.WriteStartObject();
                l.PushNil();
                while (l.Next(i))
                {
                    var kt = l.Type(-2);
                    if (kt == LuaType.String) w.WritePropertyName(l.ToString(-2, false));
                    else if (kt == LuaType.Number) w.WritePropertyName(l.IsInteger(-2) ? l.ToInteger(-2).ToString() : l.ToNumber(-2).ToString("R", System.Globalization.CultureInfo.InvariantCulture));
                    else throw new LuaException("Cannot serialise table: table key must be a number or string");
                    WriteJson(l, -1, w);
                    l.Pop(1);
                }
                w.WriteEndObject();
            }
        }

        static int Decode(IntPtr L)
        {
            // JsonDocument's default nesting limit of 64 applies, far below lua-cjson's default of
            // 1000.
            using var doc = JsonDocument.Parse(ToLua.CheckString(L, 1) ?? "");
            PushJson(LuaDLL.S(L), doc.RootElement);
            return 1;
        }

        static void PushJson(Lua l, JsonElement e)
        {
            l.CheckStack(4);
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    l.NewTable();
                    foreach (var p in e.EnumerateObject())
                    {
                        l.PushString(p.Name);
                        PushJson(l, p.Value);
                        l.RawSet(-3);
                    }
                    break;
                case JsonValueKind.Array:
                    l.NewTable();
                    int k = 1;
                    foreach (var v in e.EnumerateArray())
                    {
                        PushJson(l, v);
                        l.RawSetInteger(-2, k++);
                    }
                    break;
                case JsonValueKind.String: l.PushString(e.GetString()); break;
                case JsonValueKind.Number:
                    if (e.TryGetInt64(out long x)) l.PushInteger(x); else l.PushNumber(e.GetDouble());
                    break;
                case JsonValueKind.True:
                case JsonValueKind.False: l.PushBoolean(e.GetBoolean()); break;
                default: l.PushLightUserData(IntPtr.Zero); break;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int LuaOpen_Mime_Core(IntPtr L)
        {
            var l = LuaDLL.S(L);
            var s = LuaState.Get(L);
            l.NewTable();
            s.SetFunction(l, "b64", B64);
            s.SetFunction(l, "unb64", UnB64);
            return 1;
        }

        static int B64(IntPtr L)
        {
            var l = LuaDLL.S(L);
            if (l.IsString(1)) l.PushString(Convert.ToBase64String(l.ToBuffer(1))); else l.PushNil();
            return 1;
        }

        static int UnB64(IntPtr L)
        {
            var l = LuaDLL.S(L);
            // Characters that are not base64 make Convert throw, where LuaSocket's unb64 skips
            // them.
            if (l.IsString(1)) l.PushBuffer(Convert.FromBase64String(l.ToString(1, false))); else l.PushNil();
            return 1;
        }
    }
}
