// Level pieces (Resources.Load by the names the level XMLs use; the game level and the level editor share them) and the
// prefabs the game level instantiates. A level runs along +z from z=0 with its ground surface at y=0, seen from +x.
// Ground and ceiling tiles are 20 long: a surface mesh (vertex pairs at x=-4/+4 in z order, which BoxColliderCreator
// turns into the "bc" boxes the wheels stand on; its MeshCollider stays disabled, since the stand-in's colliders are
// boxes), a row of solid ground-layer slabs under the surface (what CarFlip, the flight check and the dirt decoration
// find), a "front" face down to y=-20 (the death height is 10 below the lowest one) and a mud strip with MudManager.
using System;
using UnityEngine;
using static Builder;
using Object = UnityEngine.Object;

public static partial class Prefabs
{
	const float TileLength = 20f, TileHalfWidth = 4f, FrontDepth = 20f;

	public static T Art<T>(string name) where T : Object, new() { var a = new T(); a.name = name; return a; }

	static Mesh MakeMesh(Vector3[] verts, int[] tris)
	{
		var m = new Mesh();
		m.vertices = verts;
		m.triangles = tris;
		m.RecalculateBounds();
		return m;
	}

	// A strip of quads through the points (two vertices each, a and b of every point), in point order.
	static Mesh Strip(int n, Func<int, Vector3> a, Func<int, Vector3> b)
	{
		var verts = new Vector3[2 * (n + 1)];
		var tris = new int[6 * n];
		for (int k = 0; k <= n; k++) { verts[2 * k] = a(k); verts[2 * k + 1] = b(k); }
		for (int k = 0; k < n; k++)
		{
			int i = 2 * k;
			tris[6 * k] = i; tris[6 * k + 1] = i + 2; tris[6 * k + 2] = i + 1;
			tris[6 * k + 3] = i + 1; tris[6 * k + 4] = i + 2; tris[6 * k + 5] = i + 3;
		}
		return MakeMesh(verts, tris);
	}

	static GameObject MeshObj(string name, GameObject parent, Mesh mesh, Material mat, int layer = 0, string tag = null)
	{
		GameObject go = Obj(name, parent, tag: tag, layer: layer);
		go.Add<MeshFilter>(f => f.sharedMesh = mesh);
		go.Add<MeshRenderer>(r => r.sharedMaterial = mat);
		return go;
	}

	static Material groundMat, crustMat, mudMat;
	// The tiles' shared materials, which the level theme retextures.
	public static Material GroundMat { get { return groundMat = groundMat ?? Art<Material>("ground"); } }
	public static Material CrustMat { get { return crustMat = crustMat ?? Art<Material>("crust"); } }

	// A ground (ceiling: surface facing down, slabs and front above it) tile whose surface runs from height h0 to h1.
	static GameObject Tile(string name, float h0, float h1, bool ceiling = false)
	{
		mudMat = mudMat ?? Art<Material>("mud");
		GameObject tile = Obj(name, tag: ceiling ? "ceiling" : "ground", layer: Layers.groundLayer);
		tile.Add<GroundTile>(g => { g.startEndHeights = new Vector2(h0, h1); g.length = TileLength; });
		int n = h0 == h1 ? 1 : 20;
		Func<int, float> z = k => TileLength * k / n, y = k => Mathf.Lerp(h0, h1, (float)k / n);
		float side = ceiling ? 1f : -1f;
		GameObject terrain = MeshObj("terrain", tile, Strip(n, k => new Vector3(-TileHalfWidth, y(k), z(k)), k => new Vector3(TileHalfWidth, y(k), z(k))), GroundMat, Layers.groundLayer);
		terrain.Add<MeshCollider>(c => c.enabled = false);
		MeshObj("front", tile, Strip(n, k => new Vector3(TileHalfWidth, y(k), z(k)), k => new Vector3(TileHalfWidth, y(k) + side * FrontDepth, z(k))), CrustMat, Layers.noCollisionLayer, "front");
		GameObject mud = MeshObj("mud", tile, Strip(n, k => new Vector3(TileHalfWidth, y(k) + side * 0.5f, z(k)), k => new Vector3(TileHalfWidth, y(k) + side * 1.5f, z(k))), mudMat);
		mud.Add<MudManager>();
		for (int k = 0; k < n; k++)
		{
			float top = ceiling ? Mathf.Min(y(k), y(k + 1)) : Mathf.Max(y(k), y(k + 1));
			Obj("slab" + k, tile, layer: Layers.groundLayer, pos: new Vector3(0f, top + side * 1.5f, (z(k) + z(k + 1)) * 0.5f), box: new Vector3(2f * TileHalfWidth, 3f, z(k + 1) - z(k)));
		}
		return tile;
	}

