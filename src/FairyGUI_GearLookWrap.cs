/// <summary>
/// Exposes FairyGUI.GearLook to Lua with GearBase as its base table, so members such as delay and
/// easeType come from that registration. It adds a New constructor built on a GObject, binds Apply
/// and UpdateState against GearLook, and exposes tweener without a setter.
/// </summary>
public class FairyGUI_GearLookWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(FairyGUI.GearLook), typeof(FairyGUI.GearBase), null);
		L.RegFunction("Apply", Apply);
		L.RegFunction("UpdateState", UpdateState);
		L.RegFunction("New", _CreateFairyGUI_GearLook);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// The null setter makes tweener read-only from Lua, and assigning it raises an error in
		// the binding.
		L.RegVar("tweener", get_tweener, null);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int _CreateFairyGUI_GearLook(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			// Only a single GObject argument builds a GearLook. Any other count raises the
			// GearLook.New constructor error.
			if (count == 1)
			{
				FairyGUI.GObject arg0 = (FairyGUI.GObject)LuaInterface.ToLua.CheckObject<FairyGUI.GObject>(L, 1);
				FairyGUI.GearLook obj = new FairyGUI.GearLook(arg0);
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: FairyGUI.GearLook.New");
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
			// Slot 1 must be a GearLook, and no other argument is allowed before Apply runs.
			FairyGUI.GearLook obj = (FairyGUI.GearLook)LuaInterface.ToLua.CheckObject<FairyGUI.GearLook>(L, 1);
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
			FairyGUI.GearLook obj = (FairyGUI.GearLook)LuaInterface.ToLua.CheckObject<FairyGUI.GearLook>(L, 1);
			obj.UpdateState();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_tweener(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			FairyGUI.GearLook obj = (FairyGUI.GearLook)o;
			DG.Tweening.Tweener ret = obj.tweener;
			LuaInterface.ToLua.PushObject(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index tweener on a nil value");
		}
	}
}
