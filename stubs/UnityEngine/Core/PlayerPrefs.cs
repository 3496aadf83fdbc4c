// Stand-in for Unity's PlayerPrefs (UnityEngine): kept in PlayerPrefs.json in the data folder (Engine.DataFolder,
// GAME_DATA_DIR), written on every Set so that a later run keeps the values; read again by Engine.Reset.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		sealed class Store
		{
			public SortedDictionary<string, int> ints { get; set; } = new SortedDictionary<string, int>();
			public SortedDictionary<string, float> floats { get; set; } = new SortedDictionary<string, float>();
			public SortedDictionary<string, string> strings { get; set; } = new SortedDictionary<string, string>();
		}

		static Store store = new Store();
		static string FilePath { get { return Path.Combine(Engine.DataFolder, "PlayerPrefs.json"); } }

		internal static void Load()
		{
			store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
		}

		static void Write()
		{
			Directory.CreateDirectory(Engine.DataFolder);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
		}

		static void Remove(string key) { store.ints.Remove(key); store.floats.Remove(key); store.strings.Remove(key); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return store.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { return store.floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return store.strings.TryGetValue(key, out string v) ? v : defaultValue; }

		/// <summary>
		/// Unity keeps set values in memory and writes them to disk only on PlayerPrefs.Save or
		/// when the application quits, but here each Set call rewrites the whole file at once.
		/// </summary>
		public static void SetInt(string key, int value) { Remove(key); store.ints[key] = value; Write(); }
		public static void SetFloat(string key, float value) { Remove(key); store.floats[key] = value; Write(); }
		public static void SetString(string key, string value) { Remove(key); store.strings[key] = value ?? ""; Write(); }
	}
}
