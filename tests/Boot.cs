using System;
using System.IO;
using System.Threading;
using DS.Core;
using LuaInterface;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Boots the scene and Lua as the example does, and steps its frames.</summary>
static class Boot {
    public static readonly string Data = Path.Combine(Path.GetTempPath(), "program-tests-" + Environment.ProcessId);

    static Boot() {
        Application.persistentDataPath = Data;
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(Data, true);
    }

    /// <summary>A new scene whose Lua Main.lua is the given script (the shipped one when null).</summary>
    public static GameApplication Start(string mainLua = null, string server = "http://127.0.0.1:1/") {
        PlayerLoop.Reset();
        NetManager.KillAllConnection();
        string lua = Path.Combine(Data, "Lua", "Main.lua");
        Directory.CreateDirectory(Path.GetDirectoryName(lua));
        if (mainLua == null) File.Delete(lua); else File.WriteAllText(lua, mainLua);
        Program.UseServer(server);
        GameApplication app = Program.BuildScene();
        Frames(2);
        return app;
    }

    public static LuaState Lua { get { return LuaClient.GetMainState(); } }

    public static void Frames(int count) {
        for (int i = 0; i < count; i++) PlayerLoop.Step();
    }

    /// <summary>Steps frames until the condition holds, failing after some seconds.</summary>
    public static void Until(Func<bool> condition, int seconds = 10) {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition()) {
            Assert.True(DateTime.Now < end, "timed out");
            PlayerLoop.Step();
            Thread.Sleep(5);
        }
    }
}
