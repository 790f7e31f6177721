/*
 * Checks that building the scene sets up both game singletons, puts the main panel first under the
 * UI root, and calls Lua Main once, never again on later frames.
 */
using System.IO;
using DS.Core;
using DS.Product;
using FairyGUI;
using UnityEngine;
using Xunit;

public class StartTests {
    [Fact]
    public void SceneStartsTheGameAndLuaMain() {
        GameApplication app = Boot.Start("started = 0\nfunction Main() started = started + 1 end");
        Assert.Same(app, GameApplication.Instance);
        Assert.NotNull(VerCheck.Instance);
        Assert.Same(app.panel, GRoot.inst.GetChildAt(0));
        Assert.Equal(1L, Boot.Lua["started"]);
        Boot.Frames(3);
        Assert.Equal(1L, Boot.Lua["started"]);
    }
}
