// Stand-in for Unity's engine API (headless): Resources, TextAsset and PlayerPrefs, over plain files
// (Host.ResourcesRoot for the resources, a JSON file at Host.PrefsPath for the prefs).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string m_text;
		public TextAsset(string text) { m_text = text; }
		public string text { get { return m_text; } }
		public override string ToString() { return m_text; }
	}

	public static class Resources
	{
		static readonly string[] s_textExtensions = { ".csv", ".txt", ".json", ".html" };
		internal static readonly Dictionary<string, object> s_loaded = new Dictionary<string, object>();

		/// <summary>The same asset for the same path (until Host.Reset).</summary>
		static T Cached<T>(string key, Func<T> load) where T : class
		{
			object o;
			if (s_loaded.TryGetValue(key, out o)) return (T)o;
			T v = load();
			s_loaded[key] = v;
			return v;
		}

		/// <summary>TextAsset: the file's text (null when there is no file). GameObject, Sprite, ParticleSystem: a blank placeholder.</summary>
		public static T Load<T>(string path) where T : Object
		{
			return Cached(typeof(T).FullName + ":" + path, () => Read<T>(path));
		}

		static T Read<T>(string path) where T : Object
		{
			Type t = typeof(T);
			if (t == typeof(TextAsset))
			{
				foreach (string ext in s_textExtensions)
				{
					string file = Path.Combine(Host.ResourcesRoot, path + ext);
					if (File.Exists(file)) return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
				}
				return null;
			}
			if (t == typeof(Sprite)) return (T)(Object)new Sprite { name = Path.GetFileName(path) };
			// Any path yields a fresh blank object whether or not a prefab exists there, while
			// Unity returns null for a path with nothing at it.
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				GameObject g = new GameObject(Path.GetFileName(path));
				g.placeholders = g.m_blank = g.m_prefab = true;
				return t == typeof(GameObject) ? (T)(Object)g : (T)(Object)g.GetComponent(t);
			}
			return null;
		}

		/// <summary>Sprites: blank ones named after the files of that folder. Components: one per .json file, filled from it.</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			return Cached(typeof(T).FullName + "[]:" + path, () => ReadAll<T>(path));
		}

		static T[] ReadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(Host.ResourcesRoot, path);
			List<T> list = new List<T>();
			if (!Directory.Exists(dir)) return list.ToArray();
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				string n = Path.GetFileNameWithoutExtension(file);
				if (typeof(T) == typeof(Sprite)) list.Add((T)(Object)new Sprite { name = n });
				else if (typeof(Component).IsAssignableFrom(typeof(T)) && file.EndsWith(".json"))
				{
					GameObject g = new GameObject(n);
					g.m_prefab = g.placeholders = true;
					Component c = g.Attach(typeof(T));
					JsonConvert.PopulateObject(File.ReadAllText(file), c, new JsonSerializerSettings { Converters = { new StringEnumConverter() } });
					list.Add((T)(Object)c);
				}
			}
			return list.ToArray();
		}
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> s_data;

		static Dictionary<string, object> Data
		{
			get
			{
				if (s_data == null)
				{
					string path = Host.PrefsPath;
					s_data = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) : null;
					if (s_data == null) s_data = new Dictionary<string, object>();
				}
				return s_data;
			}
		}

		/// <summary>
		/// Every set rewrites the whole prefs file at once, while Unity keeps changes in memory
		/// until Save or quit.
		/// </summary>
		static void Set(string key, object value) { Data[key] = value; Save(); }

		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value); }

		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return Data.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			object v;
			return Data.TryGetValue(key, out v) && (v is double || v is float) ? Convert.ToSingle(v) : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Data.TryGetValue(key, out v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;
		}

		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static void DeleteAll() { Data.Clear(); Save(); }

		public static void Save()
		{
			string path = Path.GetFullPath(Host.PrefsPath);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonConvert.SerializeObject(Data, Formatting.Indented));
		}
	}
}
