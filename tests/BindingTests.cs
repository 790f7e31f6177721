using System.Collections.Generic;
using System.IO;
using System.Threading;
using FairyGUI;
using LuaInterface;
using StandIn;
using UnityEngine;
using Xunit;

public class BindingTests {
    [Fact]
    public void PauseAndResumeReachLuaAndDropHttpInFlight() {
        string dir = Path.Combine(Boot.Data, "http");
        using var http = new HttpServer(0, dir, dir);
        GameApplication app = Boot.Start(@"events, logins = '', ''
            function Main() end
            function OnApplicationPause() events = events .. 'pause ' end
            function OnApplicationActive() events = events .. 'active ' end
            function OnLogin(code) logins = logins .. '[' .. code .. ']' end", http.Url);
        app.WXLogin(Boot.Lua.GetFunction("OnLogin"));
        Boot.Frames(1);
        Assert.Equal("[10]", Boot.Lua["logins"]);
        PlayerLoop.Pause(true);
        Assert.Equal("pause ", Boot.Lua["events"]);
        for (int i = 0; i < 50; i++) {
            Thread.Sleep(10);
            Boot.Frames(1);
        }
        PlayerLoop.Pause(false);
        Assert.Equal("pause active ", Boot.Lua["events"]);
        Assert.Equal("[10]", Boot.Lua["logins"]);
        app.WXLogin(Boot.Lua.GetFunction("OnLogin"));
        Boot.Until(() => ((string)Boot.Lua["logins"]).EndsWith("[0]"));

        Boot.Start("ticks = 0\nfunction Main() end");
        var errors = new List<string>();
        LogCallback log = (text, trace, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
        Application.logMessageReceived += log;
        PlayerLoop.Pause(true);
        PlayerLoop.Pause(false);
        Boot.Frames(2);
        Application.logMessageReceived -= log;
        Boot.Lua.DoString("ticks = ticks + 1");
        Assert.Equal(1L, Boot.Lua["ticks"]);
        Assert.Empty(errors);
    }

    [Fact]
    public void WrapErrorsAreLuaErrorsCaughtByPcall() {
        Boot.Start("function Main() end");
        Boot.Lua.DoString(@"
            local ok1, e1 = pcall(FairyGUI.GearDisplay.New, 1)
            local ok2, e2 = pcall(Game.Utils.GetTime)
            local ok3, e3 = pcall(DS.Unity.ResourcesManager.Load, 'nope.prefab', typeof('UnityEngine.GameObject'))
            local ok4, e4 = pcall(FairyGUI.GearDisplay.New)
            caught = table.concat({ tostring(ok1 or e1), tostring(ok2 or e2), tostring(ok3 or e3), tostring(ok4 or e4) }, '|')
            after = 'runs on'");
        Assert.Equal("bad argument #1 (expected FairyGUI.GObject, got number)|no overload for method takes '0' arguments|"
            + "nope.prefab Not Find! |invalid arguments to ctor method: FairyGUI.GearDisplay.New", Boot.Lua["caught"]);
        Assert.Equal("runs on", Boot.Lua["after"]);
        var e = Assert.Throws<LuaException>(() => Boot.Lua.DoString("FairyGUI.GearDisplay.New('x')"));
        Assert.StartsWith("bad argument #1 (expected FairyGUI.GObject, got string)", e.Message);
    }

    [Fact]
    public void ObjectsGoOutAndBackThroughRegisteredBase() {
        Boot.Start(@"function Main() end
            function Gear(obj)
                if owner then sameOwner = rawequal(owner, obj) end
                owner, gear = obj, FairyGUI.GearDisplay.New(obj)
                name, time = tostring(gear), gear.tweenTime
                gear.tweenTime = 0.5
                gear.pages = { 'a', 'b' }
                refused, why = pcall(function() gear.connected = false end)
            end
            function Back(g) sameGear = rawequal(g, gear) and g.pages[2] end");
        var obj = new GObject();
        LuaFunction gearFn = Boot.Lua.GetFunction("Gear");
        gearFn.Call(obj);
        gearFn.Call(obj);
        Assert.Equal(true, Boot.Lua["sameOwner"]);
        Assert.Same(obj, Boot.Lua["owner"]);
        var gear = Assert.IsType<GearDisplay>(Boot.Lua["gear"]);
        Assert.Equal("FairyGUI.GearDisplay", Boot.Lua["name"]);
        Assert.Equal(0.3, (double)Boot.Lua["time"], 5);
        Assert.Equal(0.5f, gear.tweenTime);
        Assert.Equal(new[] { "a", "b" }, gear.pages);
        Assert.Equal(false, Boot.Lua["refused"]);
        Assert.Contains("property 'connected' is read-only", (string)Boot.Lua["why"]);
        Assert.True(gear.connected);
        Boot.Lua.GetFunction("Back").Call(gear);
        Assert.Equal("b", Boot.Lua["sameGear"]);
    }

    [Fact]
    public void EveryRegisteredNameAndLibraryIsReachable() {
        Directory.CreateDirectory(Path.Combine(Boot.Data, "Lua", "probe"));
        File.WriteAllText(Path.Combine(Boot.Data, "Lua", "probe", "mod.lua"), "return { x = 42 }");
        Boot.Start("function Main() end");
        Boot.Lua.DoString(@"
            local gear = 'Apply UpdateState New __tostring Setup UpdateFromRelations tween easeType tweenTime delay controller '
            local names = {
                ['DS.Unity.LuaNetClient'] = 'Connect Send SetCallBackListener SetNetEventListener SetNetConnectListener ClearActionQueue Destroy New __tostring Session AveragePingTime',
                ['DS.Unity.ResourcesManager'] = 'Init LoadObject UnLoad UnLoadBundle UnLoadBundle1 Load DestroyAll ClearTempAsset GetAssetConfig ReadAssetConfig OS_Dir',
                ['Game.Utils'] = 'CopyPrefab SetNativeObject GetTime IsDoubleClick SetController SetAnimationCurve SaveLocalFile LoadLocalFile ClearLocalFile LocalAddress',
                ['FairyGUI.GearBase'] = 'Setup UpdateFromRelations Apply UpdateState __tostring disableAllTweenEffect tween easeType tweenTime delay controller',
                ['FairyGUI.GearColor'] = gear .. 'tweener',
                ['FairyGUI.GearDisplay'] = gear .. 'AddLock ReleaseLock pages connected',
                ['FairyGUI.GearLook'] = gear .. 'tweener',
                ['FairyGUI.GearSize'] = gear .. 'tweener',
                ['FairyGUI.GearText'] = gear,
            }
            missing = ''
            for path, list in pairs(names) do
                local t = _G
                for k in path:gmatch('[^.]+') do t = t[k] end
                for n in list:gmatch('%S+') do
                    local ok, v = pcall(function() return t[n] end)
                    if not (ok and v ~= nil or not ok and v:find(n, 1, true)) then missing = missing .. path .. '.' .. n .. ' ' end
                end
            end
            local mime = require 'mime.core'
            libs = table.concat({ require('probe.mod').x, cjson.decode(cjson.encode({ a = { 1, 'b' } })).a[2],
                mime.unb64(mime.b64('hi')), tostring(typeof('FairyGUI.GObject')) }, ' ')");
        Assert.Equal("", Boot.Lua["missing"]);
        Assert.Equal("42 b hi FairyGUI.GObject", Boot.Lua["libs"]);
    }
}
