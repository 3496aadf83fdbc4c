// Prefabs that the level select's inspector fields name: the leaderboard and achievement boards (ten rows, paging and
// close buttons; they park under LevelSelect off screen and slide in) and the two tutorials (owl, arrow, darkening
// overlay with a 12-vertex hole mesh, steps of text sections that a click advances).
using UnityEngine;
using static Builder;

public static partial class Prefabs
{
	[Prefab("LeaderboardDisplay")]
	[Prefab("AchievementDisplay")]
	static GameObject Board(string name)
	{
		// Both [Prefab] names lead here. The name received picks achievement mode, and with it the
		// header, button actions and icons.
		bool achievements = name == "AchievementDisplay";
		GameObject root = Obj(name);
		var display = root.Add<SteamLeaderboardDisplay>(d =>
		{
			d.UseAchievementMode = achievements;
			// The board waits 20 units up and slides down to y 0.5 in 0.5 seconds; z stays at -1
			// throughout.
			d.onScreenLocalPosition = new Vector3(0f, 0.5f, -1f);
			d.offScreenLocalPosition = new Vector3(0f, 20f, -1f);
			d.slideTime = 0.5f;
			d.nameHeader = LsText("NameHeader", root, -2f, 3.5f, achievements ? "Achievement" : "Name");
			d.nextButton = LsButton(achievements ? "nextAchievements" : "next10", root, 3f, -3.3f, 1.6f, 0.5f, "Next");
			d.previousButton = LsButton(achievements ? "prevAchievements" : "previous10", root, -3f, -3.3f, 1.6f, 0.5f, "Previous");
			// The close button is not stored; it only carries the action that matches the mode.
			LsButton(achievements ? "closeAchievementDisplay" : "closeLeaderboardDisplay", root, 4.5f, 3.5f, 1f, 0.5f, "Close");
			// The fade plane (16 × 12) sits behind the rows at z 0.5 and starts hidden.
			d.fadePlane = Obj("BoardFade", root, pos: new Vector3(0f, 0f, 0.5f), scale: new Vector3(16f, 12f, 0.1f), mesh: true);
			d.fadePlane.renderer.enabled = false;
			// Ten rows step 0.6 down from y 2.8, so row 9 is at -2.6, above the paging buttons at
			// -3.3. Icons are added only in achievement mode.
			for (int i = 0; i < 10; i++)
			{
				d.nameTexts.Add(LsText("Name" + i, root, -2f, 2.8f - 0.6f * i));
				d.timeTexts.Add(LsText("Time" + i, root, 2f, 2.8f - 0.6f * i));
				if (achievements) d.achievementIcons.Add(Obj("Icon" + i, root, pos: new Vector3(-4f, 2.8f - 0.6f * i, 0f), scale: new Vector3(0.5f, 0.5f, 0.1f), mesh: true));
			}
		});
		return root;
	}

