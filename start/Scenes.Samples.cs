// Scenes the host starts by name (`dotnet run --project start SceneName`): the ad SDK's two sample scenes and the
// empty scenes they load next, and the developer benches (BoxVsMeshCollider, CreateMesh, MedalScale,
// ServerLevelCrashTester and MakeBucketFromServerLevels, the last two on top of the scene they drive).
using UnityEngine;
using static Builder;

public static partial class Scenes
{
	[Scene("BasicExampleScene")]
	static void BasicExampleScene()
	{
		Obj("Main Camera", tag: "MainCamera").Add<Camera>();
		Obj("BasicExampleScene").Add<BasicExampleScene>();
	}

	[Scene("AdvancedExampleScene")]
	static void AdvancedExampleScene()
	{
		Obj("Main Camera", tag: "MainCamera").Add<Camera>();
		Obj("AdvancedExampleScene").Add<AdvancedExampleScene>();
	}

	[Scene("BasicNextScene"), Scene("AdvancedNextScene")]
	static void NextScene()
	{
		Obj("Main Camera", tag: "MainCamera").Add<Camera>();
	}

	// Return launches every body at rbVelocity, RightShift swaps the collider set they fall on, R puts them back.
	[Scene("BoxVsMeshCollider")]
	static void BoxVsMeshColliderBench()
	{
		Obj("Main Camera", tag: "MainCamera", pos: new Vector3(20f, 0f, 0f), rot: new Vector3(0f, -90f, 0f)).Add<Camera>();
		for (int i = 0; i < 3; i++)
			Obj("Sphere" + i, pos: new Vector3(0f, 4f, -4f + 4f * i), mesh: true, box: Vector3.one).Add<Rigidbody>();
		GameObject boxes = Obj("BoxColliders", pos: new Vector3(0f, -2f, 0f));
		for (int i = 0; i < 3; i++) Obj("Box" + i, parent: boxes, pos: new Vector3(0f, 0f, -4f + 4f * i), box: new Vector3(2f, 1f, 4f));
		GameObject meshes = Obj("MeshCollider", pos: new Vector3(0f, -2f, 0f), mesh: true, scale: new Vector3(2f, 1f, 12f), active: false);
		meshes.Add<MeshCollider>();
		Obj("BoxVsMeshCollider").Add<BoxVsMeshCollider>(b => { b.rbVelocity = new Vector3(0f, -5f, 2f); b.colliders = new[] { boxes, meshes }; });
	}

	// The camera looks along -x at the terrain, which runs along +z, and moves along it; tiles are added ahead of its right edge.
	[Scene("CreateMesh")]
	static void CreateMeshBench()
	{
		GameObject cam = Obj("Main Camera", tag: "MainCamera", pos: new Vector3(30f, 0f, 0f), rot: new Vector3(0f, -90f, 0f));
		cam.Add<Camera>();
		cam.Add<Rigidbody>(r => r.velocity = new Vector3(0f, 0f, 30f));
		GameObject terrain = Obj("CreateMesh");
		terrain.Add<Infinite>();
		terrain.Add<CreateMesh>(c =>
		{
			c.tilePrefab = Prefab("TerrainTile");
			c.rockPrefab = Prefab("TerrainRock");
			c.tileWidthRange = new Vector2(4f, 8f);
			c.tileDepthRange = new Vector2(20f, 30f);
			c.yTopRange = new Vector2(-1f, 2f);
			c.yBottom = -10f;
			c.camHorizontalTolerance = 5f;
		});
	}

	// Space presents the next medal the way a finished level does (hidden planes fly in, punch and line up).
	[Scene("MedalScale")]
	static void MedalScaleBench()
	{
		Obj("Main Camera", tag: "MainCamera", pos: new Vector3(0f, 0f, -20f)).Add<Camera>();
		var medals = new GameObject[3];
		for (int i = 0; i < medals.Length; i++)
		{
			medals[i] = Obj("medal" + i, pos: new Vector3(-7f, 7f, 0f), rot: new Vector3(-90f, 0f, 0f), mesh: true);
			medals[i].renderer.enabled = false;
		}
		Obj("MedalScale").Add<MedalScale>(m => m.medalPlanes = medals);
	}

	// GameLevel with the soak tester: T starts the loop (newest server level, play, auto-win, again).
	[Scene("ServerLevelCrashTester")]
	static void ServerLevelCrashTesterBench()
	{
		Build("GameLevel");
		Obj("ServerLevelCrashTester").Add<ServerLevelCrashTester>();
		Obj("TestFixes").Add<TestFixes>();
	}

	// MainMenu (and the Loader's objects it needs) with the bucket maker: it searches each of its server levels, collects their data and writes the files.
	[Scene("MakeBucketFromServerLevels")]
	static void MakeBucketFromServerLevelsBench()
	{
		Build("MainMenu");
		Persistent();
		// The project's folder of level XMLs that it writes into (Application.dataPath is the data folder here).
		System.IO.Directory.CreateDirectory(Application.dataPath + "/Resources/Level XMLs");
		Obj("MakeBucketFromServerLevels").Add<MakeBucketFromServerLevels>();
	}
}

public static partial class Prefabs
{
	[Prefab("TerrainTile")]
	static GameObject TerrainTile()
	{
		GameObject tile = Builder.Obj("TerrainTile", mesh: true);
		tile.Add<MeshCollider>();
		return tile;
	}

	[Prefab("TerrainRock")]
	static GameObject TerrainRock() { return Builder.Obj("TerrainRock", mesh: true, box: Vector3.one); }
}
