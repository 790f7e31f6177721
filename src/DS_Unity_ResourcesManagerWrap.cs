/// <summary>
/// Exposes the static DS.Unity.ResourcesManager API to Lua as a library table named
/// ResourcesManager, with ten functions and one read-write string variable. Each callback checks
/// its arguments on the Lua stack, calls the matching static method and returns how many values it
/// pushed. The two loaders and GetAssetConfig push one value, and the other functions push none.
/// Several callbacks dispatch on argument count and fill in a default when an argument is left out.
/// No instance is involved, so Lua calls these with dot syntax and slot 1 holds the first real
/// argument.
/// </summary>
public class DS_Unity_ResourcesManagerWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Entries registered between BeginStaticLibs and EndStaticLibs land in the
		// ResourcesManager table, so a new binding needs both a RegFunction here and its callback
		// below.
		L.BeginStaticLibs("ResourcesManager");
		L.RegFunction("Init", Init);
		L.RegFunction("LoadObject", LoadObject);
		L.RegFunction("UnLoad", UnLoad);
		L.RegFunction("UnLoadBundle", UnLoadBundle);
		L.RegFunction("UnLoadBundle1", UnLoadBundle1);
		L.RegFunction("Load", Load);
		L.RegFunction("DestroyAll", DestroyAll);
		L.RegFunction("ClearTempAsset", ClearTempAsset);
		L.RegFunction("GetAssetConfig", GetAssetConfig);
		L.RegFunction("ReadAssetConfig", ReadAssetConfig);
		// OS_Dir is registered with both accessors, so Lua can read the static value and also
		// reassign it.
		L.RegVar("OS_Dir", get_OS_Dir, set_OS_Dir);
		L.EndStaticLibs();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int Init(System.IntPtr L)
	{
		try
		{
			// Init takes no arguments, and passing any makes CheckArgsCount raise a Lua error.
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			DS.Unity.ResourcesManager.Init();
			return 0;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int LoadObject(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			string path = LuaInterface.ToLua.CheckString(L, 1);
			// Slot 2 must hold a System.Type object, and CheckMonoType raises a Lua error
			// otherwise.
			System.Type type = LuaInterface.ToLua.CheckMonoType(L, 2);
			UnityEngine.Object o = DS.Unity.ResourcesManager.LoadObject(path, type);
			// The UnityEngine.Object overload of Push is used, and the loaded asset is the one
			// result returned.
			LuaInterface.ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int UnLoad(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			string assetPath = LuaInterface.ToLua.CheckString(L, 1);
			DS.Unity.ResourcesManager.UnLoad(assetPath);
			return 0;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int UnLoadBundle(System.IntPtr L)
	{
		try
		{
			// One argument unloads with the flag set to true, so UnLoadBundle(path) acts like
			// UnLoadBundle(path, true); a second boolean overrides the flag, and any other count
			// raises a Lua error.
			int count = LuaInterface.LuaDLL.lua_gettop(L);
			if (count == 1)
			{
				string assetPath = LuaInterface.ToLua.CheckString(L, 1);
				DS.Unity.ResourcesManager.UnLoadBundle(assetPath, true);
				return 0;
			}
			if (count == 2)
			{
				string assetPath = LuaInterface.ToLua.CheckString(L, 1);
				// luaL_checkboolean demands an actual boolean here rather than applying Lua
				// truthiness to other values.
				bool flag = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
				DS.Unity.ResourcesManager.UnLoadBundle(assetPath, flag);
				return 0;
			}
			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: DS.Unity.ResourcesManager.UnLoadBundle");
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int UnLoadBundle1(System.IntPtr L)
	{
		try
		{
			// Uses the same count dispatch and default of true as UnLoadBundle, but the string
			// goes to UnLoadBundle1 as a pack path.
			int count = LuaInterface.LuaDLL.lua_gettop(L);
			if (count == 1)
			{
				string packPath = LuaInterface.ToLua.CheckString(L, 1);
				DS.Unity.ResourcesManager.UnLoadBundle1(packPath, true);
				return 0;
			}
			if (count == 2)
			{
				string packPath = LuaInterface.ToLua.CheckString(L, 1);
				bool flag = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
				DS.Unity.ResourcesManager.UnLoadBundle1(packPath, flag);
				return 0;
			}
			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: DS.Unity.ResourcesManager.UnLoadBundle1");
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int Load(System.IntPtr L)
	{
		try
		{
			// Load has the same argument checks and return value as LoadObject and differs only in
			// the ResourcesManager method it calls.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			string path = LuaInterface.ToLua.CheckString(L, 1);
			System.Type type = LuaInterface.ToLua.CheckMonoType(L, 2);
			UnityEngine.Object o = DS.Unity.ResourcesManager.Load(path, type);
			LuaInterface.ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int DestroyAll(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			DS.Unity.ResourcesManager.DestroyAll();
			return 0;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int ClearTempAsset(System.IntPtr L)
	{
		try
		{
			// With no argument the type passed is 1; any count above one raises a Lua error.
			int count = LuaInterface.LuaDLL.lua_gettop(L);
			if (count == 0)
			{
				DS.Unity.ResourcesManager.ClearTempAsset(1);
				return 0;
			}
			if (count == 1)
			{
				// A fractional number is truncated by the int cast, so 2.7 passes 2.
				int type = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 1);
				DS.Unity.ResourcesManager.ClearTempAsset(type);
				return 0;
			}
			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: DS.Unity.ResourcesManager.ClearTempAsset");
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetAssetConfig(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			string assetPath = LuaInterface.ToLua.CheckString(L, 1);
			DS.Unity.AssetConfig config = DS.Unity.ResourcesManager.GetAssetConfig(assetPath);
			// The AssetConfig is wrapped as userdata and returned to Lua as one result.
			LuaInterface.ToLua.PushObject(L, config);
			return 1;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int ReadAssetConfig(System.IntPtr L)
	{
		try
		{
			// With no argument the path defaults to the string "base", one string argument
			// replaces it, and two or more arguments raise a Lua error.
			int count = LuaInterface.LuaDLL.lua_gettop(L);
			if (count == 0)
			{
				DS.Unity.ResourcesManager.ReadAssetConfig("base");
				return 0;
			}
			if (count == 1)
			{
				string basePath = LuaInterface.ToLua.CheckString(L, 1);
				DS.Unity.ResourcesManager.ReadAssetConfig(basePath);
				return 0;
			}
			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: DS.Unity.ResourcesManager.ReadAssetConfig");
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_OS_Dir(System.IntPtr L)
	{
		try
		{
			// The getter reads nothing from the stack and pushes the current static value as a Lua
			// string.
			LuaInterface.LuaDLL.lua_pushstring(L, DS.Unity.ResourcesManager.OS_Dir);
			return 1;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_OS_Dir(System.IntPtr L)
	{
		try
		{
			// The assigned value is read from slot 2 and slot 1 is left unread; a non-string value
			// raises a Lua error and OS_Dir stays unchanged.
			string osDir = LuaInterface.ToLua.CheckString(L, 2);
			DS.Unity.ResourcesManager.OS_Dir = osDir;
			return 0;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}
}
