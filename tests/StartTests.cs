// The splash, first-start bookkeeping, the fade plane and quitting.
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void SplashCountsTheLaunchPlaysItsSoundAndLoadsTheMainMenu()
	{
		Boot();
		// Boot runs the loader scene on a fresh prefs store, so the launch counter reads exactly 1
		// right after it.
		Assert.Equal(1, PlayerPrefs.GetInt("numTimesLaunched"));
		var loader = (LoaderSceneManager)Object.FindObjectOfType(typeof(LoaderSceneManager));
		// At 0.7 s into the splash the loader's sound is playing and its emitter is on; one second
		// later the emitter has stopped while the Loader scene is still shown.
		Do("wait 0.7");
		Assert.True(loader.audio.isPlaying);
		Assert.True(loader.emitter.emit);
		Do("wait 1");
		Assert.False(loader.emitter.emit);
		Assert.Contains("scene: Loader", Do("look"));
		// Another 0.9 s (2.6 s in all) carries the load into MainMenu; input stays off for a
		// moment after the load and is back on within 0.3 s.
		Do("wait 0.9");
		Assert.Contains("scene: MainMenu", Do("look"));
		Assert.False(InputEx.Enabled);
		Do("wait 0.3");
		Assert.True(InputEx.Enabled);
	}

	[Fact]
	public void AClickSkipsTheSplashAndASecondLoadMeanwhileIsIgnored()
	{
		Boot();
		// A click on the loader skips the rest of the splash wait, so MainMenu is already loaded
		// on the next look.
		Do("click LoaderSceneManager");
		Assert.Contains("scene: MainMenu", Do("look"));

		Boot();
		// Both loads are delayed by 0.25 s; the second is issued while the first is pending and
		// must not replace it.
		ApplicationEx.LoadLevel("MainMenu", 0.25f);
		ApplicationEx.LoadLevel("LevelEditorScene", 0.25f);
		host.RunFrames(2);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void FirstStartBookkeepingSurvivesARestartAndANewFolderStartsClean()
	{
		Boot();
		// On a fresh store the first boot runs the ownership check, starts the rating countdown at
		// 20 and sets the first-load flag, with no prior-owner credit.
		Assert.Equal(1, PlayerPrefs.GetInt("ownershipCheckOccurred"));
		Assert.Equal(20, PlayerPrefs.GetInt("numTimesUntilShowRating"));
		Assert.Equal(1, PlayerPrefs.GetInt("firstLoadHappened"));
		Assert.Equal(0, PlayerPrefs.GetInt("priorOwner"));

		// A returning player whose ownership check never ran gets prior-owner credit.
		PlayerPrefs.SetInt("ownershipCheckOccurred", 0);
		Boot();
		Assert.Equal(1, PlayerPrefs.GetInt("priorOwner"));
		// The launch count carries across the restart because the prefs store is kept, so it
		// reaches 2.
		Assert.Equal(2, PlayerPrefs.GetInt("numTimesLaunched"));

		// A different data folder means a different prefs store, so the count restarts at 1 and
		// the prior-owner credit is gone.
		Engine.DataFolder = Path.Combine(dataFolder, "other");
		Boot();
		Assert.Equal(1, PlayerPrefs.GetInt("numTimesLaunched"));
		Assert.Equal(0, PlayerPrefs.GetInt("priorOwner"));
	}

	[Fact]
	public void FadePlaneLivesOnceAcrossLoadsEasesToItsTargetAndClearsOnLoad()
	{
		Boot();
		// Only the target is set; the plane eases toward it at about one alpha unit per second, so
		// after 0.5 s it sits just under 0.5.
		FadePlane.Singleton.TargetAlpha = 1f;
		Do("wait 0.5");
		Assert.InRange(FadePlane.Singleton.Alpha, 0.49f, 0.5f);
		// By 3 s the splash has loaded MainMenu; the plane has survived the load as the one
		// instance, and both its alpha and target were reset to 0.
		Do("wait 2.5");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Single(Object.FindObjectsOfType(typeof(FadePlane)));
		Assert.Equal(0f, FadePlane.Singleton.Alpha);
		Assert.Equal(0f, FadePlane.Singleton.TargetAlpha);
	}

	[Fact]
	public void QuitEndsTheProgramWithExitCodeZero()
	{
		// Main reads its commands from standard input; "quit" ends the run before "wait 100"
		// executes, and the short wait leaves the splash still in Loader.
		System.Console.SetIn(new StringReader("wait 0.1\nquit\nwait 100\n"));
		Assert.Equal(0, Program.Main(new string[0]));
		Assert.Equal("Loader", Application.loadedLevelName);

		Boot();
		// A quit requested from game code only sets the engine flag; Main then returns 0 even with
		// no input to read.
		Application.Quit();
		Assert.True(Engine.QuitRequested);
		System.Console.SetIn(new StringReader(""));
		Assert.Equal(0, Program.Main(new string[0]));
	}
}
