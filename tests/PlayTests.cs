using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class PlayTests : GameTest
{
	readonly ITestOutputHelper o;
	public PlayTests(ITestOutputHelper o) { this.o = o; }

	string State()
	{
		GameObject car = GameObject.Find("/Car");
		var j = car.GetComponent<JControlledCar>();
		return $"t={Time.time:F2} pos={car.transform.position} rot={car.transform.eulerAngles} v={car.rigidbody.velocity} gear={j.CurrentGear} rpm={j.MotorRPM:F0} contact={j.wheels[0].floorcontact}/{j.wheels[1].floorcontact} caught={ImmigrantManager.Singleton.CaughtImmigrantCount} alive={ImmigrantManager.Singleton.AllImmigrants.Count(i => i.alive)} ts={Time.timeScale}";
	}

	[Fact]
	public void Debug()
	{
		Boot("GameLevel");
		o.WriteLine(State());
		for (int i = 0; i < 12; i++)
		{
			Do(i < 3 ? "wait 1" : "key UpArrow 1");
			o.WriteLine(State());
		}
		for (int i = 0; i < 10; i++) { Do("wait 1"); o.WriteLine(Do("look").Replace("\n", " | ")); }
		o.WriteLine(PlayerPrefs.GetString("_levelTake It Easy") + " points=" + PlayerPrefs.GetInt("playerPoints") + " ts=" + Time.timeScale);
		o.WriteLine(System.IO.File.Exists(System.IO.Path.Combine(dataFolder, "steam.json")) ? System.IO.File.ReadAllText(System.IO.Path.Combine(dataFolder, "steam.json")) : "no steam.json");
	}
}
