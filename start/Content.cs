// The start's game content: the engine would load the assets from the scene's database, which is not
// in the project. Fills the game database with them from Resources/Content/<file>.json, each an array
// of assets {"type", "name", "guid", "tags", ...public fields}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Boot
{
	public static class Content
	{
		static readonly string[] files = { "spells", "products", "charts", "heroes", "opponents", "villages" };

		public static void Load(GameDatabaseModel p_db)
		{
			if (p_db.assets == null) p_db.assets = new List<MagitechElement>();
			var byGuid = new Dictionary<string, MagitechElement>();
			var fields = new List<KeyValuePair<MagitechElement, JObject>>();
			Assembly game = typeof(MagitechElement).Assembly;

			// First pass: one GameObject per asset with its component and tags, so references resolve.
			foreach (string file in files)
			{
				foreach (JObject item in JArray.Parse(Resources.Load<TextAsset>("Content/" + file).text))
				{
					Type type = game.GetType((string)item["type"], true);
					var go = new GameObject((string)item["name"]);
					go.transform.SetParent(p_db.transform);
					var element = (MagitechElement)go.AddComponent(type);
					StringTag tag = go.AddComponent<StringTag>();
					tag.tagList.AddRange(item["tags"].Select(t => (string)t));
					element.name = (string)item["name"];
					element.guid = (string)item["guid"];
					byGuid[element.guid] = element;
					p_db.assets.Add(element);
					var rest = (JObject)item.DeepClone();
					rest.Remove("type");
					rest.Remove("tags");
					fields.Add(new KeyValuePair<MagitechElement, JObject>(element, rest));
				}
			}

			// Second pass: public fields, with engine objects named by guid (assets) or path (sprites).
			var serializer = new JsonSerializer {
				ContractResolver = new FieldResolver(),
				ObjectCreationHandling = ObjectCreationHandling.Replace
			};
			serializer.Converters.Add(new ObjectConverter(byGuid));
			foreach (var pair in fields)
			{
				using (JsonReader reader = pair.Value.CreateReader())
					serializer.Populate(reader, pair.Key);
			}
		}

		/// <summary>Public instance fields only, as Unity serializes them.</summary>
		class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type p_type)
			{
				return p_type.GetFields(BindingFlags.Public | BindingFlags.Instance)
					.GroupBy(f => f.Name).Select(g => (MemberInfo)g.First()).ToList();
			}
		}

		/// <summary>A string names another asset by guid, or a sprite/prefab by its Resources path.</summary>
		class ObjectConverter : JsonConverter
		{
			Dictionary<string, MagitechElement> m_byGuid;

			public ObjectConverter(Dictionary<string, MagitechElement> p_byGuid) { m_byGuid = p_byGuid; }

			public override bool CanConvert(Type p_type) { return typeof(UnityEngine.Object).IsAssignableFrom(p_type); }

			public override bool CanWrite { get { return false; } }

			public override object ReadJson(JsonReader p_reader, Type p_type, object p_existing, JsonSerializer p_serializer)
			{
				string key = p_reader.TokenType == JsonToken.String ? (string)p_reader.Value : null;
				if (key == null) { p_reader.Skip(); return null; }
				if (typeof(MagitechElement).IsAssignableFrom(p_type))
				{
					MagitechElement element;
					return m_byGuid.TryGetValue(key, out element) && p_type.IsInstanceOfType(element) ? element : null;
				}
				if (p_type == typeof(Sprite)) return Resources.Load<Sprite>(key);
				if (p_type == typeof(GameObject)) return Resources.Load<GameObject>(key);
				return null;
			}

			public override void WriteJson(JsonWriter p_writer, object p_value, JsonSerializer p_serializer)
			{
				throw new NotSupportedException();
			}
		}
	}
}