	[Prefab("LevelSelectTutorial")]
	[Prefab("LevelPortalTutorial")]
	static GameObject Tutorial(string name)
	{
		bool portal = name == "LevelPortalTutorial";
		GameObject root = Obj(name);

		// The overlay is scaled 20 × 13, so the outer corners (±0.75, ±0.5) span 30 × 13.
		GameObject overlayGO = Obj("Overlay", root, scale: new Vector3(20f, 13f, 1f), mesh: true);
		var verts = new Vector3[12];
		// i % 2 picks x = ±0.75, and (i / 2) % 2 picks y = ±0.5. Vertices 0–3 are full size, and
		// 4–11 are scaled by 0.1 and list the small corners twice. For example, i = 5 gives
		// (0.075, -0.05).
		for (int i = 0; i < 12; i++) verts[i] = new Vector3(i % 2 == 0 ? -0.75f : 0.75f, (i / 2) % 2 == 0 ? -0.5f : 0.5f, 0f) * (i < 4 ? 1f : 0.1f);
		var mesh = new Mesh { vertices = verts };
		mesh.RecalculateBounds();
		overlayGO.GetComponent<MeshFilter>().sharedMesh = mesh;
		// Two materials are named for the outside and the hole; highlightMaterialIndex 1 points at
		// the second.
		overlayGO.renderer.sharedMaterials = new[] { new Material { name = "overlayOutside" }, new Material { name = "overlayHole" } };
		var overlay = overlayGO.Add<LevelSelect_Overlay>(o => { o.highlightMaterials = new Material[4]; o.highlightMaterialIndex = 1; });

		GameObject owl = Obj("Owlbert", root, pos: new Vector3(-5.5f, -2.5f, -0.1f), mesh: true);
		owl.renderer.enabled = false;
		GameObject arrow = Obj("Arrow", root, pos: new Vector3(0f, 0f, -0.1f), scale: new Vector3(0.5f, 0.5f, 0.1f), mesh: true);
		arrow.renderer.enabled = false;
		// One pop-in clip (0.5 s) is shared by every step.
		var popIn = new AnimationClip { name = "owlbertPopIn", length = 0.5f };

		// n numbers each section's objects: TutorialText1, ArrowTarget1, HighlightArea1, and so
		// on.
		int n = 0;
		// Each section: text shown in turn (hidden until its step), where the arrow points, the area the hole frames.
		LevelSelect_TutorialStepSection Section(string text, float x, float y, HighlightType highlight, bool scroll)
		{
			n++;
			// Every section's text sits in the same spot, below and to the right of Owlbert.
			GameObject textGO = Obj("TutorialText" + n, root, pos: new Vector3(-2f, -2.5f, -0.2f), text: text);
			textGO.renderer.enabled = false;
			return new LevelSelect_TutorialStepSection
			{
				textMesh = textGO.GetComponent<TextMesh>(), textDelay = 4f, showArrow = true,
				arrowT = Obj("ArrowTarget" + n, root, pos: new Vector3(x, y + 1f, -0.1f), rot: new Vector3(0f, 0f, -90f)).transform,
				highlightType = highlight, scrollLevelList = scroll,
				colliderForBounds = Obj("HighlightArea" + n, root, pos: new Vector3(x, y, 0f)).Add<BoxCollider>(c => c.size = new Vector3(3f, 1.5f, 0.1f)),
			};
		}
		LevelSelect_TutorialStep Step(params LevelSelect_TutorialStepSection[] sections)
		{
			return new LevelSelect_TutorialStep { owlbertPopIn = popIn, sections = sections };
		}

		// Portal: two steps, one section each. Level select: the second step has two sections, and
		// only the first of those scrolls the list.
		LevelSelect_TutorialStep[] steps = portal
			? new[]
			{
				Step(Section("Welcome to the community! Play levels that other players built.", -4f, 3f, HighlightType.RoundedRect, false)),
				Step(Section("Levels you played are saved here; search by level or author name.", -4f, 0f, HighlightType.InnerOutline, false)),
			}
			: new[]
			{
				Step(Section("Well done! Every level you finish earns medals.", 3.5f, -1f, HighlightType.RoundedRect, false)),
				Step(Section("Scroll the list to pick your next level.", -4f, 0.3f, HighlightType.RoundedRect, true),
					Section("Medals unlock new groups of levels.", -5f, -3.8f, HighlightType.Circle, false)),
			};
		// Only the level-select tutorial gets thumbs, with one placed over the list.
		if (!portal) { root.Add<TutorialThumbs>(); Obj("Thumb", root, pos: new Vector3(-4f, 0.3f, -0.1f)).Add<TutorialThumb>(); }
		// Both tutorial components get the same wiring; the Animation is added to Owlbert inside
		// the init.
		if (portal) root.Add<LevelPortal_Tutorial>(t => { t.overlay = overlay; t.tutorialSteps = steps; t.owlbertParentT = owl.transform; t.owlbertRenderer = owl.renderer; t.owlbertAnimation = owl.Add<Animation>(); t.arrowRenderer = arrow.renderer; });
		else root.Add<LevelSelect_Tutorial>(t => { t.overlay = overlay; t.tutorialSteps = steps; t.owlbertParentT = owl.transform; t.owlbertRenderer = owl.renderer; t.owlbertAnimation = owl.Add<Animation>(); t.arrowRenderer = arrow.renderer; });
		return root;
	}
}
