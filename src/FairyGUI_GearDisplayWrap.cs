/// <summary>
/// Exposes FairyGUI.GearDisplay to Lua on top of the GearBase table. It adds a one-argument
/// constructor, Apply and UpdateState, the AddLock/ReleaseLock pair, a read-write pages array and a
/// read-only connected flag. AddLock's unsigned result goes to Lua as a double and comes back
/// through ReleaseLock as a uint. Every 32-bit value survives that trip exactly, so a script can
/// hold the number and pass it back unchanged.
/// </summary>
public class FairyGUI_GearDisplayWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(FairyGUI.GearDisplay), typeof(FairyGUI.GearBase), null);
		L.RegFunction("Apply", Apply);
		L.RegFunction("UpdateState", UpdateState);
		L.RegFunction("AddLock", AddLock);
		L.RegFunction("ReleaseLock", ReleaseLock);
		L.RegFunction("New", _CreateFairyGUI_GearDisplay);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.RegVar("pages", get_pages, set_pages);
		// connected has no setter, so a script can only read it.
		L.RegVar("connected", get_connected, null);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int _CreateFairyGUI_GearDisplay(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			// The constructor needs exactly one GObject on the stack. Zero or two arguments reach
			// the throw below with the GearDisplay.New message.
			if (count == 1)
			{
				FairyGUI.GObject arg0 = (FairyGUI.GObject)LuaInterface.ToLua.CheckObject<FairyGUI.GObject>(L, 1);
				FairyGUI.GearDisplay obj = new FairyGUI.GearDisplay(arg0);
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: FairyGUI.GearDisplay.New");
			}
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int Apply(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			FairyGUI.GearDisplay obj = (FairyGUI.GearDisplay)LuaInterface.ToLua.CheckObject<FairyGUI.GearDisplay>(L, 1);
			obj.Apply();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int UpdateState(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			FairyGUI.GearDisplay obj = (FairyGUI.GearDisplay)LuaInterface.ToLua.CheckObject<FairyGUI.GearDisplay>(L, 1);
			obj.UpdateState();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int AddLock(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			FairyGUI.GearDisplay obj = (FairyGUI.GearDisplay)LuaInterface.ToLua.CheckObject<FairyGUI.GearDisplay>(L, 1);
			// The uint widens to a double with no loss, and the callback returns 1 for that single
			// result.
			System.UInt32 o = obj.AddLock();
			LuaInterface.LuaDLL.lua_pushnumber(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int ReleaseLock(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			FairyGUI.GearDisplay obj = (FairyGUI.GearDisplay)LuaInterface.ToLua.CheckObject<FairyGUI.GearDisplay>(L, 1);
			// The number is cast straight to uint, so an in-range fraction is truncated: 7.9 is
			// passed as 7.
			System.UInt32 arg0 = (uint)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.ReleaseLock(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_pages(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			FairyGUI.GearDisplay obj = (FairyGUI.GearDisplay)o;
			string[] ret = obj.pages;
			// The string array goes out through the Push overload for arrays.
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index pages on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_connected(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			FairyGUI.GearDisplay obj = (FairyGUI.GearDisplay)o;
			bool ret = obj.connected;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index connected on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_pages(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			FairyGUI.GearDisplay obj = (FairyGUI.GearDisplay)o;
			// CheckStringArray converts slot 2 into a string array, or raises a Lua error, before
			// it is assigned to pages.
			string[] arg0 = LuaInterface.ToLua.CheckStringArray(L, 2);
			obj.pages = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index pages on a nil value");
		}
	}
}
