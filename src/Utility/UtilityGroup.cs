using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Utility
{
	/// <summary>
	/// Shared helpers for building UI lists, rounding chart axes, random draws and saved text.
	/// </summary>
	public static class UtilityGroup
	{
		/// <summary>
		/// Children are detached before they are destroyed, so the parent is empty at once and new
		/// children start again from index 0 in the same frame.
		/// </summary>
		public static void ClearChildObject(this Transform parent)
		{
			for (int i = parent.childCount - 1; i >= 0; i--)
			{
				Transform child = parent.GetChild(i);
				child.SetParent(null);
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}

		/// <summary>
		/// Reparenting keeps the world scale, so the local scale is set back to one.
		/// </summary>
		public static GameObject CreateObjectToParent(this Transform parent, GameObject prefab)
		{
			GameObject item = UnityEngine.Object.Instantiate<GameObject>(prefab);
			item.transform.SetParent(parent);
			item.transform.localScale = Vector3.one;
			return item;
		}

		/// <summary>
		/// A button shows it is selected with its "background" image, as the spell modal's first
		/// action button does; every other button of the group is turned off.
		/// </summary>
		public static void HightLight(this Button target, Transform group)
		{
			foreach (Transform child in group)
			{
				child.Find("background").GetComponent<Image>().enabled = child == target.transform;
			}
		}

		/// <summary>
		/// Searches the whole tree below parent, inactive objects included, before asking the parent
		/// itself by name.
		/// </summary>
		public static GameObject FindObject(this GameObject parent, string name)
		{
			Transform found = FindInTree(parent.transform, name);
			if (!found)
				found = parent.transform.Find(name);
			return found ? found.gameObject : null;
		}

		static Transform FindInTree(Transform p_parent, string p_name)
		{
			for (int i = 0; i < p_parent.childCount; i++)
			{
				Transform child = p_parent.GetChild(i);
				if (child.name == p_name)
					return child;
				Transform deeper = FindInTree(child, p_name);
				if (deeper)
					return deeper;
			}
			return null;
		}

		/// <summary>
		/// Returns null when no sprite of the sheet has that name.
		/// </summary>
		public static Sprite LoadSpriteFromMulti(Sprite[] sprites, string name)
		{
			if (sprites == null)
				return null;
			foreach (Sprite sprite in sprites)
			{
				if (sprite && sprite.name == name)
					return sprite;
			}
			return null;
		}

		public static IEnumerator AnimDelay(float waitTime, Action callback)
		{
			yield return new WaitForSeconds(waitTime);
			callback();
		}

		public static string Base64Encode(string plainText)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
		}

		public static string Base64Decode(string base64Text)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(base64Text));
		}

		public static T ParseEnum<T>(string value)
		{
			return (T)Enum.Parse(typeof(T), value);
		}

		/// <summary>
		/// True with the given probability, e.g. 0.25 about one time in four; 0 never, 1 always.
		/// </summary>
		public static bool PercentageGame(float probability)
		{
			return UnityEngine.Random.Range(0, 10000) < probability * 10000;
		}

		/// <summary>
		/// Picks one item with weights in percent, e.g. weights 70 and 30 pick the first item 70
		/// times in 100. A draw past the summed weights falls to the last item.
		/// </summary>
		public static T PercentageTurntable<T>(T[] items, int[] weights)
		{
			int total = 0;
			for (int i = 0; i < weights.Length && i < items.Length; i++)
				total += weights[i];
			int draw = UnityEngine.Random.Range(0, Math.Max(total, 100));
			for (int i = 0; i < weights.Length && i < items.Length; i++)
			{
				if (draw < weights[i])
					return items[i];
				draw -= weights[i];
			}
			return items[items.Length - 1];
		}

		/// <summary>
		/// Rounds up to the next 1, 2 or 5 times a power of ten, e.g. 8 gives 10, 13 gives 20 and
		/// 87 gives 100. Anything below 2 gives 1, so an axis step is never 0.
		/// </summary>
		public static int RoundUp(int value)
		{
			if (value <= 1)
				return 1;
			int power = 1;
			while (true)
			{
				if (value <= power)
					return power;
				if (value <= power * 2)
					return power * 2;
				if (value <= power * 5)
					return power * 5;
				power *= 10;
			}
		}

		/// <summary>
		/// Rounds down to 1, 2 or 5 times a power of ten, e.g. 87 gives 50; a negative value goes
		/// down in the same steps, e.g. -37 gives -50.
		/// </summary>
		public static int RoundDown(int value)
		{
			if (value < 0)
				return -RoundUp(-value);
			if (value < 1)
				return 0;
			int power = 1;
			while (power * 10 <= value)
				power *= 10;
			if (value >= power * 5)
				return power * 5;
			if (value >= power * 2)
				return power * 2;
			return power;
		}

		/// <summary>
		/// Rounds up to a multiple of 100, at least 100, e.g. 120 gives 200.
		/// </summary>
		public static int RoundHundredUp(int value)
		{
			return Math.Max(100, (value + 99) / 100 * 100);
		}
	}
}
