// Stand-in for the game's backend server: the console start. Port from --port N or BACKEND_PORT (default 5080), maintenance from --maintenance or BACKEND_MAINTENANCE=1; runs until Ctrl+C.
using System;
using System.Threading;

static class Program
{
    static void Main(string[] args)
    {
        int port = BackendServer.DefaultPort;
        string portSetting = Environment.GetEnvironmentVariable("BACKEND_PORT");
        if (!string.IsNullOrEmpty(portSetting))
            port = int.Parse(portSetting);
        int at = Array.IndexOf(args, "--port");
        if (at >= 0 && at + 1 < args.Length)
            port = int.Parse(args[at + 1]);
        BackendServer.Maintenance = Environment.GetEnvironmentVariable("BACKEND_MAINTENANCE") == "1" || Array.IndexOf(args, "--maintenance") >= 0;

        var server = new BackendServer();
        var stop = new ManualResetEvent(false);
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
        server.Start(port);
        Console.WriteLine("Backend stand-in on http://127.0.0.1:" + port + "/" + (BackendServer.Maintenance ? " (maintenance)" : "") + "; Ctrl+C stops it.");
        stop.WaitOne();
        server.Stop();
    }
}
