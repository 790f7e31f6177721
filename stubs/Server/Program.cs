// Stand-in servers for the game client: starts the HTTP server and the TCP game server on loopback.
namespace StandIn;

public static class Program
{
    public static void Main(string[] args)
    {
        string Arg(int i, string d) => args.Length > i ? args[i] : d;
        string voice = args.Length > 3 ? Path.GetFullPath(args[3]) : Directory.CreateTempSubdirectory("voice").FullName;
        using var http = new HttpServer(int.Parse(Arg(0, "8080")), Arg(2, "./packs"), voice);
        using var game = new GameServer(int.Parse(Arg(1, "8081")));
        Console.WriteLine($"http {http.Url} game 127.0.0.1:{game.Port} packs {Path.GetFullPath(Arg(2, "./packs"))} voice {voice}");
        var done = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit") { }
            done.Set();
        }) { IsBackground = true }.Start();
        done.Wait();
    }
}