	[Prefab("ground_flat")] static GameObject GroundFlat() { return Tile("ground_flat", 0f, 0f); }
	[Prefab("ground_up")] static GameObject GroundUp() { return Tile("ground_up", 0f, 4f); }
	[Prefab("ground_down")] static GameObject GroundDown() { return Tile("ground_down", 4f, 0f); }
	[Prefab("cave_ceiling_start")] static GameObject CaveCeilingStart() { return Tile("cave_ceiling_start", 0f, 0f, true); }
	[Prefab("cave_ceiling")] static GameObject CaveCeiling() { return Tile("cave_ceiling", 0f, 0f, true); }

	// The start: a wall behind the truck, removed by a sensor once the truck has driven off.
	[Prefab("startWithCollider")]
	static GameObject StartWithCollider()
	{
		GameObject tile = Tile("startWithCollider", 0f, 0f);
		GameObject wall = Obj("startCollider", tile, layer: Layers.obstacleLayer, pos: new Vector3(0f, 5f, -0.5f), box: new Vector3(8f, 10f, 1f));
		Obj("startSensor", tile, pos: new Vector3(0f, 5f, 12f), box: new Vector3(8f, 10f, 1f), trigger: true)
			.Add<DeleteItemOnTriggerEnter>(d => d.itemToDelete = wall);
		return tile;
	}

	// The finish: a flat tile with the flag pole at z=10, its trigger catching the truck at any height.
	[Prefab("EndFlag")]
	static GameObject EndFlag()
	{
		GameObject tile = Tile("EndFlag", 0f, 0f);
		GameObject pole = Obj("flagPole", tile, pos: new Vector3(0f, 5f, 10f), scale: new Vector3(0.2f, 10f, 0.2f), mesh: true);
		GameObject cloth = Obj("flag", tile, pos: new Vector3(0f, 0.5f, 10.8f), scale: new Vector3(0.1f, 1f, 1.5f), mesh: true);
		GameObject top = Obj("maxFlagHeight", tile, pos: new Vector3(0f, 9.5f, 10f));
		GameObject finish = Obj("finish", tile, pos: new Vector3(0f, 20f, 10f), box: new Vector3(8f, 40f, 1f), trigger: true);
		FireworkSpawner fireworks = finish.Add<FireworkSpawner>(f => { f.explosions = new[] { Prefab("firework") }; f.range = 4f; });
		finish.Add<Flag>(f => { f.flagT = cloth.transform; f.flagPoleRenderer = pole.renderer; f.fireworkSpawner = fireworks; f.maxFlagHeightTransform = top.transform; });
		return tile;
	}

	[Prefab("cactus"), Prefab("rock"), Prefab("tree"), Prefab("bush"), Prefab("moon_rock")]
	static GameObject Decoration(string name) { return Obj(name, tag: "decoration", mesh: true, scale: new Vector3(1f, 2f, 1f)); }

	// The crystal's light flickers; its glow is kept on fast iOS devices only.
	[Prefab("crystal")]
	static GameObject Crystal()
	{
		GameObject c = Decoration("crystal");
		Obj("crystalLight", c, mesh: true).Add<LightFlicker>();
		Obj("crystalGlow", c, scale: new Vector3(2f, 1f, 0.1f), mesh: true).Add<RemoveOnSlow>();
		return c;
	}

	// Marks where a baby is launched; seen in the level editor only.
	[Prefab("babyMarker")]
	static GameObject BabyMarker()
	{
		GameObject marker = Obj("babyMarker", tag: "babyMarker", mesh: true);
		marker.renderer.enabled = false;
		return marker;
	}

	static GameObject Obstacle(string name, string tag = "obstacle") { return Obj(name, tag: tag, layer: Layers.obstacleLayer); }

	// The crate is a child of the placed piece: entering edit mode puts it back at its local zero.
	[Prefab("TNT")]
	static GameObject Tnt()
	{
		GameObject piece = Obstacle("TNT");
		GameObject tnt = Obj("tnt", piece, layer: Layers.obstacleLayer, mesh: true);
		tnt.Add<BoxCollider>(c => { c.center = new Vector3(0f, 0.5f, 0f); c.size = Vector3.one; });
		tnt.Add<Rigidbody>(r => r.mass = 5f);
		tnt.Add<TNT>(t => { t.explosionPrefab = Prefab("explosion"); t.impactForExplosion = 5f; t.explosionForce = 30000f; t.explosionRadius = 8f; });
		return piece;
	}

