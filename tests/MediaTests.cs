/*
 * Exercises the screenshot, voice and log-console features. Boot.Start loads a small Lua script
 * whose functions store their callback arguments in Lua globals. Each test then calls the C# API
 * with one of those functions, steps frames or waits with Boot.Until, and checks the globals, the
 * files under Boot.Data and the UI tree. The voice test runs a local HTTP server that takes
 * uploads into a folder and serves them back.
 */
using System;
using System.IO;
using FairyGUI;
using StandIn;
using UnityEngine;
using Xunit;

public class MediaTests {
    // Width and height from a JPEG's baseline frame header (SOF0), after checking its start marker (SOI).
    static (int w, int h) JpegSize(string path) {
        byte[] b = File.ReadAllBytes(path);
        Assert.True(b[0] == 0xFF && b[1] == 0xD8, "no JPEG SOI");
        // Each step skips one marker segment: the two marker bytes plus the big-endian length at
        // i+2..i+3, which counts itself but not the marker, so a length of 16 moves i by 18.
        for (int i = 2; i + 8 < b.Length; i += 2 + (b[i + 2] << 8 | b[i + 3])) {
            Assert.Equal(0xFF, b[i]);
            // In SOF0 the length is followed by the precision byte, then the height at i+5..i+6
            // and the width at i+7..i+8, hence the swapped order in the returned tuple.
            if (b[i + 1] == 0xC0) return (b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
        }
        throw new Exception("no SOF0");
    }

    [Fact]
    public void TakeScreenShotWritesBothJpegsThenCallsBack() {
        Boot.Start("shots = 0\nfunction Shot() shots = shots + 1 end");
        // A file that is not a JPEG is put in place first, so the SOI check below fails unless the
        // thumbnail is really rewritten.
        File.WriteAllText(Path.Combine(Boot.Data, "thumb.jpg"), "old");
        TakeScreenShot.Take(Boot.Lua.GetFunction("Shot"));
        // The callback does not run during Take; one frame later it has run exactly once.
        Assert.Equal(0L, Boot.Lua["shots"]);
        Boot.Frames(1);
        Assert.Equal(1L, Boot.Lua["shots"]);
        Assert.Equal((1280, 720), JpegSize(Path.Combine(Boot.Data, "screenshot.jpg")));
        // The thumbnail keeps the 16:9 shape: 240/1280 and 135/720 are both 0.1875.
        Assert.Equal((240, 135), JpegSize(Path.Combine(Boot.Data, "thumb.jpg")));
    }

    static AudioClip Record(int frames, string user, bool uploads) {
        Boot.Lua.DoString("uploaded = nil");
        Voice.BeginRecord();
        Boot.Frames(frames);
        // EndRecord reports whether an upload was started. Uploaded stores the name, or false when
        // it gets nil, so a string later means the upload succeeded.
        Assert.Equal(uploads, Voice.EndRecord("7", user, Boot.Lua.GetFunction("Uploaded")));
        if (!uploads) return null;
        Boot.Until(() => Boot.Lua["uploaded"] != null);
        // A failed upload leaves false here, which gives null, the same result as no upload at
        // all.
        return Boot.Lua["uploaded"] is string name ? Fetch(name) : null;
    }

    // A server download builds a new clip each time; the cache gives back the recorded one.
    static AudioClip Fetch(string name) {
        Boot.Lua.DoString("clip = nil");
        Voice.DownLoad(name, Boot.Lua.GetFunction("Got"));
        Boot.Until(() => Boot.Lua["clip"] != null);
        return (AudioClip)Boot.Lua["clip"];
    }

    static float[] Samples(AudioClip clip) {
        float[] s = new float[clip.samples];
        clip.GetData(s, 0);
        return s;
    }

    [Fact]
    public void VoiceUploadsRecordingsAndDownloadsFromCacheOrServer() {
        string voiceDir = Path.Combine(Boot.Data, "voice-server");
        using HttpServer server = new HttpServer(0, Boot.Data, voiceDir);
        Boot.Start("function Uploaded(name) uploaded = name or false end\nfunction Got(c) clip = c end", server.Url);
        // Clears clips cached by earlier tests, so every cache hit below comes from this test.
        Voice.CrealRecord();

        // Fifteen frames are too short: EndRecord returns false and the callback never runs, so
        // uploaded stays nil.
        Assert.Null(Record(15, "u1", false));
        Assert.Null(Boot.Lua["uploaded"]);

        AudioClip first = Record(45, "u1", true);
        string firstName = first.name;
        // The name is digits followed by the first and second EndRecord arguments and the .wav
        // extension.
        Assert.Matches(@"^\d+d7iu1\.wav$", firstName);
        Assert.True(File.Exists(Path.Combine(voiceDir, firstName)));
        Assert.Same(first, Fetch(firstName));
        Assert.InRange(first.samples, 11990, 12010);
        // A sample above 0.2 shows that the clip holds sound rather than silence.
        Assert.Contains(Samples(first), s => s > 0.2f);

        // Only the user's newest recording stays cached: the first now comes from the server, sample for sample.
        AudioClip second = Record(40, "u1", true);
        Assert.NotEqual(firstName, second.name);
        AudioClip fromServer = Fetch(firstName);
        Assert.NotSame(first, fromServer);
        Assert.Equal(firstName, fromServer.name);
        float[] want = Samples(first), got = Samples(fromServer);
        Assert.Equal(want.Length, got.Length);
        // Each sample may differ by up to 1e-4, so small losses in the stored file still pass.
        for (int i = 0; i < want.Length; i++) Assert.InRange(got[i] - want[i], -1e-4f, 1e-4f);

        Assert.Same(second, Fetch(second.name));
        Voice.CrealRecord();
        // Once the cache is cleared, even the newest recording is fetched from the server as a new
        // clip of the same length.
        AudioClip again = Fetch(second.name);
        Assert.NotSame(second, again);
        Assert.Equal(second.samples, again.samples);

        // Left to the 20 s limit, the microphone stops by itself and the whole clip is kept; ending again has nothing.
        Assert.Equal(20 * Voice.SamplingRate, Record(620, "u2", true).samples);
        Assert.False(Voice.EndRecord("7", "u2", null));
        // A failed upload calls back nil, not the name.
        Voice.VoiceUpload = server.Url + "voice/none";
        Assert.Null(Record(45, "u3", true));
        Assert.Equal(false, Boot.Lua["uploaded"]);
    }

    [Fact]
    public void PrintLogOpensTheConsoleThatKeepsTheNewestLines() {
        GameApplication app = Boot.Start();
        app.printLog = true;
        Boot.Frames(1);
        // The console is added last under the root, while the main panel stays at index 0.
        GComponent view = GRoot.inst.GetChildAt(GRoot.inst.numChildren - 1).asCom;
        GList list = view.GetChild("list").asList;
        Assert.NotSame(app.panel, view);
        Assert.Same(app.panel, GRoot.inst.GetChildAt(0));
        Func<int, string> line = i => list.GetChildAt(i).asCom.GetChild("n0").text;

        for (int i = 0; i < 25; i++) Debug.Log("line " + i);
        Assert.Equal(20, list.numChildren);
        Assert.Equal("line 5", line(0));
        Assert.Equal("line 24", line(19));

        view.GetChild("btn_clear").asButton.onClick.Call();
        Assert.Equal(0, list.numChildren);

        Controller log = view.GetController("log");
        GButton open = view.GetChild("btn_open").asButton;
        open.onClick.Call();
        // The open button flips the log controller between pages 1 and 0.
        Assert.Equal(1, log.selectedIndex);
        open.onClick.Call();
        Assert.Equal(0, log.selectedIndex);

        // Closed, it neither shows nor captures; opened again, each line comes once.
        app.printLog = false;
        Boot.Frames(1);
        Assert.Null(view.parent);
        Debug.Log("while closed");
        app.printLog = true;
        Boot.Frames(1);
        Assert.Same(GRoot.inst, view.parent);
        Debug.Log("reopened");
        Assert.Equal(1, list.numChildren);
        Assert.Equal("reopened", line(0));
        app.printLog = false;
        Boot.Frames(1);
    }
}
