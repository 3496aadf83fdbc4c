/*
 * Serializable data for one level type's look: background and cloud prefabs to spawn, plus sky,
 * ground and crust textures with their offsets, scales and sky colour.
 */
using UnityEngine;

[System.Serializable]
public class LevelTheme {
	public LevelObject.LevelTypes levelType;

	public GameObject backgroundPrefab;
	public GameObject cloudsPrefab;

	public Texture2D skyTexture;
	public Vector2 skyTextureOffset;
	public Vector2 skyTextureScale;
	public Color skyColor;
	public bool doSkyTint;
	public Texture2D groundTexture;
	public Texture2D crustTexture;
	public Vector2 groundTextureScale;
	public Vector2 crustTextureScale;
}