	[Prefab("boulder")]
	static GameObject Boulder()
	{
		GameObject boulder = Obstacle("boulder", "obstacleUniformScale");
		boulder.Add<MeshFilter>();
		boulder.Add<MeshRenderer>();
		boulder.Add<BoxCollider>(c => { c.center = new Vector3(0f, 0.6f, 0f); c.size = new Vector3(2f, 1.2f, 2f); });
		return boulder;
	}

	// JumpPlatform and Elevator: a deck level with the ground (obstacle layer) that rises once the truck is over it.
	[Prefab("JumpPlatform"), Prefab("Elevator")]
	static GameObject Lift(string name)
	{
		GameObject lift = Obj(name, tag: "obstacle", box: new Vector3(8f, 6f, 6f), trigger: true);
		lift.GetComponent<BoxCollider>().center = new Vector3(0f, 3f, 3f);
		GameObject deck = Obj(name == "Elevator" ? "elevator" : "platform", lift, layer: Layers.obstacleLayer, pos: new Vector3(0f, -0.3f, 3f), mesh: true, box: new Vector3(8f, 0.6f, 6f));
		if (name == "Elevator") lift.Add<Elevator>(e => { e.elevator = deck.transform; e.speed = 2f; e.heightDelta = 6f; });
		else lift.Add<JumpPlatform>(j => { j.platform = deck.transform; j.speed = 5f; j.heightDelta = 3f; });
		return lift;
	}

	[Prefab("TeeterTotter")]
	static GameObject TeeterTotter()
	{
		GameObject seesaw = Obstacle("TeeterTotter");
		Obj("cubeBOT", seesaw, layer: Layers.obstacleLayer, pos: new Vector3(0f, 0.2f, 0f), mesh: true, box: new Vector3(2f, 0.4f, 0.4f)).Add<Rigidbody>(r => r.isKinematic = true);
		Obj("cubeTOP", seesaw, layer: Layers.obstacleLayer, pos: new Vector3(0f, 0.5f, 0f), rot: new Vector3(353f, 0f, 0f), mesh: true, box: new Vector3(3f, 0.2f, 10f)).Add<Rigidbody>(r => r.mass = 20f);
		seesaw.Add<TeeterTotter>();
		return seesaw;
	}

	// Sand level with the ground that sinks up to 1 (its collider's local y from 4.6 to the floor of 3.6) under the truck.
	[Prefab("Quicksand")]
	static GameObject Quicksand()
	{
		GameObject sand = Obj("Quicksand", tag: "obstacle", box: new Vector3(8f, 4f, 12f), trigger: true);
		sand.GetComponent<BoxCollider>().center = new Vector3(0f, 1.5f, 0f);
		GameObject mound = Obj("quicksandCollider", sand, layer: Layers.obstacleLayer, pos: new Vector3(0f, 4.6f, 0f), mesh: true);
		mound.Add<BoxCollider>(c => { c.center = new Vector3(0f, -5.1f, 0f); c.size = new Vector3(8f, 1f, 12f); });
		sand.Add<Quicksand>(q => { q.quicksandCollider = mound.transform; q.quicksandSpeed = 2f; });
		return sand;
	}

	[Prefab("FenceBreak")]
	static GameObject FenceBreak()
	{
		GameObject fence = Obj("FenceBreak", tag: "obstacle", box: new Vector3(8f, 4f, 1f), trigger: true);
		fence.GetComponent<BoxCollider>().center = new Vector3(0f, 2f, 0f);
		GameObject boards = Obj("fence", fence, layer: Layers.noCollisionLayer, pos: new Vector3(0f, 1f, 0f), scale: new Vector3(8f, 2f, 0.2f), mesh: true, box: Vector3.one);
		Animation anim = boards.Add<Animation>(a => a.clip = Art<AnimationClip>("smash"));
		fence.Add<BorderTriggerAnimation>(b => { b.anim = anim; b.fence = true; });
		fence.Add<BorderThemeManager>();
		return fence;
	}

	// A row of pistons built when the level starts.
	[Prefab("PistonRow")]
	static GameObject PistonRow()
	{
		GameObject row = Obstacle("PistonRow");
		row.Add<PistonBuilder>(p => { p.pistonToSpawn = Prefab("Piston"); p.spacing = 3f; p.numToSpawn = 5; });
		return row;
	}

	[Prefab("Piston")]
	static GameObject Piston()
	{
		GameObject piston = Obj("Piston", layer: Layers.obstacleLayer, mesh: true, box: new Vector3(4f, 4f, 2f));
		piston.Add<Rigidbody>(r => r.isKinematic = true);
		piston.Add<Piston>(p => { p.distanceDownToMove = 4f; p.speed = 5f; });
		return piston;
	}

