// Stand-in for the game's server, run as a program: `dotnet run --project stubs/GameServer [PORT]`.
// The port is the first argument, else GAME_SERVER_PORT, else 8790; the store file is GAME_SERVER_DATA (unset: memory only).
// Prints "GameServer listening on http://127.0.0.1:PORT" once it accepts requests, logs each request, and serves until its
// standard input closes (end of file; the lines read are ignored) or it is killed.
using System;

internal static class Program {
    public static int Main(string[] iArguments) {
        GameServer.Log = Console.Out;
        GameServer.Start(GameServer.GetPort(iArguments));
        string aData = Environment.GetEnvironmentVariable(GameServer.DATA_SETTING);
        Console.WriteLine("GameServer listening on " + GameServer.Url + (string.IsNullOrEmpty(aData) ? "" : ", store " + aData));
        while (Console.In.ReadLine() != null) {
        }
        GameServer.Stop();
        Console.WriteLine("GameServer stopped");
        return 0;
    }
}
