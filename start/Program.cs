// The start: does the Unity player's part and no more. It points the game at the stand-in server (started here
// unless --server names one), registers the scene table, loads the first scene (loadscene), runs frames until
// the start-up has finished, prints the screen, then reads typed commands, one a line, from standard input or a
// file (see Runner.Command): tap, type, pause, resume, hold, touches, frames, screen, quit. --debug starts a debug
// build (Debug.isDebugBuild).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Start
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string server = null, dataDir = Path.GetFullPath("play-data"), script = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--server") server = args[++i];
				else if (args[i] == "--data") dataDir = Path.GetFullPath(args[++i]);
				else if (args[i] == "--debug") Player.IsDebugBuild = true;
				else script = args[i];
			}
			GameServer.Server own = null;
			if (server == null)
			{
				own = new GameServer.Server(GameServer.Server.PortFromSetting()) { StateFile = Path.Combine(dataDir, "server-state.json") };
				own.Start();
				server = own.BaseUrl;
				Console.WriteLine("[start] stand-in server on " + server);
			}
			try
			{
				Runner.Configure(server, dataDir);
				Runner.Boot();
				Runner.RunStartUp(6000);
				Console.WriteLine(Runner.Screen());
				TextReader input = script == null ? Console.In : new StreamReader(script);
				string line;
				while (!Player.HasQuit && (line = input.ReadLine()) != null)
				{
					if (!Runner.Command(line, Console.Out)) break;
				}
				Player.Quit();
			}
			finally
			{
				if (own != null) own.Dispose();
			}
			return 0;
		}
	}
}
