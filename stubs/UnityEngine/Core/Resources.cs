// Stand-in for Unity's Resources and TextAsset (UnityEngine): a TextAsset is read from Engine.ResourcesFolder (the copy of
// src/Resources; the path has no extension), a GameObject is a template from the host's prefab table
// (Engine.PrefabLoader), any other art type is a blank placeholder.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			if (type == typeof(GameObject)) return Engine.PrefabLoader?.Invoke(path);
			if (type == typeof(TextAsset))
			{
				string file = FindFile(path);
				return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			}
			if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract || typeof(Component).IsAssignableFrom(type)) return null;
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = Path.GetFileName(path);
			return o;
		}

		// path.* under the resources folder; an exact-case name first.
		static string FindFile(string path)
		{
			string dir = Path.Combine(Engine.ResourcesFolder, Path.GetDirectoryName(path) ?? "");
			string name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			string loose = null;
			foreach (string f in Directory.GetFiles(dir))
			{
				string n = Path.GetFileNameWithoutExtension(f);
				if (n == name) return f;
				if (loose == null && string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) loose = f;
			}
			return loose;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data = new byte[0];

		public TextAsset() { }
		internal TextAsset(byte[] data) { this.data = data; }

		public string text { get { using (var r = new StreamReader(new MemoryStream(data), Encoding.UTF8, true)) return r.ReadToEnd(); } }
		public byte[] bytes { get { return data; } }
	}
}
