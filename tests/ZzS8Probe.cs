using System;
using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class ZzS8Probe : GameTest
{
	readonly ITestOutputHelper o;
	public ZzS8Probe(ITestOutputHelper o) { this.o = o; Engine.Reset(); }
	[Fact]
	public void Probe()
	{
		var log = new StringWriter(); TextWriter old = Console.Error; Console.SetError(log);
		try {
		host = Host.Boot(); Platforms.platform = Platform.iOS; host.RunFrames(3);
		o.WriteLine(Do("wait 3", "click startgame", "wait 1", "click dlcMenu", "wait 3", "look"));
		} finally { Console.SetError(old); }
		o.WriteLine(log.ToString());
	}
}
