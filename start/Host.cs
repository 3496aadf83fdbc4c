// The host: boots a scene through the tables (Scenes, Prefabs) and plays the player's part. Usable in-process by tests:
//   var host = Host.Boot("Loader"); host.Exec("wait 3"); string seen = host.Exec("look");
// Commands (one a line): look | click NAME|X,Y | drag NAME|X,Y DX DY | scroll DY | gui TEXT | type TEXT |
// key KEY[+KEY] [SECONDS] | axis NAME VALUE [SECONDS] | wait SECONDS | quit. Every command but look and quit runs frames;
// Exec returns what the command printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public class Host
{
	public const int SettleFrames = 3;

	// A fresh world (Engine.Reset, the game's statics back to their first values), then the scene.
	public static Host Boot(string scene = "Loader")
	{
		Engine.Reset();
		GameStatics.Restore();
		Engine.SceneNames = new List<string>(Scenes.Order);
		Engine.SceneBuilder = Scenes.Build;
		Engine.PrefabLoader = Prefabs.Get;
		Engine.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		Prefabs.Clear();
		Engine.Boot(scene);
		return new Host();
	}

	public void RunFrames(int n)
	{
		for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Frame();
	}

	public string Exec(string commandLine)
	{
		var output = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(output);
		try { Run(commandLine.Trim()); }
		catch (Exception e) { Console.WriteLine("error: " + e.Message); }
		finally { Console.SetOut(old); }
		return output.ToString();
	}

	static int Frames(string seconds) { return (int)Math.Round(float.Parse(seconds, CultureInfo.InvariantCulture) * 60f); }

	void Run(string line)
	{
		string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		string rest = line.Substring(words[0].Length).Trim();
		switch (words[0].ToLowerInvariant())
		{
			case "look": Look(); break;
			case "click": Click(rest); break;
			case "drag": Drag(string.Join(" ", words, 1, words.Length - 3), words[words.Length - 2], words[words.Length - 1]); break;
			case "scroll": Input.SetScroll(new Vector2(0f, float.Parse(rest, CultureInfo.InvariantCulture))); RunFrames(SettleFrames); break;
			case "gui": GUI.Click(rest); RunFrames(SettleFrames); break;
			case "type": Input.TypeText(rest); RunFrames(SettleFrames); break;
			case "wait": RunFrames(Frames(rest)); break;
			case "quit": Engine.QuitRequested = true; break;
			case "key":
				// A KeyCode (any case), else a named button (Input.GetButton), or several held together (LeftShift+D); held
				// SECONDS, else one frame.
				int hold = words.Length > 2 ? Math.Max(1, Frames(words[2])) : 1;
				foreach (string k in words[1].Split('+')) Press(k, true);
				RunFrames(hold);
				foreach (string k in words[1].Split('+')) Press(k, false);
				RunFrames(SettleFrames);
				break;
			case "axis":
				// Held SECONDS then back to 0; without SECONDS it stays until the next axis command.
				Input.SetAxis(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
				if (words.Length > 3) { RunFrames(Frames(words[3])); Input.SetAxis(words[1], 0f); }
				RunFrames(SettleFrames);
				break;
			default: Console.WriteLine("unknown command: " + words[0]); break;
		}
	}

	static void Press(string name, bool down)
	{
		if (Enum.TryParse(name, true, out KeyCode key)) Input.SetKey(key, down); else Input.SetButton(name, down);
	}

	// What the player sees: the scene, the menu screen, visible 3-D texts and buttons, the last frame's OnGUI controls,
	// open dialogs.
	void Look()
	{
		Console.WriteLine("scene: " + Application.loadedLevelName);
		if (GUIController.sharedInstance != null) Console.WriteLine("screen: " + GUIController.sharedInstance.currentScreenName);
		var texts = new List<KeyValuePair<Vector3, string>>();
		foreach (TextMesh tm in (TextMesh[])Object.FindObjectsOfType(typeof(TextMesh)))
		{
			Camera cam = Seeing(tm.gameObject, out Vector3 at);
			if (cam != null && !string.IsNullOrEmpty(tm.text)) texts.Add(new KeyValuePair<Vector3, string>(at, tm.text.Replace("\n", " / ")));
		}
		foreach (var t in texts.OrderByDescending(t => Math.Round(t.Key.y)).ThenBy(t => t.Key.x)) Console.WriteLine("text: " + t.Value);
		var actions = new List<string>();
		foreach (Button b in (Button[])Object.FindObjectsOfType(typeof(Button)))
			if (b.buttonEnabled && !string.IsNullOrEmpty(b.action) && Seeing(b.gameObject, out _) != null && !actions.Contains(b.action)) actions.Add(b.action);
		if (actions.Count > 0) Console.WriteLine("buttons: " + string.Join(", ", actions));
		foreach (string line in GUI.Recorded) Console.WriteLine(line);
		var d = Object.FindObjectOfType(typeof(GUIDialogs)) as GUIDialogs;
		if (d != null)
		{
			var open = new[] { ("modal", d.ShowModalDialog), ("url", d.ShowURLDialog), ("submit", d.ShowSubmitDialog), ("search", d.ShowSearchDialog),
				("progress", d.ShowProgressDialog), ("level style", d.ShowLevelStyleDialog), ("username", d.ShowUsernameSelectionDialog), ("reset", d.ShowResetDialog) };
			foreach (var (name, shown) in open) if (shown) Console.WriteLine("dialog: " + name);
		}
	}

	// Points the mouse at a Button (by its action) or an object (by name or path) through the camera that sees it, or at
	// the screen point "X,Y", and presses and releases the left button there.
	void Click(string name)
	{
		if (!Aim(name, out Vector3 screen)) return;
		Input.SetMousePosition(screen);
		RunFrames(1);
		Input.SetMouseButton(0, true);
		RunFrames(2);
		Input.SetMouseButton(0, false);
		RunFrames(SettleFrames);
		Console.WriteLine("clicked " + name);
	}

	// Presses the left button over NAME (as click finds it, or the screen point "X,Y"), moves the mouse DX, DY pixels in
	// 10 frames and releases it there.
	void Drag(string name, string dx, string dy)
	{
		if (!Aim(name, out Vector3 from)) return;
		var by = new Vector3(float.Parse(dx, CultureInfo.InvariantCulture), float.Parse(dy, CultureInfo.InvariantCulture), 0f);
		Input.SetMousePosition(from);
		RunFrames(1);
		Input.SetMouseButton(0, true);
		for (int i = 1; i <= 10; i++) { RunFrames(1); Input.SetMousePosition(from + by * (i / 10f)); }
		RunFrames(1);
		Input.SetMouseButton(0, false);
		RunFrames(SettleFrames);
		Console.WriteLine("dragged " + name);
	}

	// The screen point "X,Y", or that of a Button (by its action) or an object (by name or path) through the camera that
	// sees it.
	bool Aim(string name, out Vector3 screen)
	{
		string[] xy = name.Split(',');
		screen = Vector3.zero;
		if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out screen.x)
			&& float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out screen.y)) return true;
		GameObject target = null;
		foreach (Button b in (Button[])Object.FindObjectsOfType(typeof(Button)))
			if (b.action == name && (target == null || Seeing(target, out _) == null)) target = b.gameObject;
		if (target == null) target = GameObject.Find(name);
		if (target == null) { Console.WriteLine("no such object: " + name); return false; }
		if (Seeing(target, out screen) == null) { Console.WriteLine("not on screen: " + name); return false; }
		screen.z = 0f;
		return true;
	}

	// The camera that shows the object (its collider's, else its renderer's centre, else its position; a camera whose
	// ray hits the object's collider first), and the screen point.
	static Camera Seeing(GameObject go, out Vector3 screen)
	{
		screen = Vector3.zero;
		if (!go.activeInHierarchy) return null;
		Renderer r = go.renderer;
		if (r != null && !r.enabled) return null;
		Collider col = go.collider;
		Vector3 point = col != null ? col.bounds.center : r != null ? r.bounds.center : go.transform.position;
		Camera found = null;
		foreach (Camera cam in (Camera[])Object.FindObjectsOfType(typeof(Camera)))
		{
			if (!cam.enabled || (cam.cullingMask & (1 << go.layer)) == 0) continue;
			Vector3 v = cam.WorldToViewportPoint(point);
			if (v.z <= 0f || v.x < 0f || v.x > 1f || v.y < 0f || v.y > 1f) continue;
			Vector3 s = cam.WorldToScreenPoint(point);
			if (col != null && Physics.Raycast(cam.ScreenPointToRay(s), out RaycastHit hit) && hit.collider == col) { screen = s; return cam; }
			if (found == null) { found = cam; screen = s; }
		}
		return found;
	}

	// The static fields of the game and SDK stand-ins go back to the values they had at the first boot, so that each
	// boot starts as a fresh run (readonly ones are kept; collections that started empty are emptied).
	static class GameStatics
	{
		static List<(FieldInfo field, object value, bool wasEmpty)> first;

		public static void Restore()
		{
			if (first == null) { Snapshot(); return; }
			foreach (var (f, v, wasEmpty) in first)
			{
				if (!f.IsInitOnly) f.SetValue(null, v);
				if (wasEmpty && v != null) v.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(v, null);
			}
		}

		static void Snapshot()
		{
			first = new List<(FieldInfo, object, bool)>();
			var assemblies = new List<Assembly> { typeof(GUIController).Assembly };
			try { assemblies.Add(Assembly.Load(new AssemblyName("Plugins"))); } catch (Exception) { }
			foreach (Assembly asm in assemblies)
				foreach (Type t in asm.GetTypes())
				{
					if (t.ContainsGenericParameters) continue;
					try { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle); } catch (Exception) { continue; }
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsLiteral) continue;
						object v = f.GetValue(null);
						bool empty = v is ICollection c ? c.Count == 0 : v != null && v.GetType().GetProperty("Count")?.GetValue(v) is int n && n == 0;
						if (!f.IsInitOnly || empty) first.Add((f, v, empty && !(v is Array)));
					}
				}
		}
	}
}
