// Scene "Loader" (build index 0): the splash that counts launches, sets the first-run prefs, keeps the fade plane,
// ApplicationEx and PersistentGameController alive, pops its particles and loads MainMenu after 2.5 s (or a click).
using UnityEngine;
using static Builder;

public static partial class Scenes
{
	[Scene("Loader")]
	static void Loader()
	{
		Obj("Main Camera", tag: "MainCamera", pos: new Vector3(0f, 1f, -10f)).Add<Camera>();
		GameObject loader = Obj("LoaderSceneManager");
		loader.Add<AudioSource>();
		ParticleEmitter emitter = Obj("Particles", parent: loader).Add<ParticleEmitter>();
		loader.Add<LoaderSceneManager>(m => m.emitter = emitter);
		Obj("FirstLoad").Add<FirstLoad>();
		Obj("ApplicationEx").Add<ApplicationEx>();
		Obj("FadePlane", pos: new Vector3(0.5f, 0.5f, 0f)).Add<FadePlane>();
		Obj("PersistentGameController").Add<PersistentGameController>();
		Obj("ResearchManager").Add<ResearchManager>();
		Obj("ScaleAllGUIElements").Add<ScaleAllGUIElements>(s => s.defaultResolution = new Vector2(1024f, 768f));
		Obj("Steamworks").Add<Steamworks>();
	}
}
