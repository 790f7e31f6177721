/// <summary>
/// Exposes FairyGUI.GearColor to Lua with GearBase as its base table, so inherited members such as
/// tween and controller resolve through that registration. It adds a New constructor, binds Apply
/// and UpdateState against GearColor, and exposes tweener read-only.
/// </summary>
public class FairyGUI_GearColorWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(FairyGUI.GearColor), typeof(FairyGUI.GearBase), null);
		L.RegFunction("Apply", Apply);
		L.RegFunction("UpdateState", UpdateState);
		L.RegFunction("New", _CreateFairyGUI_GearColor);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// Passing null as the setter leaves tweener readable but not assignable from Lua.
		L.RegVar("tweener", get_tweener, null);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int _CreateFairyGUI_GearColor(System.IntPtr L)
	{
		try
		{
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			// Only a single GObject argument is accepted. Any other stack size raises the
			// constructor error below instead of building a gear.
			if (count == 1)
			{
				FairyGUI.GObject arg0 = (FairyGUI.GObject)LuaInterface.ToLua.CheckObject<FairyGUI.GObject>(L, 1);
				FairyGUI.GearColor obj = new FairyGUI.GearColor(arg0);
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: FairyGUI.GearColor.New");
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
			// Slot 1 must be a GearColor, so calling this on another gear type fails here.
			FairyGUI.GearColor obj = (FairyGUI.GearColor)LuaInterface.ToLua.CheckObject<FairyGUI.GearColor>(L, 1);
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
			FairyGUI.GearColor obj = (FairyGUI.GearColor)LuaInterface.ToLua.CheckObject<FairyGUI.GearColor>(L, 1);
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
			FairyGUI.GearColor obj = (FairyGUI.GearColor)o;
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
