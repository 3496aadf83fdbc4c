using System;
using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class ZzS10Scratch : GameTest
{
	readonly ITestOutputHelper o;
	public ZzS10Scratch(ITestOutputHelper o) { this.o = o; }
	[Fact]
	public void Run()
	{
		var server = new PortalServer(Path.Combine(dataFolder, "srv"));
		Environment.SetEnvironmentVariable("GAME_SERVER", server.Address);
		string xml = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "DesertSource.xml"));
		server.ClaimName("other", "Builder");
		foreach (string name in new[]{"Bottomless pit", "Levelarch"})
			server.Submit("other", "Builder", "", xml.Replace("\"DesertSource\"", "\"" + System.Security.SecurityElement.Escape(name) + "\""));
		Directory.CreateDirectory(Path.Combine(dataFolder, "Resources", "Level XMLs"));
		var log = new StringWriter(); var old = Console.Error; Console.SetError(log);
		try { Boot("MakeBucketFromServerLevels"); Do("wait 20"); o.WriteLine(Do("look")); } finally { Console.SetError(old); server.Dispose(); }
		o.WriteLine(log.ToString());
	}
}
