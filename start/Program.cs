// The host program: `dotnet run --project start [SceneName]` boots scene 0 ("Loader") or the named scene, then runs the
// player's commands from standard input, one a line (see Host.Exec), until Application.Quit, `quit` or end of input.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Host host = Host.Boot(args.Length > 0 ? args[0] : "Loader");
		host.RunFrames(Host.SettleFrames);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
			Console.Write(host.Exec(line));
		return 0;
	}
}
