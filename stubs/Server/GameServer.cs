// Stand-in for the game's TCP server: echoes each request as its reply and pushes it to the game's other clients.
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace StandIn;

public sealed class GameServer : IDisposable
{
    sealed class Client { public TcpClient Tcp; public Stream Stream; public string Game; }

    readonly TcpListener listener;
    readonly ConcurrentDictionary<Client, byte> clients = new();

    public int Port { get; }
    public int OpenConnections => clients.Count;

    public GameServer(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        _ = Accept();
    }

    async Task Accept()
    {
        while (true)
        {
            TcpClient tcp;
            try { tcp = await listener.AcceptTcpClientAsync(); } catch { return; }
            var c = new Client { Tcp = tcp, Stream = tcp.GetStream() };
            clients[c] = 0;
            _ = Serve(c);
        }
    }

    async Task Serve(Client c)
    {
        try
        {
            var f = await ReadFrame(c.Stream);
            int p = 0;
            c.Game = Utf(f, ref p);
            while (true)
            {
                f = await ReadFrame(c.Stream);
                int id = BinaryPrimitives.ReadInt32BigEndian(f);
                p = 4;
                Utf(f, ref p);
                string cmd = Utf(f, ref p), data = Utf(f, ref p);
                Send(c, Frame(id, cmd, data));
                var ev = Frame(0, cmd, data);
                foreach (var o in clients.Keys)
                    if (o != c && o.Game == c.Game) Send(o, ev);
            }
        }
        catch { }
        finally
        {
            clients.TryRemove(c, out _);
            c.Tcp.Dispose();
        }
    }

    static async Task<byte[]> ReadFrame(Stream s)
    {
        var len = new byte[4];
        await s.ReadExactlyAsync(len);
        var f = new byte[BinaryPrimitives.ReadInt32BigEndian(len)];
        await s.ReadExactlyAsync(f);
        return f;
    }

    static string Utf(byte[] f, ref int p)
    {
        int n = f[p] << 8 | f[p + 1];
        var s = Encoding.UTF8.GetString(f, p + 2, n);
        p += 2 + n;
        return s;
    }

    static byte[] Frame(int id, string cmd, string data)
    {
        var ms = new MemoryStream();
        ms.Write(new byte[12]);
        foreach (var s in new[] { cmd, data })
        {
            var b = Encoding.UTF8.GetBytes(s);
            ms.WriteByte((byte)(b.Length >> 8));
            ms.WriteByte((byte)b.Length);
            ms.Write(b);
        }
        var r = ms.ToArray();
        BinaryPrimitives.WriteInt32BigEndian(r, r.Length - 4);
        BinaryPrimitives.WriteInt32BigEndian(r.AsSpan(4), id);
        return r;
    }

    static void Send(Client c, byte[] frame)
    {
        lock (c)
        {
            try { c.Stream.Write(frame); } catch { }
        }
    }

    public void Dispose()
    {
        listener.Stop();
        foreach (var c in clients.Keys) c.Tcp.Dispose();
    }
}
