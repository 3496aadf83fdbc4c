// Stand-in for Unity's Material, Shader, Texture and Texture2D (UnityEngine): value holders, nothing is drawn;
// a `new` texture is a blank 64x64 placeholder.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		internal object owner;	// the renderer whose own copy this is
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;

		public Material() { }
		public Material(Material source)
		{
			name = source.name; color = source.color; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale; shader = source.shader; renderQueue = source.renderQueue;
		}

		/// <summary>
		/// True only for _Color and _MainTex, whatever the shader; Unity asks the material's
		/// shader.
		/// </summary>
		public bool HasProperty(string propertyName) { return propertyName == "_Color" || propertyName == "_MainTex"; }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		/// <summary>
		/// Any name gives a cached shader here; Unity returns null for a name it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s)) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Texture : Object
	{
		public int width { get; set; } = 64;
		public int height { get; set; } = 64;
	}

	public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= width || y >= height) return;
			if (pixels == null) pixels = new Color[width * height];
			pixels[y * width + x] = color;
		}

		public void Apply() { }
	}
}
