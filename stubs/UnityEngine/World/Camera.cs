// Stand-in for Unity's Camera (UnityEngine): nothing is drawn, but it projects for real with Unity's conventions: it looks
// along +z of its transform, screen and viewport origin at the bottom left, z = distance in front of the camera, the
// screen is Screen.width x Screen.height and the camera covers `rect` of it.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public int cullingMask = -1;
		public Color backgroundColor;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in (Camera[])FindObjectsOfType(typeof(Camera)))
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}
		public float pixelWidth { get { return rect.width * Screen.width; } }
		public float pixelHeight { get { return rect.height * Screen.height; } }
		float aspect { get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; } }

		// Half the view's height at distance z (the camera-space extent that maps to viewport 0..1).
		float HalfHeight(float z) { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Math.PI / 360.0) * z; }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = transform.InverseTransformDirection(position - transform.position);
			float h = HalfHeight(p.z);
			if (h == 0f) return new Vector3(0.5f, 0.5f, p.z);
			return new Vector3(p.x / (h * aspect) * 0.5f + 0.5f, p.y / h * 0.5f + 0.5f, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			var p = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
			return transform.position + transform.TransformDirection(p);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

		// The ray starts on the near clip plane, as Unity's does.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.TransformDirection(new Vector3(0f, 0f, 1f)) : origin - transform.position);
		}
	}
}
