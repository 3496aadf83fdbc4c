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
		if (car == null) return "no car";
		var j = car.GetComponent<JControlledCar>();
		return $"t={Time.time:F2} pos={car.transform.position} rot={car.transform.eulerAngles} v={car.rigidbody.velocity} gear={j.CurrentGear} contact={j.wheels[0].floorcontact}/{j.wheels[1].floorcontact} caught={ImmigrantManager.Singleton.CaughtImmigrantCount} alive={ImmigrantManager.Singleton.AllImmigrants.Count(i => i.alive)} ts={Time.timeScale}";
	}
	void L(string s) { o.WriteLine(s.Replace("\n", " | ")); }

	const string Props = "<level name='Props' type='forest' fileversion='0.1' leaderboard=''><scoreparams><bronze time='80' cargo='1'/><silver time='60' cargo='2'/><gold time='40' cargo='3'/><visa cargo='6'/><smuggler time='30' cargo='3'/></scoreparams><babies/>"
		+ "<tiles><tile type='startWithCollider' pos='0,0,0' zscale='1'/><tile type='ground_flat' pos='0,0,19.99' zscale='1'/><tile type='ground_flat' pos='0,0,39.98' zscale='1'/><tile type='ground_flat' pos='0,0,59.97' zscale='1'/>"
		+ "<tile type='ground_flat' pos='0,0,79.96' zscale='1'/><tile type='ground_flat' pos='0,0,99.95' zscale='1'/><tile type='ground_flat' pos='0,0,119.94' zscale='1'/><tile type='EndFlag' pos='0,0,139.93' zscale='1'/></tiles>"
		+ "<decorations/><obstacles><obstacle type='TNT' pos='0,0,25' rot='0,0,0' scale='1,1,1'/><obstacle type='FenceBreak' pos='0,0,40' rot='0,0,0' scale='1,1,1'/>"
		+ "<obstacle type='Quicksand' pos='0,0,55' rot='0,0,0' scale='1,1,1'/><obstacle type='JumpPlatform' pos='0,0,75' rot='0,0,0' scale='1,1,1'/><obstacle type='Elevator' pos='0,0,100' rot='0,0,0' scale='1,1,1'/>"
		+ "<obstacle type='TeeterTotter' pos='0,0,120' rot='0,0,0' scale='1,1,1'/><obstacle type='PistonRow' pos='-8,4,60' rot='0,0,0' scale='1,1,1'/></obstacles><specials/></level>";

	void Play(LevelObject level)
	{
		Boot("Loader");
		GameController.levelObj = level;
		Application.LoadLevel("GameLevel");
		host.RunFrames(Host.SettleFrames);
	}

	[Fact]
	public void Debug()
	{
		Play(new LevelObject(Props));
		UnityEngine.Random.seed = 1;
		Do("wait 3.3");
		for (int i = 0; i < 40; i++)
		{
			Do(i < 40 ? "key W 0.25" : "wait 0.25");
			var fence = GameObject.Find("Level/FenceBreak(Clone)/fence");
			if (fence.animation.isPlaying) L("fence playing");
			var qs = GameObject.Find("Level/Quicksand(Clone)/quicksandCollider");
			L(State() + " drag=" + GameObject.Find("/Car").rigidbody.drag + " qs=" + qs?.transform.localPosition.y + " plat=" + GameObject.Find("Level/JumpPlatform(Clone)/platform")?.transform.position.y
				+ " elev=" + GameObject.Find("Level/Elevator(Clone)/elevator")?.transform.position.y + " tnt=" + GameObject.Find("Level/TNT(Clone)")?.collider.isTrigger + " wall=" + (GameObject.Find("Level/startWithCollider(Clone)/startCollider") != null)
				+ " pistons=" + string.Join(",", UnityEngine.Object.FindObjectsOfType(typeof(Piston)).Cast<Piston>().Select(p => p.transform.position.y.ToString("F1"))));
		}
		foreach (AudioSource a in (AudioSource[])UnityEngine.Object.FindObjectsOfType(typeof(AudioSource))) L(a.gameObject.name + " " + a.clip?.name + " " + a.isPlaying);
	}
}
