// Stand-in for the game's HTTP servers: pack files, voice files and WeChat's OAuth sign-in web API.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace StandIn;

/// <summary>
/// Serves files and answers WeChat-style sign-in calls on loopback. Grants live only in memory and
/// never expire, though replies report expires_in 7200, whereas WeChat's access tokens lapse after
/// that time.
/// </summary>
public sealed class HttpServer : IDisposable
{
    sealed class Grant { public string OpenId, Access; }

    readonly HttpListener listener = new();
    readonly string packDir, voiceDir;
    readonly Dictionary<string, Grant> byAccess = new(), byRefresh = new();

    public int Port { get; }
    public string Url => $"http://127.0.0.1:{Port}/";

    public HttpServer(int port, string packDir, string voiceDir)
    {
        if (port == 0)
        {
            var t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            port = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
        }
        Port = port;
        this.packDir = Path.GetFullPath(packDir);
        this.voiceDir = Path.GetFullPath(voiceDir);
        Directory.CreateDirectory(this.voiceDir);
        listener.Prefixes.Add(Url);
        listener.Start();
        _ = Accept();
    }

    async Task Accept()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); } catch { return; }
            _ = Task.Run(() => Handle(ctx));
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        var res = ctx.Response;
        int code = 200;
        string type = "application/octet-stream";
        byte[] body = null;
        try
        {
            string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
            if (path.StartsWith("/sns/"))
            {
                type = "application/json";
                body = Encoding.UTF8.GetBytes(SignIn(path, req.QueryString));
            }
            else if (path == "/voice/upload" && req.HttpMethod == "POST")
            {
                var ms = new MemoryStream();
                req.InputStream.CopyTo(ms);
                var parts = Multipart(ms.ToArray(), Regex.Match(req.ContentType ?? "", "boundary=\"?([^\";]+)").Groups[1].Value);
                string name = parts.TryGetValue("name", out var n) ? Encoding.UTF8.GetString(n) : "";
                if (name == "" || name.Contains('/') || name.Contains("..") || !parts.ContainsKey("post")) code = 400;
                else File.WriteAllBytes(Path.Combine(voiceDir, name), parts["post"]);
                type = "text/plain";
                body = Encoding.UTF8.GetBytes(code == 200 ? "ok" : "bad request");
            }
            else
            {
                string file = path.StartsWith("/voice/") && !path[7..].Contains('/') && !path.Contains("..")
                    ? Path.Combine(voiceDir, path[7..])
                    : Path.GetFullPath(Path.Combine(packDir, path.TrimStart('/')));
                if (file.StartsWith(voiceDir + "/") || file.StartsWith(packDir + "/"))
                    if (File.Exists(file)) body = File.ReadAllBytes(file);
                if (body == null) code = 404;
            }
        }
        catch { code = 500; }
        try
        {
            res.StatusCode = code;
            res.ContentType = type;
            body ??= Encoding.UTF8.GetBytes(code == 404 ? "not found" : "error");
            res.ContentLength64 = body.Length;
            res.OutputStream.Write(body);
            res.Close();
        }
        catch { }
    }

    static string Json(object o) => JsonSerializer.Serialize(o);
    static string Err(int code, string msg) => Json(new { errcode = code, errmsg = msg });
    static string Token() => Guid.NewGuid().ToString("N");

    string SignIn(string path, System.Collections.Specialized.NameValueCollection q)
    {
        lock (byAccess)
        {
            byAccess.TryGetValue(q["access_token"] ?? "", out var g);
            bool valid = g != null && g.OpenId == q["openid"];
            switch (path)
            {
                case "/sns/oauth2/access_token":
                    // Any non-empty code is accepted, and so is the same code again; appid, secret
                    // and grant_type are never read. WeChat checks them and accepts each code only
                    // once.
                    if (string.IsNullOrEmpty(q["code"])) return Err(40029, "invalid code");
                    g = new Grant { OpenId = Token(), Access = Token() };
                    string r = Token();
                    byAccess[g.Access] = byRefresh[r] = g;
                    return Json(new { access_token = g.Access, expires_in = 7200, refresh_token = r, openid = g.OpenId, scope = "snsapi_userinfo" });
                case "/sns/auth":
                    return valid ? Err(0, "ok") : Err(40001, "invalid credential");
                case "/sns/oauth2/refresh_token":
                    string rt = q["refresh_token"] ?? "";
                    if (!byRefresh.TryGetValue(rt, out g)) return Err(40030, "invalid refresh_token");
                    byAccess.Remove(g.Access);
                    g.Access = Token();
                    byAccess[g.Access] = g;
                    return Json(new { errcode = 0, access_token = g.Access, expires_in = 7200, refresh_token = rt, openid = g.OpenId, scope = "snsapi_userinfo" });
                case "/sns/userinfo":
                    if (!valid) return Err(40001, "invalid credential");
                    return Json(new { openid = g.OpenId, nickname = "player-" + g.OpenId[..6], sex = 1, province = "", city = "", country = "", headimgurl = "", privilege = new string[0], unionid = g.OpenId });
            }
            return Err(-1, "unknown api");
        }
    }

    static Dictionary<string, byte[]> Multipart(byte[] body, string boundary)
    {
        var parts = new Dictionary<string, byte[]>();
        var delim = Encoding.ASCII.GetBytes("\r\n--" + boundary);
        var data = new byte[body.Length + 2];
        data[0] = 13;
        data[1] = 10;
        body.CopyTo(data, 2);
        var span = data.AsSpan();
        int i = span.IndexOf(delim);
        while (i >= 0)
        {
            int start = i + delim.Length, next = span[start..].IndexOf(delim);
            if (next < 0) break;
            var part = span.Slice(start, next);
            int h = part.IndexOf("\r\n\r\n"u8);
            if (h >= 0)
            {
                var m = Regex.Match(Encoding.UTF8.GetString(part[..h]), "[; ]name=\"?([^\";\r\n]*)");
                if (m.Success) parts[m.Groups[1].Value] = part[(h + 4)..].ToArray();
            }
            i = start + next;
        }
        return parts;
    }

    public void Dispose() => listener.Close();
}
