// Stands in for the game's API server and asset server (see Server.cs): starts it on 127.0.0.1 and runs until
// the process is stopped (Ctrl+C). Its state lives in memory only.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : Server.PortFromSetting();
			using (var server = new Server(port))
			{
				server.Start();
				Console.WriteLine("game server stand-in on " + server.BaseUrl);
				var done = new ManualResetEventSlim();
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
				AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
				done.Wait();
			}
			return 0;
		}
	}
}
