// Helpers for the scene and prefab tables (`using static Builder;`), one line an object:
//   var car = Obj("Car", tag: "Player", layer: 8, pos: new Vector3(0, 1, 0), box: new Vector3(2, 1, 4));
//   car.Add<JControlledCar>(c => { c.maxSpeed = 10; });
// Inside a scene or prefab builder, Awake waits until the builder returns, so it sees the values set here.
using System;
using UnityEngine;

public static class Builder
{
	// A new object; pos, rot (Euler degrees) and scale are local to the parent. mesh adds a MeshFilter and a
	// MeshRenderer, text a MeshRenderer and a TextMesh, box a BoxCollider of that size (trigger sets isTrigger).
	public static GameObject Obj(string name, GameObject parent = null, string tag = null, int layer = 0,
		Vector3? pos = null, Vector3? rot = null, Vector3? scale = null, bool active = true,
		Vector3? box = null, bool trigger = false, bool mesh = false, string text = null)
	{
		var go = new GameObject(name);
		if (tag != null) go.tag = tag;
		go.layer = layer;
		Transform t = go.transform;
		if (parent != null) t.parent = parent.transform;
		t.localPosition = pos ?? Vector3.zero;
		t.localEulerAngles = rot ?? Vector3.zero;
		t.localScale = scale ?? Vector3.one;
		if (mesh) go.Add<MeshFilter>();
		if (mesh || text != null) go.Add<MeshRenderer>();
		if (text != null) go.Add<TextMesh>(m => m.text = text);
		if (box.HasValue) go.Add<BoxCollider>(c => { c.size = box.Value; c.isTrigger = trigger; });
		if (!active) go.SetActive(false);
		return go;
	}

	// Adds a component (and those it requires), sets its inspector values, then gives every art field left unset a
	// blank placeholder (an array of art gets one).
	public static T Add<T>(this GameObject go, Action<T> init = null) where T : Component
	{
		T c = (T)Add(go, typeof(T));
		if (init != null) init(c);
		Engine.FillArt(c);
		return c;
	}

	static Component Add(GameObject go, Type type)
	{
		foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			if (r.m_Type0 != null && !r.m_Type0.IsAbstract && go.GetComponent(r.m_Type0) == null) Engine.FillArt(Add(go, r.m_Type0));
		return go.AddComponent(type);
	}

	// The template of a prefab from the tables (for inspector fields that name a prefab).
	public static GameObject Prefab(string name) { return Prefabs.Get(name); }
}
