/*
 * xUnit tests that start the game through Boot.Start and drive its UI code, mostly from Lua. The
 * Lua helper compiles a snippet into a global function and calls it with C# objects as a, b and c.
 * Snippets write their results into the global Lua table r, which R reads back for the assertions.
 * The tests cover how GameApplication places children, the Game.Utils functions, and FairyGUI
 * gears scripted from Lua.
 */
using System;
using System.IO;
using DS.Core;
using DS.Unity;
using FairyGUI;
using FairyGUI.Utils;
using LuaInterface;
using UnityEngine;
using Xunit;

public class UiTests {
    // Runs the Lua body as a function of (a, b, c), handing it the C# objects no wrap gives Lua.
    static void Lua(string body, params object[] args) {
        // The newline before end keeps a trailing Lua line comment in the body from swallowing the
        // end. Each call redefines the global T.
        Boot.Lua.DoString("function T(a, b, c) " + body + "\nend");
        LuaFunction f = Boot.Lua.GetFunction("T");
        // Arguments pushed between BeginPCall and PCall become T's parameters in order. Dispose
        // then releases this handle to T.
        f.BeginPCall();
        foreach (object o in args) f.Push(o);
        f.PCall();
        f.EndPCall();
        f.Dispose();
    }

    /// <summary>
    /// The whole dotted path is used as the index into the Lua state. These tests expect a missing
    /// or nil field to come back as null.
    /// </summary>
    static object R(string key) => Boot.Lua["r." + key];

    [Fact]
    public void AddChildAndAddChildAtPutFullSizeChildrenOnThePanel() {
        GameApplication app = Boot.Start();
        // a starts at 10 by 10 so the size check below shows that adding it resized it.
        GObject a = new GObject { width = 10, height = 10 }, b = new GComponent();
        app.AddChild(a);
        // Inserting at index 0 puts b first, so a, added earlier, must now be the last child.
        app.AddChildAt(b, 0);
        Assert.Same(b, app.panel.GetChildAt(0));
        Assert.Same(a, app.panel.GetChildAt(app.panel.numChildren - 1));
        foreach (GObject c in new[] { a, b }) {
            Assert.Equal((GRoot.inst.width, GRoot.inst.height), (c.width, c.height));
            // Each child must stay tied to GRoot's size through a Size relation, not only match it
            // once.
            Assert.Contains((GRoot.inst, RelationType.Size), c.relations);
        }
    }

