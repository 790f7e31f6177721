/// <summary>
/// Exposes FairyGUI.GearText to Lua through ToLua in the same way as the GearSize wrapper. Register
/// declares it under GearBase and binds New, Apply, UpdateState and __tostring to the static
/// callbacks below. Each callback validates the Lua stack, calls the GearText member, and converts
/// thrown exceptions into Lua errors.
/// </summary>
public class FairyGUI_GearTextWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(FairyGUI.GearText), typeof(FairyGUI.GearBase), null);
		L.RegFunction("Apply", Apply);
		L.RegFunction("UpdateState", UpdateState);
		L.RegFunction("New", _CreateFairyGUI_GearText);
		// __tostring maps to the generic ToLua formatter, so tostring(gear) works in Lua.
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateFairyGUI_GearText(System.IntPtr L)
	{
		try 
        {
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			// The constructor takes exactly the owning GObject. Any other argument count raises a
			// Lua error naming GearText.New.
			if (count == 1)
			{
				FairyGUI.GObject arg0 = (FairyGUI.GObject)LuaInterface.ToLua.CheckObject< FairyGUI.GObject >(L, 1);
				FairyGUI.GearText obj = new FairyGUI.GearText(arg0);
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: FairyGUI.GearText.New");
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
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			FairyGUI.GearText obj = (FairyGUI.GearText)LuaInterface.ToLua.CheckObject<FairyGUI.GearText>(L, 1);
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
			// Only self is accepted, so Lua calls this as gear:UpdateState() with no extra
			// arguments.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			FairyGUI.GearText obj = (FairyGUI.GearText)LuaInterface.ToLua.CheckObject<FairyGUI.GearText>(L, 1);
			obj.UpdateState();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
