// Stand-in for Unity's GUITexture (UnityEngine): a screen-space picture that is not drawn; it holds its values.
namespace UnityEngine
{
	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}
}
