/*
 * Tests the Lua-facing resource manager, the pack updater, the audio settings and game restart,
 * using packs that Pack builds on disk. A pack folder holds asset_config.bytes, which lists each
 * asset's name, path and bundle path, next to text bundle files that name their assets.
 * ResourcesManager reads a folder's config, loads objects from bundles through a cache and tracks
 * which bundles are open; the tests check this through AssetBundle.GetAllLoadedAssetBundles. The
 * constructor asserts that PACK_PATH lies under Boot.Data, so everything written is deleted when
 * the process exits.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using DS.Core;
using DS.Unity;
using FairyGUI;
using LuaInterface;
using StandIn;
using UnityEngine;
using Xunit;

public class ResourceTests {
    /// <summary>
    /// This is prefixed to each Lua chunk so that R and the GameObject type are in scope.
    /// </summary>
    const string GO = "local R, GO = DS.Unity.ResourcesManager, typeof('UnityEngine.GameObject')\n";

    // root/folder: asset_config.bytes ("Name@bundle" gives path folder/Name in pack folder/bundle) and the bundles.
    static void Pack(string root, string folder, params string[] assets) {
        ByteArray b = new ByteArray();
        // The count comes first, then three strings per asset in the order they are read back.
        b.WriteInt(assets.Length);
        Directory.CreateDirectory(Path.Combine(root, folder));
        foreach (string a in assets) {
            string[] p = a.Split('@');
            b.WriteUTF(p[0]);
            b.WriteUTF(folder + "/" + p[0]);
            b.WriteUTF(folder + "/" + p[1]);
            // Assets that name the same bundle share its file, one name per line.
            File.AppendAllText(Path.Combine(root, folder, p[1]), p[0] + "\n");
        }
        File.WriteAllBytes(Path.Combine(root, folder, "asset_config.bytes"), b.ToArray());
    }

    static bool Open(string bundle) { return AssetBundle.GetAllLoadedAssetBundles().Any(b => b.name == bundle); }

    static void Lua(string code) { Boot.Lua.DoString(GO + code); }

    static string P => ResourcesManager.PACK_PATH;
    static GComponent Top => GRoot.inst.GetChildAt(GRoot.inst.numChildren - 1).asCom;

    public ResourceTests() { Assert.StartsWith(Boot.Data, P); }

    [Fact]
    public void ResourcesManagerFromLua() {
        Pack(P, "res", "Hero@chars.ab", "Tree@chars.ab", "Gone@gone.ab");
        // Gone's bundle file is removed, so its config exists but loading it fails.
        File.Delete(Path.Combine(P, "res", "gone.ab"));
        Boot.Start();
        // Repeated loads return the same cached object. Unloading Hero alone leaves chars.ab open
        // because Tree still uses it.
        Lua(@"R.ReadAssetConfig('res')
            hero = R.LoadObject('res/Hero', GO)
            assert(tostring(hero):find('^Hero ') and R.LoadObject('res/Hero', GO) == hero)
            tree = R.LoadObject('res/Tree', GO)
            R.UnLoad('res/Hero')");
        Assert.True(Open("chars.ab"));
        // Once Tree is unloaded too, the bundle closes and Hero loads as a new object.
        Lua("R.UnLoad('res/Tree') assert(R.LoadObject('res/Hero', GO) ~= hero) R.UnLoad('res/Hero')");
        Assert.False(Open("chars.ab"));

        // UnLoadBundle closes the whole bundle behind an asset path and drops Tree's cached object
        // too; an unknown path raises an error.
        Lua(@"hero = R.LoadObject('res/Hero', GO) tree = R.LoadObject('res/Tree', GO)
            R.UnLoadBundle('res/Hero')
            assert(R.LoadObject('res/Tree', GO) ~= tree)
            local ok, e = pcall(R.UnLoadBundle, 'res/None')
            assert(not ok and e:find('Asset :res/None not find!', 1, true))
            R.UnLoadBundle('res/Tree')");
        Assert.False(Open("chars.ab"));
        // UnLoadBundle1 takes a bundle path. It closes the bundle, yet Hero still comes back as
        // the same cached object, and loading Tree opens the bundle again.
        Lua("hero = R.LoadObject('res/Hero', GO) R.UnLoadBundle1('res/chars.ab')");
        Assert.False(Open("chars.ab"));
        Lua("assert(R.LoadObject('res/Hero', GO) == hero) R.LoadObject('res/Tree', GO)");
        Assert.True(Open("chars.ab"));

        // A missing file raises Not Find!, and so does a missing bundle file. A path with no
        // config returns nil instead of raising.
        Lua(@"local T = typeof('UnityEngine.TextAsset')
            local logo = R.Load('base/ui/Logo_fui.bytes', T)
            assert(tostring(logo):find('^Logo_fui ') and R.Load('base/ui/Logo_fui.bytes', T) == logo)
            local ok, e = pcall(R.Load, 'base/ui/None.png', T)
            assert(not ok and e:find('base/ui/None.png Not Find!', 1, true))
            ok, e = pcall(R.LoadObject, 'res/Gone', GO)
            assert(not ok and e:find('res/gone.ab Not Find!', 1, true))
            cfg = R.GetAssetConfig('res/Tree')
            assert(R.GetAssetConfig('res/None') == nil and R.LoadObject('res/None', GO) == nil)");
        AssetConfig cfg = (AssetConfig)Boot.Lua["cfg"];
        Assert.Equal(("Tree", "res/Tree", "res/chars.ab"), (cfg.Name, cfg.Path, cfg.PackPath));

        // DestroyAll also forgets the configs, so Hero cannot be found until the folder is read
        // again.
        Lua("R.DestroyAll() assert(R.LoadObject('res/Hero', GO) == nil)");
        Assert.False(Open("chars.ab"));
        Lua("R.ReadAssetConfig('res') assert(R.LoadObject('res/Hero', GO) ~= hero)");

        // A duplicate path is skipped, the first kept; the entries after it are read.
        Pack(P, "dup", "A@p.ab", "A@q.ab", "C@p.ab");
        // Reading the folder twice repeats every entry, yet the config kept for A still points at
        // p.ab.
        Lua(@"R.ReadAssetConfig('dup') R.ReadAssetConfig('dup')
            assert(R.LoadObject('dup/C', GO))
            cfg = R.GetAssetConfig('dup/A')");
        Assert.Equal("dup/p.ab", ((AssetConfig)Boot.Lua["cfg"]).PackPath);
    }

    [Fact]
    public void UpdateGameAssetViewBringsPacksFromTheServer() {
        string served = Path.Combine(Boot.Data, "served"), made = Path.Combine(Boot.Data, "made");
        foreach (string g in new[] { "ga", "gb" }) {
            Pack(made, "extend/" + g, "Icon@icons.ab");
            Directory.CreateDirectory(Path.Combine(served, "extend", g));
            // Each game's pack is zipped and served at extend/<game>/1.0.1.zip.
            ZipFile.CreateFromDirectory(Path.Combine(made, "extend", g), Path.Combine(served, "extend", g, "1.0.1.zip"));
        }
        GameApplication app;
        using (HttpServer server = new HttpServer(0, served, Path.Combine(Boot.Data, "voice"))) {
            // Each Lua pack asks for version 1.0.1, while its table_data says 1.0.0.
            app = Boot.Start(@"done = 0
                function Done() done = done + 1 end
                function Pack(p) return { version = '1.0.1', table_data = { version = '1.0.0', asset_path = p, name = p } } end
                packs = { a = Pack('ga'), b = Pack('gb') }", server.Url);
            LuaTable ga = (LuaTable)Boot.Lua.GetTable("packs")["a"];
            // Before the update, CheckVersion for 1.0.1 is false.
            Assert.False(GameApplication.CheckVersion("1.0.1", ga));
            app.UpdateGameAssetView(Boot.Lua.GetTable("packs"), Boot.Lua.GetFunction("Done"));
            GComponent view = Top;
            GProgressBar bar = view.GetChild("pb_progress").asProgress;
            Assert.Equal("版本：3.0.0", view.GetChild("tex_version").text);
            Assert.StartsWith("正在更新g", view.GetChild("tex_info").text);
            Boot.Until(() => (long)Boot.Lua["done"] > 0);
            // On success the bar reaches 100 and the view is disposed.
            Assert.True(bar.value == 100 && view.isDisposed);
            Assert.True(GameApplication.CheckVersion("1.0.1", ga) && !GameApplication.CheckVersion("1.0.2", ga));
            Lua("assert(R.LoadObject('extend/ga/Icon', GO) and R.LoadObject('extend/gb/Icon', GO))");
            Boot.Frames(3);
            // Extra frames show that Done runs once for both packs together.
            Assert.Equal(1L, Boot.Lua["done"]);

            // A version the server lacks: the view stays with the failure text, no callback, nothing thrown.
            int thrown = 0;
            // Counts the exceptions logged during the failing update.
            LogCallback onLog = (text, stack, type) => thrown += type == LogType.Exception ? 1 : 0;
            Application.logMessageReceived += onLog;
            Lua("missing = { c = Pack('ga') } missing.c.version = '1.0.2'");
            app.UpdateGameAssetView(Boot.Lua.GetTable("missing"), Boot.Lua.GetFunction("Done"));
            view = Top;
            // There is no 1.0.2 zip, so the view shows its failure text.
            Boot.Until(() => view.GetChild("tex_info").text.StartsWith("更新失败："));
            Boot.Frames(3);
            Application.logMessageReceived -= onLog;
            Assert.True(thrown == 0 && !view.isDisposed && (long)Boot.Lua["done"] == 1);
        }
        // Up to date: no download (the server is gone).
        app.UpdateGameAssetView(Boot.Lua.GetTable("packs"), Boot.Lua.GetFunction("Done"));
        // The packs are already at 1.0.1, so only the checking text shows and Done runs without a
        // download.
        Assert.Equal("正在检查资源。。。", Top.GetChild("tex_info").text);
        Boot.Until(() => (long)Boot.Lua["done"] == 2);
    }

    [Fact]
    public void MusicAndSoundFollowTheirValues() {
        Pack(P, "snd", "Bgm@audio.ab", "Click@audio.ab");
        GameApplication app = Boot.Start();
        app.MusicValue = 80;
        app.SoundValue = 30;
        app = Boot.Start();
        // Values set on one scene are saved in PlayerPrefs and read back by the next.
        Assert.Equal((80, 30), (PlayerPrefs.GetInt("music", 0), PlayerPrefs.GetInt("sound", 0)));
        // Volumes are the values divided by 100: 80 gives 0.8 and 30 gives 0.3.
        Assert.Equal((80, 30, 0.8f, 0.3f), (app.MusicValue, app.SoundValue, app.musicSource.volume, Stage.inst.soundVolume));

        Lua("R.ReadAssetConfig('snd')");
        app.PlayMuisc("snd/Bgm");
        Boot.Frames(1);
        Assert.True(app.musicSource.isPlaying && app.musicSource.clip.name == "Bgm");
        app.StopMusic = 1;
        Boot.Frames(1);
        Assert.False(app.musicSource.isPlaying);
        app.StopMusic = 0;
        Boot.Frames(1);
        Assert.True(app.musicSource.isPlaying);
        app.MusicValue = 4;
        Boot.Frames(1);
        // A music value of 4 stops playback.
        Assert.False(app.musicSource.isPlaying);

        int played = Stage.inst.soundPlayCount;
        app.SoundValue = 4;
        app.PlaySound("snd/Click");
        // A sound value of 4 plays nothing, while 5 plays the clip.
        Assert.Equal(played, Stage.inst.soundPlayCount);
        app.SoundValue = 5;
        app.PlaySound("snd/Click");
        Assert.Equal("Click", Stage.inst.lastSound.name);
        // PlayerPrefs keep these values across Boot.Start, so without this reset later tests would
        // start with them.
        app.MusicValue = app.SoundValue = 50;
    }

    [Fact]
    public void RestartGameStartsItAgainWithResourcesCleared() {
        Pack(P, "rst", "Hero@rst.ab");
        GameApplication app = Boot.Start("function Main() runs = (runs or 0) + 1 end");
        Lua("R.ReadAssetConfig('rst') assert(R.LoadObject('rst/Hero', GO))");
        LuaState before = Boot.Lua;
        GComponent panel = app.panel;
        app.RestartGame();
        Boot.Frames(2);
        // Restarting disposes the old panel and builds a new panel and a new Lua state.
        Assert.True(panel.isDisposed && app.panel != panel && before != Boot.Lua);
        Assert.Same(app.panel, GRoot.inst.GetChildAt(0));
        // Main ran once in the new state, whose globals start empty, so runs is 1, not 2.
        Assert.Equal(1L, Boot.Lua["runs"]);
        // Bundles opened before the restart are closed, and configs read before it are gone.
        Assert.False(Open("rst.ab"));
        Lua("assert(R.LoadObject('rst/Hero', GO) == nil)");
    }
}
