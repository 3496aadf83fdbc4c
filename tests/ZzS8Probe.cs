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
		host = Host.Boot(); while (Application.loadedLevelName != "MainMenu") host.RunFrames(1); Assert.NotNull(LevelSelect.Singleton); Platforms.platform = Platform.iOS;
		o.WriteLine(Do("wait 3", "click startgame", "wait 1", "click dlcMenu", "wait 3", "look", "axis JoystickMenuAxisX 1 0.05","axis JoystickMenuAxisX 1 0.05","axis JoystickMenuAxisX 1 0.05", "axis JoystickMenuAxisX 1 0.05","axis JoystickMenuAxisX 1 0.05","axis JoystickMenuAxisX 1 0.05","axis JoystickMenuAxisX 1 0.05","axis JoystickMenuAxisX 1 0.05", "click dlcBuy", "wait 1", "look", "click dlcRestore", "wait 1"));
		} finally { Console.SetError(old); }
		o.WriteLine(log.ToString());
	}
}