    [Fact]
    public void UtilsFromLua() {
        Boot.Start();
        string dir = ResourcesManager.PACK_PATH + "ui7/";
        Directory.CreateDirectory(dir);
        // The config is a count followed by three UTF strings per entry: a name, its asset path
        // and its bundle path. The bundle file lists the same names one per line.
        ByteArray config = new ByteArray();
        config.WriteInt(2);
        foreach (string n in new[] { "prefab", "curve" }) {
            config.WriteUTF(n);
            config.WriteUTF("ui7/" + n);
            config.WriteUTF("ui7/bundle");
        }
        File.WriteAllBytes(dir + "asset_config.bytes", config.ToArray());
        File.WriteAllText(dir + "bundle", "prefab\ncurve\n");

        GameObject prefab = new GameObject("p");
        prefab.transform.localPosition = new Vector3(1, 2, 3);
        prefab.transform.localScale = new Vector3(2, 2, 2);
        EventContext click = new EventContext();
        click.inputEvent.isDoubleClick = true;
        // a is the prefab, b is a double-click event and c is a plain event. Key 43 is never
        // saved, and key 42 runs through save, load and clear.
        Lua(@"local U = Game.Utils
            r = { time = U.GetTime(86400), none = U.LoadLocalFile(43) }
            U.SaveLocalFile(42, 'saved')
            r.loaded = U.LoadLocalFile(42)
            U.ClearLocalFile(42)
            r.cleared = U.LoadLocalFile(42)
            r.copy = U.CopyPrefab(a)
            r.double, r.single = U.IsDoubleClick(b), U.IsDoubleClick(c)", prefab, click, new EventContext());
        Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(86400).LocalDateTime.ToString("yyyy-MM-dd HH:mm:ss"), R("time"));
        Assert.Null(R("none"));
        Assert.Equal("saved", R("loaded"));
        Assert.Null(R("cleared"));
        Assert.False(File.Exists(Path.Combine(Boot.Data, "UserData", "42")));
        GameObject copy = (GameObject)R("copy");
        Assert.NotSame(prefab, copy);
        // The prefab was placed at 1,2,3 with scale 2, yet the copy is expected at the origin with
        // identity rotation and a scale of 100.
        Assert.Equal((0f, 0f, 0f, 100f, 1f), (copy.transform.localPosition.x, copy.transform.localPosition.z,
            copy.transform.localRotation.x, copy.transform.localScale.y, copy.transform.localRotation.w));
        Assert.Equal((true, false), (R("double"), R("single")));

        GGraph graph = new GGraph();
        // ReadAssetConfig must run first so that 'ui7/prefab' resolves when SetNativeObject looks
        // it up.
        Lua("DS.Unity.ResourcesManager.ReadAssetConfig('ui7') Game.Utils.SetNativeObject(a, 'ui7/prefab')", graph);
        GoWrapper built = (GoWrapper)graph.displayObject;
        Assert.Equal(("prefab(Clone)", 100f), (built.wrapTarget.name, built.wrapTarget.transform.localScale.x));
        // A second call with the same path must keep the existing wrapper instead of building
        // another.
        Lua("Game.Utils.SetNativeObject(a, 'ui7/prefab')", graph);
        Assert.Same(built, graph.displayObject);

        GComponent root = new GComponent();
        Controller ctrl = new Controller("c", new[] { "p0", "p1", "p2" });
        root.AddController(ctrl);
        GObject item = new GObject();
        root.AddChild(item);
        // Ties the item to controller 'c' so it is visible only on page index 1, as the three
        // selections below check.
        Lua("Game.Utils.SetController(a, 'c', b, 1)", root, item);
        Assert.False(item.visible);
        ctrl.selectedIndex = 1;
        Assert.True(item.visible);
        ctrl.selectedIndex = 2;
        Assert.False(item.visible);

        Transition trans = new Transition("t");
        trans.items.Add(new TransitionItem { label = "a" });
        trans.items.Add(new TransitionItem { label = "b" });
        // The 'missing' label must be ignored without error. A missing asset must raise, so
        // pcall's first result is false.
        Lua(@"local U = Game.Utils
            U.SetAnimationCurve(a, 'ui7/curve', 'a')
            U.SetAnimationCurve(a, 'ui7/curve', 'missing')
            r.noAsset = pcall(U.SetAnimationCurve, a, 'ui7/none', 'b')", trans);
        Assert.Same(ResourcesManager.LoadObject<DSAnimationCurve>("ui7/curve").animationCurve, trans.GetItem("a").curve);
        Assert.Null(trans.GetItem("b").curve);
        Assert.Equal(false, R("noAsset"));
    }

    [Fact]
    public void GearsFromLua() {
        Boot.Start();
        GComponent root = new GComponent();
        Controller ctrl = new Controller("c", new[] { "p0", "p1" });
        root.AddController(ctrl);
        GObject owner = new GObject { width = 10, height = 20 };
        root.AddChild(owner);
        XML xml = new XML("<gear controller='c' pages='p0,p1' values='100,50|200,80' default='1,1' tween='true' ease='Linear' duration='0.5'/>");
        GTextField label = new GTextField();
        root.AddChild(label);
        // The Lua parameters are a = owner, b = xml and c = ctrl. The display gear is connected
        // when it has no controller, when a lock is held, or when its pages include the selected
        // page.
        Lua(@"local G = FairyGUI
            local d = G.GearDisplay.New(a)
            r = { free = d.connected }
            d.controller = c
            d.pages = { 'p1' }
            r.off, r.page = d.connected, d.pages[1]
            local token = d:AddLock()
            r.locked = d.connected
            d:ReleaseLock(token)
            r.released = d.connected
            d.pages = { 'p0' }
            r.on = d.connected
            r.ctorErr = select(2, pcall(G.GearDisplay.New))
            r.connErr = select(2, pcall(function() d.connected = false end))
            local s = G.GearSize.New(a)
            s:Setup(b)
            r.tween, r.time, r.ease, r.ctrl = s.tween, s.tweenTime, tostring(s.easeType), s.controller == c
            s:Apply()
            s:UpdateFromRelations(5, 5)
            s:Apply()
            size = s
            r.tweenerErr = select(2, pcall(function() s.tweener = 1 end))
            r.all = 0
            for _, k in ipairs({ 'GearColor', 'GearLook', 'GearText' }) do
                local g = G[k].New(a)
                g.delay = 2
                g.controller = c
                g:UpdateFromRelations(1, 1)
                g:UpdateState()
                g:Apply()
                if g.delay == 2 and g.controller == c and not g.tween then r.all = r.all + 1 end
            end", owner, xml, ctrl);
        Lua("a:Setup(b)", label.GetGear(4), new XML("<gear controller='c' pages='p0,p1' values='#ff0000|#0000ff,#000000'/>"));
        Assert.Equal((true, false, "p1", true, false, true), (R("free"), R("off"), R("page"), R("locked"), R("released"), R("on")));
        Assert.Contains("invalid arguments to ctor method: FairyGUI.GearDisplay.New", (string)R("ctorErr"));
        Assert.Contains("read-only", (string)R("connErr"));
        Assert.Equal((true, 0.5, "Linear", true), (R("tween"), R("time"), R("ease"), R("ctrl")));
        // A page change colours the label at once; the size gear's tweener moves its owner, then ends at the page's value.
        ctrl.selectedIndex = 1;
        Assert.Equal(new Color(0, 0, 1), label.color);
        // The global size keeps the GearSize from the first snippet, so its tweener can be polled
        // after that snippet has returned.
        Func<bool> running = () => { Boot.Lua.DoString("r.running = size.tweener ~= nil"); return (bool)R("running"); };
        Boot.Frames(8);
        // After 8 frames the width must be strictly between the start of 10 and the end of 105,
        // which proves the change is tweened.
        Assert.True(running() && owner.width > 10 && owner.width < 105);
        Boot.Until(() => !running());
        Assert.Equal((105f, 55f), (owner.width, owner.height));
        Assert.Contains("read-only", (string)R("tweenerErr"));
        // Counts the three gear types that kept their delay and controller and have no tween. The
        // count comes back as a long.
        Assert.Equal(3L, R("all"));
    }
}