	[Prefab("powerupRocket"), Prefab("powerupCargoNet"), Prefab("powerupFreezeTime")]
	static GameObject PowerupPickup(string name)
	{
		GameObject pickup = Obj(name, tag: "special", mesh: true, box: new Vector3(2.5f, 2.5f, 2.5f), trigger: true);
		Obj("pick", pickup, layer: Layers.noCollisionLayer, box: new Vector3(2.5f, 2.5f, 2.5f));	// what the editor's clicks hit
		PowerupType type = name == "powerupRocket" ? PowerupType.rocket : name == "powerupCargoNet" ? PowerupType.cargoNetOnly : PowerupType.freezetime;
		pickup.Add<Powerup>(p => p.type = type);
		pickup.Add<RotateMe>(r => { r.y = true; r.speed = 90f; });
		return pickup;
	}

	// What the game level instantiates.
	[Prefab("Baby")]
	static GameObject Baby()
	{
		GameObject baby = Obj("Baby", layer: Layers.immigrantLayer, box: new Vector3(0.6f, 0.6f, 0.6f));
		Obj("simplePlane", baby, layer: Layers.immigrantLayer, mesh: true);
		baby.Add<Rigidbody>(r => r.mass = 0.5f);
		TrailRenderer trail = Obj("rainbowTrail", baby).Add<TrailRenderer>(t => t.enabled = false);
		baby.Add<Baby>(b =>
		{
			b.rainbowTrail = trail;
			b.babyMats = new[] { Art<Material>("baby0"), Art<Material>("baby1") };
			b.snuggleMats = new[] { Art<Material>("snuggleBaby0"), Art<Material>("snuggleBaby1") };
			b.bronyMats = new[] { Art<Material>("bronyBaby0"), Art<Material>("bronyBaby1") };
		});
		baby.Add<BabyIndicator>(i => i.babyIndicator = Prefab("babyIndicator"));
		return baby;
	}

	// DropShip lets it go at x=-3, behind the track: its body sits 3 in front of its pivot.
	[Prefab("droppedImmigrant")]
	static GameObject DroppedImmigrant()
	{
		GameObject imm = Obj("droppedImmigrant", layer: Layers.immigrantLayer, box: new Vector3(0.6f, 0.8f, 0.6f));
		imm.GetComponent<BoxCollider>().center = new Vector3(3f, 0f, 0f);
		Obj("simplePlane", imm, layer: Layers.immigrantLayer, pos: new Vector3(3f, 0f, 0f), mesh: true);
		imm.Add<Rigidbody>();
		imm.Add<Immigrant>();
		return imm;
	}

	// The level theme's backdrop behind the level (seen from +x); it repeats its 80-long tiles along z under the camera.
	[Prefab("background")]
	static GameObject Background()
	{
		GameObject bg = Obj("background", pos: new Vector3(-30f, 10f, 0f));
		bg.Add<RepeatingBackground>(r => r.backgroundPrefab = Prefab("backgroundTile"));
		return bg;
	}

	[Prefab("backgroundTile")]
	static GameObject BackgroundTile() { return Obj("backgroundTile", mesh: true, scale: new Vector3(1f, 40f, 80f)); }

	[Prefab("babyIndicator"), Prefab("babyHUD")]
	static GameObject HudMarker(string name) { return Obj(name, layer: Layers.hudLayer, mesh: true, scale: new Vector3(0.05f, 0.3f, 0.3f)); }

	[Prefab("bonusPlane")]
	static GameObject BonusPlane()
	{
		GameObject plane = Obj("bonusPlane", tag: "bonusPlane", layer: Layers.hudLayer, pos: new Vector3(100f, 1.5f, 1.5f), mesh: true, scale: new Vector3(0.05f, 0.5f, 1.5f));
		plane.Add<Animation>(a => a.clip = Art<AnimationClip>("babyCaught"));
		plane.Add<SetRenderQueue>(q => q.queue = 4000);
		return plane;
	}

	[Prefab("explosion"), Prefab("firework")]
	static GameObject Explosion(string name)
	{
		GameObject boom = Obj(name);
		boom.Add<ParticleEmitter>(e => e.emit = false);
		boom.Add<ParticleRenderer>();
		return boom;
	}

	[Prefab("parachute"), Prefab("dirtItem")]
	static GameObject Prop(string name) { return Obj(name, mesh: true); }

	// The hint that pops up the first time a caught passenger dies in the tutorial.
	[Prefab("tutorialBubble")]
	static GameObject TutorialBubblePrefab()
	{
		GameObject bubble = Obj("tutorialBubble");
		Obj("bubble", bubble, text: "Keep your passengers in the truck!").Add<TutorialBubble>(b =>
		{
			b.bubbleText = b.GetComponent<TextMesh>();
			b.tutString = b.tutStringiOS = b.tutStringBM = b.bubbleText.text;
		});
		return bubble;
	}
}
