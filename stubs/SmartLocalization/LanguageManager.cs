// Stand-in for Smart Localization's SmartLocalization.LanguageManager: the texts of the current
// language, read from the flat JSON object (key -> text) in Resources "Localization/<language>"
// (src/Resources/Localization/<language>.json). The default language is "zh-TW".
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
	public class LanguageManager : MonoBehaviour
	{
		string m_language = "zh-TW";
		Dictionary<string, string> m_texts;

		public string language { get { return m_language; } }

		/// <summary>Switches the language; its file is read on the next lookup.</summary>
		public void ChangeLanguage(string languageName)
		{
			m_language = languageName;
			m_texts = null;
		}

		/// <summary>The text for the key in the current language, or null when the key is missing.</summary>
		public string GetTextValue(string key)
		{
			if (m_texts == null) Load();
			string text;
			return key != null && m_texts.TryGetValue(key, out text) ? text : null;
		}

		void Load()
		{
			m_texts = new Dictionary<string, string>();
			var asset = Resources.Load<TextAsset>("Localization/" + m_language);
			if (asset == null) return;
			var json = new JSONObject(asset.text);
			for (int i = 0; i < json.keys.Count; i++)
				m_texts[json.keys[i]] = json.list[i].str ?? json.list[i].ToString();
		}
	}
}
