/*
 * Covers the platform bridge: login and token checks against a local HTTP server, sharing,
 * clipboard and room ID, battery level, app update and GPS. Main defines Lua callbacks that write
 * their arguments into globals, and each test waits with Boot.Until until the global is set.
 * Input.location and the log event are shared by all tests, so the tests that change them restore
 * them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using StandIn;
using UnityEngine;
using Xunit;

public class PlatformTests {
    const string Main = "function Main() end\n"
        + "function onLogin(r, j) login = (login or '') .. r .. ';' info = j end\n"
        + "function onShare(r) shared = r end\n"
        + "function onGps(ok, lat, lon) gps = tostring(ok) .. ',' .. lat .. ',' .. lon end";

    static HttpServer Server() {
        return new HttpServer(0, Path.Combine(Boot.Data, "packs"), Path.Combine(Boot.Data, "voice"));
    }

    static JsonElement Get(HttpClient http, string url) {
        return JsonDocument.Parse(http.GetStringAsync(url).Result).RootElement;
    }

    [Fact]
    public void WXLoginCallsBackTenThenUserInfo() {
        using HttpServer server = Server();
        GameApplication app = Boot.Start(Main, server.Url);
        app.WXLogin(Boot.Lua.GetFunction("onLogin"));
        // Each result ends with ';', so more than two pieces means that two callbacks have come.
        Boot.Until(() => ((string)Boot.Lua["login"] ?? "").Split(';').Length > 2);
        // The callback gets 10 first and then 0.
        Assert.Equal("10;0;", Boot.Lua["login"]);
        JsonElement info = JsonDocument.Parse((string)Boot.Lua["info"]).RootElement;
        // The second callback's JSON carries the same openid that the login stored in WXData.
        Assert.Equal(WXData.OpenID, info.GetProperty("openid").GetString());
    }

    [Fact]
    public void CheckAccessTokenChecksRefreshesOrFails() {
        HttpServer server = Server();
        Boot.Start(Main, server.Url);
        SDKCallBack sdk = SDKCallBack.Instance;
        List<int> results = new List<int>();
        Action<int, string> program = sdk.AuthCallback;
        // Results are collected here while the original handler still gets every call.
        sdk.AuthCallback = (r, json) => { results.Add(r); program(r, json); };
        using HttpClient http = new HttpClient();
        // A grant fetched straight from the server is put into WXData as if an earlier login had
        // saved it.
        JsonElement grant = Get(http, server.Url + "sns/oauth2/access_token?code=saved");
        WXData.AccessToken = grant.GetProperty("access_token").GetString();
        WXData.RefreshToken = grant.GetProperty("refresh_token").GetString();
        WXData.OpenID = grant.GetProperty("openid").GetString();

        sdk.CheckAccessToken();
        Boot.Until(() => results.Count == 1);
        // A valid saved token gives 0 and is kept unchanged.
        Assert.Equal(0, results[0]);
        Assert.Equal(grant.GetProperty("access_token").GetString(), WXData.AccessToken);

        // Refreshed elsewhere: the saved access token is revoked.
        Get(http, server.Url + "sns/oauth2/refresh_token?refresh_token=" + WXData.RefreshToken);
        string revoked = WXData.AccessToken;
        sdk.CheckAccessToken();
        Boot.Until(() => results.Count == 2);
        Assert.Equal(0, results[1]);
        // The revoked token is replaced by a refreshed one, and the result is still 0.
        Assert.NotEqual(revoked, WXData.AccessToken);

        // With no server running, the check fails with 1.
        server.Dispose();
        sdk.CheckAccessToken();
        Boot.Until(() => results.Count == 3);
        Assert.Equal(1, results[2]);
    }

    [Fact]
    public void ShareLinkCallsBackOne() {
        GameApplication app = Boot.Start(Main);
        // Sharing answers the callback with 1.
        app.ShareLink(1, "{\"title\":\"room\"}", Boot.Lua.GetFunction("onShare"));
        Boot.Until(() => Boot.Lua["shared"] != null);
        Assert.Equal(1L, Boot.Lua["shared"]);
    }

    [Fact]
    public void DeviceCallsReachTheActivity() {
        GameApplication app = Boot.Start(Main);
        UnityPlayerActivity activity = UnityPlayerActivity.current;
        app.CopyToClipboard("room 42");
        Assert.Equal("room 42", activity.clipboard);
        activity.roomId = "8086";
        Assert.Equal("8086", app.GetRoomID());

        new GameObject("PlatformIOS").AddComponent<PlatformIOS>();
        PlatformIOS.Instance.InsertRoom("77");
        Assert.Equal("77", PlatformIOS.GetRoomID());
        // The room ID is handed out once; a second read returns an empty string.
        Assert.Equal("", PlatformIOS.GetRoomID());

        const string battery = "/sys/class/power_supply/battery/capacity";
        // The level comes from the Linux battery file when it exists, and is 100 otherwise.
        Assert.Equal(File.Exists(battery) ? int.Parse(File.ReadAllText(battery)) : 100, app.GetBatteryLevel());

        List<string> logs = new List<string>();
        LogCallback onLog = (text, stack, type) => logs.Add(text);
        Application.logMessageReceived += onLog;
        try {
            // The handler is removed in finally, so even if this call throws, later tests are left
            // unhooked.
            PlatformAndroid.Instance.UpdateApp("http://127.0.0.1/game.apk");
        } finally {
            Application.logMessageReceived -= onLog;
        }
        // UpdateApp logs the URL it was given.
        Assert.Contains(logs, l => l.Contains("http://127.0.0.1/game.apk"));
    }

    [Fact]
    public void GetGPSGivesTheFixOrNothing() {
        GameApplication app = Boot.Start(Main);
        LocationService location = Input.location;
        // Through GameApplication.GetGPS, or from Lua through Utils.LocalAddress.
        string Gps(bool fromLua = false) {
            Boot.Lua.DoString("gps = nil");
            if (fromLua) Boot.Lua.DoString("Game.Utils.LocalAddress(onGps)");
            else app.GetGPS(Boot.Lua.GetFunction("onGps"));
            Boot.Until(() => Boot.Lua["gps"] != null);
            return (string)Boot.Lua["gps"];
        }
        try {
            location.lastData = new LocationInfo { latitude = 31.25f, longitude = 121.5f };
            Assert.Equal("true,31.25,121.5", Gps());
            // The location service is stopped again after the fix is taken.
            Assert.Equal(LocationServiceStatus.Stopped, location.status);
            Assert.Equal("true,31.25,121.5", Gps(true));

            location.isEnabledByUser = false;
            // With location disabled by the user, the callback gets false and zero coordinates.
            Assert.Equal("false,0,0", Gps());

            location.isEnabledByUser = true;
            location.status = LocationServiceStatus.Failed;
            // A failed service also gives false,0,0.
            Assert.Equal("false,0,0", Gps());
        } finally {
            location.isEnabledByUser = true;
            location.status = LocationServiceStatus.Stopped;
        }
    }
}
