/// <summary>
/// Exposes static methods of Game.Utils to Lua as a static library named "Utils" through the ToLua
/// binding layer. Register must be run against a LuaState before Lua code can call any of these
/// entries. Each callback checks for an exact argument count and converts Lua stack values to C#
/// types. It then forwards them to Game.Utils, pushes any result and returns how many values it
/// pushed. Exceptions are caught and turned into Lua errors rather than escaping into native code.
/// </summary>
public class Game_UtilsWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Functions registered between BeginStaticLibs and EndStaticLibs become fields of the Lua
		// table Utils, so scripts call them as Utils.CopyPrefab, Utils.GetTime and so on.
		L.BeginStaticLibs("Utils");
		L.RegFunction("CopyPrefab", CopyPrefab);
		L.RegFunction("SetNativeObject", SetNativeObject);
		L.RegFunction("GetTime", GetTime);
		L.RegFunction("IsDoubleClick", IsDoubleClick);
		L.RegFunction("SetController", SetController);
		L.RegFunction("SetAnimationCurve", SetAnimationCurve);
		L.RegFunction("SaveLocalFile", SaveLocalFile);
		L.RegFunction("LoadLocalFile", LoadLocalFile);
		L.RegFunction("ClearLocalFile", ClearLocalFile);
		L.RegFunction("LocalAddress", LocalAddress);
		L.EndStaticLibs();
	}

	/// <summary>
	/// The attribute marks the method as a native callback, which ahead-of-time builds need because
	/// Lua invokes it through a function pointer.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int CopyPrefab(System.IntPtr L)
	{
		try
		{
			// The call must pass exactly one argument; Utils.CopyPrefab() with none, or with two,
			// raises a Lua error before anything is copied.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckObject(L, 1, typeof(UnityEngine.GameObject));
			UnityEngine.GameObject o = Game.Utils.CopyPrefab(arg0);
			// Returning 1 tells Lua that one value, the copied object, is on the stack as the
			// call's result.
			LuaInterface.ToLua.PushSealed(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			// Every wrapper ends this way, so a C# failure surfaces in the calling script as a Lua
			// error.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SetNativeObject(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			FairyGUI.GObject arg0 = (FairyGUI.GObject)LuaInterface.ToLua.CheckObject<FairyGUI.GObject>(L, 1);
			string arg1 = LuaInterface.ToLua.CheckString(L, 2);
			Game.Utils.SetNativeObject(arg0, arg1);
			// Returning 0 means the Lua call yields no values.
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetTime(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// The argument is read as a 64-bit integer, so it is not cut down to 32 bits the way
			// the int cast in SetController is.
			System.Int64 arg0 = LuaInterface.LuaDLL.tolua_checkint64(L, 1);
			string o = Game.Utils.GetTime(arg0);
			// The string from Game.Utils.GetTime is pushed as the single Lua result.
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int IsDoubleClick(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			FairyGUI.EventContext arg0 = (FairyGUI.EventContext)LuaInterface.ToLua.CheckObject<FairyGUI.EventContext>(L, 1);
			bool o = Game.Utils.IsDoubleClick(arg0);
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SetController(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 4);
			FairyGUI.GComponent arg0 = (FairyGUI.GComponent)LuaInterface.ToLua.CheckObject<FairyGUI.GComponent>(L, 1);
			string arg1 = LuaInterface.ToLua.CheckString(L, 2);
			FairyGUI.GObject arg2 = (FairyGUI.GObject)LuaInterface.ToLua.CheckObject<FairyGUI.GObject>(L, 3);
			// The Lua number is cast to int, which truncates toward zero: 2.7 becomes 2 and -1.5
			// becomes -1.
			int arg3 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
			Game.Utils.SetController(arg0, arg1, arg2, arg3);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SetAnimationCurve(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			FairyGUI.Transition arg0 = (FairyGUI.Transition)LuaInterface.ToLua.CheckObject<FairyGUI.Transition>(L, 1);
			string arg1 = LuaInterface.ToLua.CheckString(L, 2);
			string arg2 = LuaInterface.ToLua.CheckString(L, 3);
			Game.Utils.SetAnimationCurve(arg0, arg1, arg2);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SaveLocalFile(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// The 64-bit first argument has the same form as the one LoadLocalFile and
			// ClearLocalFile take.
			System.Int64 arg0 = LuaInterface.LuaDLL.tolua_checkint64(L, 1);
			string arg1 = LuaInterface.ToLua.CheckString(L, 2);
			Game.Utils.SaveLocalFile(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int LoadLocalFile(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			System.Int64 arg0 = LuaInterface.LuaDLL.tolua_checkint64(L, 1);
			string o = Game.Utils.LoadLocalFile(arg0);
			// The loaded text comes back to Lua as one string result.
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int ClearLocalFile(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			System.Int64 arg0 = LuaInterface.LuaDLL.tolua_checkint64(L, 1);
			Game.Utils.ClearLocalFile(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int LocalAddress(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// Argument 1 must be a Lua function; it reaches C# as a LuaFunction reference, and
			// nothing is pushed back to the caller.
			LuaInterface.LuaFunction arg0 = LuaInterface.ToLua.CheckLuaFunction(L, 1);
			Game.Utils.LocalAddress(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
