/// <summary>
/// Exposes DS.Unity.LuaNetClient to Lua through the tolua binding. Register declares the class with
/// its methods, a New constructor and two properties. Each private static callback reads its
/// arguments off the Lua stack, forwards them to the C# instance and returns how many values it
/// pushed back. Register must run on a LuaState before Lua code can use any of these names.
/// Instance methods expect the client itself in slot 1, so Lua calls them with colon syntax. Every
/// callback turns a thrown C# exception into a Lua error through toluaL_exception.
/// </summary>
public class DS_Unity_LuaNetClientWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Every RegFunction and RegVar between BeginClass and EndClass attaches to this class
		// table, so a new binding must be added before EndClass.
		L.BeginClass(typeof(DS.Unity.LuaNetClient), typeof(object), null);
		L.RegFunction("Connect", Connect);
		L.RegFunction("Send", Send);
		L.RegFunction("SetCallBackListener", SetCallBackListener);
		L.RegFunction("SetNetEventListener", SetNetEventListener);
		L.RegFunction("SetNetConnectListener", SetNetConnectListener);
		L.RegFunction("ClearActionQueue", ClearActionQueue);
		L.RegFunction("Destroy", Destroy);
		// Lua builds instances with LuaNetClient.New(...), which picks a constructor call by
		// argument count.
		L.RegFunction("New", _CreateDS_Unity_LuaNetClient);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// Session gets both a getter and a setter from Lua, while AveragePingTime is registered
		// with a null setter and so is read-only there.
		L.RegVar("Session", get_Session, set_Session);
		L.RegVar("AveragePingTime", get_AveragePingTime, null);
		L.EndClass();
	}

	/// <summary>
	/// Three arguments pass 0 as the fourth constructor argument, four arguments pass the fourth
	/// converted to int, and any other count raises a Lua error.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int _CreateDS_Unity_LuaNetClient(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);
			if (count == 3)
			{
				string arg0 = LuaInterface.ToLua.CheckString(L, 1);
				string arg1 = LuaInterface.ToLua.CheckString(L, 2);
				LuaInterface.LuaTable arg2 = LuaInterface.ToLua.CheckLuaTable(L, 3);
				DS.Unity.LuaNetClient obj = new DS.Unity.LuaNetClient(arg0, arg1, arg2, 0);
				// The new instance is pushed as userdata, and returning 1 tells Lua that one
				// result is on the stack.
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			if (count == 4)
			{
				string arg0 = LuaInterface.ToLua.CheckString(L, 1);
				string arg1 = LuaInterface.ToLua.CheckString(L, 2);
				LuaInterface.LuaTable arg2 = LuaInterface.ToLua.CheckLuaTable(L, 3);
				// luaL_checknumber yields a double and the cast truncates toward zero, so 2.9 from
				// Lua becomes 2 and -1.5 becomes -1.
				int arg3 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
				DS.Unity.LuaNetClient obj = new DS.Unity.LuaNetClient(arg0, arg1, arg2, arg3);
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: DS.Unity.LuaNetClient.New");
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int Connect(System.IntPtr L)
	{
		try
		{
			// The single expected argument is the client itself, as in client:Connect();
			// CheckArgsCount raises a Lua error for any other count.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			DS.Unity.LuaNetClient luaNetClient = (DS.Unity.LuaNetClient)LuaInterface.ToLua.CheckObject<DS.Unity.LuaNetClient>(L, 1);
			luaNetClient.Connect();
			return 0;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int Send(System.IntPtr L)
	{
		try
		{
			// The four slots are self, the command string, the data string and a Lua function, and
			// a wrong type in any slot raises a Lua error before Send runs.
			LuaInterface.ToLua.CheckArgsCount(L, 4);
			DS.Unity.LuaNetClient luaNetClient = (DS.Unity.LuaNetClient)LuaInterface.ToLua.CheckObject<DS.Unity.LuaNetClient>(L, 1);
			string cmd = LuaInterface.ToLua.CheckString(L, 2);
			string data = LuaInterface.ToLua.CheckString(L, 3);
			LuaInterface.LuaFunction luaFunction = LuaInterface.ToLua.CheckLuaFunction(L, 4);
			luaNetClient.Send(cmd, data, luaFunction);
			// Returning 0 leaves no result for the Lua caller.
			return 0;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SetCallBackListener(System.IntPtr L)
	{
		try
		{
			// The three listener setters share one shape: self in slot 1 and the listener function
			// in slot 2, with exactly two arguments required.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			DS.Unity.LuaNetClient luaNetClient = (DS.Unity.LuaNetClient)LuaInterface.ToLua.CheckObject<DS.Unity.LuaNetClient>(L, 1);
			LuaInterface.LuaFunction func = LuaInterface.ToLua.CheckLuaFunction(L, 2);
			luaNetClient.SetCallBackListener(func);
			return 0;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SetNetEventListener(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			DS.Unity.LuaNetClient luaNetClient = (DS.Unity.LuaNetClient)LuaInterface.ToLua.CheckObject<DS.Unity.LuaNetClient>(L, 1);
			LuaInterface.LuaFunction func = LuaInterface.ToLua.CheckLuaFunction(L, 2);
			luaNetClient.SetNetEventListener(func);
			return 0;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SetNetConnectListener(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			DS.Unity.LuaNetClient luaNetClient = (DS.Unity.LuaNetClient)LuaInterface.ToLua.CheckObject<DS.Unity.LuaNetClient>(L, 1);
			LuaInterface.LuaFunction func = LuaInterface.ToLua.CheckLuaFunction(L, 2);
			luaNetClient.SetNetConnectListener(func);
			return 0;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int ClearActionQueue(System.IntPtr L)
	{
		try
		{
			// ClearActionQueue and Destroy take only self, so any extra argument is rejected by
			// the count check.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			DS.Unity.LuaNetClient luaNetClient = (DS.Unity.LuaNetClient)LuaInterface.ToLua.CheckObject<DS.Unity.LuaNetClient>(L, 1);
			luaNetClient.ClearActionQueue();
			return 0;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int Destroy(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			DS.Unity.LuaNetClient luaNetClient = (DS.Unity.LuaNetClient)LuaInterface.ToLua.CheckObject<DS.Unity.LuaNetClient>(L, 1);
			luaNetClient.Destroy();
			return 0;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex);
		}
	}

	/// <summary>
	/// Property accessors use ToObject without a type check, so a value in slot 1 that is not a
	/// client fails at the cast and is reported through the catch.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_Session(System.IntPtr L)
	{
		// o is declared outside the try so the catch can hand it to toluaL_exception together with
		// the nil-index message.
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			DS.Unity.LuaNetClient luaNetClient = (DS.Unity.LuaNetClient)o;
			string s = luaNetClient.Session;
			LuaInterface.LuaDLL.lua_pushstring(L, s);
			return 1;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex, o, "attempt to index Session on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_AveragePingTime(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			DS.Unity.LuaNetClient luaNetClient = (DS.Unity.LuaNetClient)o;
			int pingTime = luaNetClient.AveragePingTime;
			// The int is pushed as a Lua integer and returned as the single result.
			LuaInterface.LuaDLL.lua_pushinteger(L, pingTime);
			return 1;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex, o, "attempt to index AveragePingTime on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_Session(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			DS.Unity.LuaNetClient luaNetClient = (DS.Unity.LuaNetClient)o;
			// The new value is read from slot 2, slot 1 holding the client being assigned to; a
			// non-string raises a Lua error before Session changes.
			string s = LuaInterface.ToLua.CheckString(L, 2);
			luaNetClient.Session = s;
			return 0;
		}
		catch (System.Exception ex)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, ex, o, "attempt to index Session on a nil value");
		}
	}
}
