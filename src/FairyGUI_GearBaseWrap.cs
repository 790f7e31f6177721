/// <summary>
/// Exposes FairyGUI.GearBase to Lua through ToLua. Register opens a class table whose base is
/// System.Object, binds four instance methods and tostring, and binds six properties as
/// getter/setter pairs before closing the table. Each callback gets the raw Lua state, reads its
/// arguments from stack slots starting at 1, calls into the gear, and returns how many values it
/// pushed. Method callbacks check argument count and types first. Property callbacks fetch the
/// receiver loosely and report failures with a nil-index message. Any exception becomes a Lua error
/// instead of escaping into native code.
/// </summary>
public class FairyGUI_GearBaseWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// BeginClass and EndClass bracket the registrations, and every RegFunction and RegVar must
		// fall between them to land on this table. The Color, Display and Look wrappers name
		// GearBase as their base, so their tables build on this one.
		L.BeginClass(typeof(FairyGUI.GearBase), typeof(System.Object), null);
		L.RegFunction("Setup", Setup);
		L.RegFunction("UpdateFromRelations", UpdateFromRelations);
		L.RegFunction("Apply", Apply);
		L.RegFunction("UpdateState", UpdateState);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// disableAllTweenEffect is a static field on GearBase, so its getter and setter never read
		// a receiver object.
		L.RegVar("disableAllTweenEffect", get_disableAllTweenEffect, set_disableAllTweenEffect);
		L.RegVar("tween", get_tween, set_tween);
		L.RegVar("easeType", get_easeType, set_easeType);
		L.RegVar("tweenTime", get_tweenTime, set_tweenTime);
		L.RegVar("delay", get_delay, set_delay);
		L.RegVar("controller", get_controller, set_controller);
		L.EndClass();
	}

	/// <summary>
	/// The attribute marks each callback as callable from native Lua through a LuaCSFunction
	/// pointer.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int Setup(System.IntPtr L)
	{
		try
		{
			// Exactly two stack values are accepted: slot 1 is the gear and slot 2 is the XML node
			// it is set up from. Any other count raises a Lua error before the gear is touched.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			FairyGUI.GearBase obj = (FairyGUI.GearBase)LuaInterface.ToLua.CheckObject<FairyGUI.GearBase>(L, 1);
			FairyGUI.Utils.XML arg0 = (FairyGUI.Utils.XML)LuaInterface.ToLua.CheckObject<FairyGUI.Utils.XML>(L, 2);
			obj.Setup(arg0);
			return 0;
		}
		catch (System.Exception e)
		{
			// Exceptions from Setup or from the argument checks are turned into a Lua error here,
			// so they surface in the calling script.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int UpdateFromRelations(System.IntPtr L)
	{
		try
		{
			// The callback takes three values: the gear and two numbers. luaL_checknumber yields a
			// double that is narrowed to float, so precision beyond float is dropped before
			// UpdateFromRelations sees it.
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			FairyGUI.GearBase obj = (FairyGUI.GearBase)LuaInterface.ToLua.CheckObject<FairyGUI.GearBase>(L, 1);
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

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int Apply(System.IntPtr L)
	{
		try
		{
			// Apply takes only the gear. An extra argument fails the count check rather than being
			// ignored.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			FairyGUI.GearBase obj = (FairyGUI.GearBase)LuaInterface.ToLua.CheckObject<FairyGUI.GearBase>(L, 1);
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
			FairyGUI.GearBase obj = (FairyGUI.GearBase)LuaInterface.ToLua.CheckObject<FairyGUI.GearBase>(L, 1);
			obj.UpdateState();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_disableAllTweenEffect(System.IntPtr L)
	{
		try
		{
			// Pushes one boolean and returns 1, the number of results the Lua caller receives.
			LuaInterface.LuaDLL.lua_pushboolean(L, FairyGUI.GearBase.disableAllTweenEffect);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_tween(System.IntPtr L)
	{
		// o is declared outside the try so the catch can hand over whatever was read from slot 1,
		// possibly null, together with the nil-index message.
		object o = null;

		try
		{
			// ToObject does no type check. A non-GearBase receiver fails at the cast and a nil one
			// fails on the property read, and both land in the catch.
			o = LuaInterface.ToLua.ToObject(L, 1);
			FairyGUI.GearBase obj = (FairyGUI.GearBase)o;
			bool ret = obj.tween;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index tween on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_easeType(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			FairyGUI.GearBase obj = (FairyGUI.GearBase)o;
			DG.Tweening.Ease ret = obj.easeType;
			// Ease is an enum, so it goes out through the general Push overload.
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index easeType on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_tweenTime(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			FairyGUI.GearBase obj = (FairyGUI.GearBase)o;
			float ret = obj.tweenTime;
			// The float widens to a double exactly, so the script sees the stored value unchanged.
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index tweenTime on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_delay(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			FairyGUI.GearBase obj = (FairyGUI.GearBase)o;
			float ret = obj.delay;
			LuaInterface.LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index delay on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_controller(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			FairyGUI.GearBase obj = (FairyGUI.GearBase)o;
			FairyGUI.Controller ret = obj.controller;
			LuaInterface.ToLua.PushObject(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index controller on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_disableAllTweenEffect(System.IntPtr L)
	{
		try
		{
			// Slot 2 must be a boolean, because luaL_checkboolean raises an error for other types.
			// Slot 1 is not read for this static field.
			bool arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			FairyGUI.GearBase.disableAllTweenEffect = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_tween(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			FairyGUI.GearBase obj = (FairyGUI.GearBase)o;
			bool arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.tween = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index tween on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_easeType(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			FairyGUI.GearBase obj = (FairyGUI.GearBase)o;
			// The value in slot 2 is checked against the Ease type and then unboxed by the cast.
			DG.Tweening.Ease arg0 = (DG.Tweening.Ease)LuaInterface.ToLua.CheckObject(L, 2, typeof(DG.Tweening.Ease));
			obj.easeType = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index easeType on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_tweenTime(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			FairyGUI.GearBase obj = (FairyGUI.GearBase)o;
			// The value is narrowed from double to float before storing, so get_tweenTime returns
			// the narrowed value.
			float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.tweenTime = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index tweenTime on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_delay(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			FairyGUI.GearBase obj = (FairyGUI.GearBase)o;
			float arg0 = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			obj.delay = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index delay on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_controller(System.IntPtr L)
	{
		object o = null;

		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			FairyGUI.GearBase obj = (FairyGUI.GearBase)o;
			// Slot 2 is checked as a Controller before the assignment, so a wrong type raises an
			// error and leaves the gear unchanged.
			FairyGUI.Controller arg0 = (FairyGUI.Controller)LuaInterface.ToLua.CheckObject<FairyGUI.Controller>(L, 2);
			obj.controller = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index controller on a nil value");
		}
	}
}
