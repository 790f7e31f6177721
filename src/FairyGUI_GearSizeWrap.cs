/// <summary>
/// Exposes FairyGUI.GearSize to Lua through ToLua. Register declares the class as a subclass of
/// GearBase and binds each Lua name to one of the static callbacks below. Each callback reads its
/// arguments off the Lua stack at L, checks their count and types, calls the matching GearSize
/// member, and returns the number of values it pushed back. A .NET exception thrown inside a
/// callback is caught and handed to toluaL_exception, which turns it into a Lua error.
/// </summary>
public class FairyGUI_GearSizeWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(FairyGUI.GearSize), typeof(FairyGUI.GearBase), null);
		L.RegFunction("Apply", Apply);
		L.RegFunction("UpdateState", UpdateState);
		L.RegFunction("UpdateFromRelations", UpdateFromRelations);
		L.RegFunction("New", _CreateFairyGUI_GearSize);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// tweener is read-only from Lua: the setter slot is null, so only get_tweener is bound.
		L.RegVar("tweener", get_tweener, null);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateFairyGUI_GearSize(System.IntPtr L)
	{
		try 
        {
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			// Only the one-argument form, the owning GObject, is accepted; any other count raises
			// the Lua error below instead of constructing anything.
			if (count == 1)
			{
				FairyGUI.GObject arg0 = (FairyGUI.GObject)LuaInterface.ToLua.CheckObject< FairyGUI.GObject >(L, 1);
				FairyGUI.GearSize obj = new FairyGUI.GearSize(arg0);
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: FairyGUI.GearSize.New");
			}
		}
		catch(System.Exception e) 
        {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int Apply(System.IntPtr L)
	{
		try
		{
			// Exactly one argument, the GearSize itself, as passed by Lua's colon syntax
			// gear:Apply().
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			FairyGUI.GearSize obj = (FairyGUI.GearSize)LuaInterface.ToLua.CheckObject<FairyGUI.GearSize>(L, 1);
			obj.Apply();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int UpdateState(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			FairyGUI.GearSize obj = (FairyGUI.GearSize)LuaInterface.ToLua.CheckObject<FairyGUI.GearSize>(L, 1);
			obj.UpdateState();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int UpdateFromRelations(System.IntPtr L)
	{
		try
		{
			// Three stack slots: the gear at 1 and two numbers at 2 and 3. Lua numbers arrive as
			// double and are narrowed to float before the call.
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			FairyGUI.GearSize obj = (FairyGUI.GearSize)LuaInterface.ToLua.CheckObject<FairyGUI.GearSize>(L, 1);
			float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			float arg1 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			obj.UpdateFromRelations(arg0, arg1);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_tweener(System.IntPtr L)
	{
		object o = null;

		try
		{
			// ToObject is used here instead of CheckObject, so a nil or mistyped self fails at the
			// cast or the property access. The catch then passes o and a nil-index message to
			// toluaL_exception.
			o = LuaInterface.ToLua.ToObject(L, 1);
			FairyGUI.GearSize obj = (FairyGUI.GearSize)o;
			DG.Tweening.Tweener ret = obj.tweener;
			LuaInterface.ToLua.PushObject(L, ret);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index tweener on a nil value");
		}
	}
}
