/*
 * Drives Lua network clients against a local game server on a free port. The Client script makes
 * one client per name, with its table as `self`, and appends every connect, reply and event to the
 * Lua global log. Tests check the log after splitting it, so the order of entries does not matter.
 * Replies and events reach Lua only when frames are stepped, which lets a test catch a reply that
 * has arrived but is not yet delivered.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DS.Core;
using StandIn;
using UnityEngine;
using Xunit;

public class NetTests {
    // A game script's client: its table is `self` for the listeners, which log what they get.
    const string Client = @"
log = ''
function note(s) log = log .. s .. ';' end
clients = {}
function client(name, host, game)
    local self = { name = name }
    self.net = DS.Unity.LuaNetClient.New(host, game, self)
    self.net:SetNetConnectListener(function(s, code) note(s.name .. ' connect ' .. code) end)
    self.net:SetCallBackListener(function(s, cmd, code, data, handle) handle(s, cmd, code, data) end)
    self.net:SetNetEventListener(function(s, cmd, data) note(s.name .. ' event ' .. cmd .. ' ' .. data) end)
    self.net:Connect()
    clients[name] = self
end
function send(name, cmd, data)
    clients[name].net:Send(cmd, data, function(s, c, code, d) note(s.name .. ' reply ' .. c .. ' ' .. code .. ' ' .. d) end)
end
function ping(name) return clients[name].net.AveragePingTime end
";

    static string Log { get { return (string)Boot.Lua["log"]; } }

    static void Lua(string code) { Boot.Lua.DoString(code); }

    static long Ping(string name) {
        Lua("p = ping('" + name + "')");
        // Lua numbers come back as long here.
        return (long)Boot.Lua["p"];
    }

    static void Connect(GameServer server, params string[] names) {
        foreach (string n in names) Lua($"client('{n}', '127.0.0.1:{server.Port}', 'g')");
        // n clients give n " connect 0" entries, so the log splits into n + 1 pieces; two clients
        // give three.
        Boot.Until(() => server.OpenConnections == names.Length && Log.Split(" connect 0").Length == names.Length + 1);
    }

    // A client's first send; waits, stepping no frames, until its reply is queued (the ping is then set).
    static void SendAndWaitQueued(string name) {
        long before = Ping(name);
        Lua($"send('{name}', 'x', '1')");
        DateTime end = DateTime.Now.AddSeconds(5);
        // No frames are stepped, so the reply waits in the queue; the ping changing shows that it
        // has arrived.
        while (Ping(name) == before) {
            Assert.True(DateTime.Now < end, "no reply");
            Thread.Sleep(5);
        }
    }

    [Fact]
    public void ConnectSendEchoAndEventToSameGame() {
        Boot.Start();
        using var server = new GameServer(0);
        Lua(Client);
        // c joins a different game, so it should get neither the reply nor the event.
        Lua($"client('a', '127.0.0.1:{server.Port}', 'g') client('b', '127.0.0.1:{server.Port}', 'g') client('c', '127.0.0.1:{server.Port}', 'other')");
        Boot.Until(() => server.OpenConnections == 3 && Log.Split(" connect 0").Length == 4);
        // No reply has come yet, so the average ping is still zero.
        Assert.Equal(0L, Ping("a"));
        // The non-ASCII character checks that the text survives the round trip unchanged.
        Lua("log = '' send('a', 'chat', 'hi ä')");
        Boot.Until(() => Log.Contains("a reply") && Log.Contains("b event"));
        // Extra frames give any stray callback, such as one for c, time to appear before the
        // check.
        Boot.Frames(5);
        string[] got = Log.Split(';', StringSplitOptions.RemoveEmptyEntries);
        // The reply and the event may arrive in either order, so they are sorted before comparing.
        Array.Sort(got, StringComparer.Ordinal);
        Assert.Equal(new[] { "a reply chat 0 hi ä", "b event chat hi ä" }, got);
        Assert.True(Ping("a") > 0);
    }

    [Fact]
    public void ClosedPortFailsAndServerGoneCloses() {
        Boot.Start();
        Lua(Client);
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        // The listener takes a free port and is stopped at once, leaving a port that nothing
        // listens on.
        int closedPort = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Lua($"client('x', '127.0.0.1:{closedPort}', 'g')");
        Boot.Until(() => Log != "", NetManager.TIMEOUT_TIME);
        // Connecting to that port reports code 1 within the client's timeout.
        Assert.Equal("x connect 1;", Log);

        var server = new GameServer(0);
        Connect(server, "a");
        server.Dispose();
        // When the server drops the connection, the client reports code 2.
        Boot.Until(() => Log.Contains("a connect 2"));
    }

    [Fact]
    public void ClearActionQueueDropsQueuedReply() {
        Boot.Start();
        using var server = new GameServer(0);
        Lua(Client);
        Connect(server, "a");
        Lua("log = ''");
        SendAndWaitQueued("a");
        Lua("clients.a.net:ClearActionQueue()");
        Boot.Frames(5);
        // The cleared reply is never delivered, yet the client still sends and receives
        // afterwards.
        Assert.Equal("", Log);
        Lua("send('a', 'again', '2')");
        Boot.Until(() => Log == "a reply again 0 2;");
    }

    [Fact]
    public void DestroyAndQuitSilenceClientsAndCloseSockets() {
        Boot.Start();
        using var server = new GameServer(0);
        Lua(Client);
        Connect(server, "a", "b");
        Lua("log = ''");
        SendAndWaitQueued("a");
        Lua("clients.a.net:Destroy()");
        // Destroying a closes its socket. b still gets the event from a's send, while a's queued
        // reply is dropped.
        Boot.Until(() => server.OpenConnections == 1 && Log != "");
        Boot.Frames(5);
        Assert.Equal("b event x 1;", Log);
        Lua("log = ''");
        SendAndWaitQueued("b");
        PlayerLoop.Quit();
        // Quitting closes every remaining socket, and no queued reply reaches Lua.
        Boot.Until(() => server.OpenConnections == 0);
        Boot.Frames(5);
        Assert.Equal("", Log);
    }
}
