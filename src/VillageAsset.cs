/*
 * Configuration for one village level: villager groups, offered products, round count, rule flags,
 * crystal ball charts, events, UI art, starting resources, star thresholds and preset willingness
 * to pay for each round. Helpers look up a crystal ball setting by chart, total the villagers
 * across groups and parse the preset values. Nested serializable classes describe demand rows,
 * villager groups, events and customers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;

[Serializable]
public class VillageAsset : MagitechElement
{
	#region Setting Parameter

	public List<Segment> segments;
	public List<MagitechAsset> availableProduct;

	public string concept;
	public string playerDialogue;
	public string competitorDialogue;
	public int maxRound;
	public string[] allowPresetProduct;
	public bool allowSpell;
	public bool allowRecruitment;

	public float purchaseProbability;
	public List<ChartAsset> crystalSettings = new List<ChartAsset>();
	public List<Event> eventSettings = new List<Event>();
	public string unlockAsset;

	#endregion

	#region UI Setting Parameter

	public string description;
	public string map;
	public Sprite mapBG;
	public Sprite tradingBG;

	public int level;
	public int mana;

	public int coin;	
	public int machine;
	public int worker;

	public bool firstPlay;

	/// <summary>
	/// Coin thresholds that GetObjectives checks in the order first, second, third.
	/// </summary>
	public int third_star_target;
	public int second_star_target;
	public int first_star_target;

	public string[] willingToPay;

	public OpponentAsset opponentAsset;
	public int heroes;

	/// <summary>
	/// Each entry of willingToPay is one round, holding colon-separated integers with one value per
	/// villager group, e.g. "3:0:5" gives group 2 a preset of 5. A round or group index past the
	/// entries yields 0.
	/// </summary>
	public int GetPresetWillingToPay(int round, int villager_index)
	{
		// The entry is split once for the bounds check and again for the parse. A non-numeric
		// value makes int.Parse throw.
		if (round < willingToPay.Length && villager_index < willingToPay[round].Split(':').Length)
		{
			string[] data = willingToPay[round].Split(':');
			return int.Parse(data[villager_index]);
		}
		else
		{
			return 0;
		}
	}

	public VillageAsset()
	{
		third_star_target = 0;
	}

	#endregion

	/// <summary>
	/// Returns the first setting whose chart matches, or null when none does.
	/// </summary>
	public ChartAsset GetCrystalballByEnum(Crystalball.CrystalBallView.Chart chart)
	{
		foreach (ChartAsset eachField in crystalSettings)
		{
			if (eachField.chart == chart)
				return eachField;
		}
		return null;
	}

	/// <summary>
	/// Sums people over all groups, so groups of 4, 6 and 5 give 15; an empty list gives 0.
	/// </summary>
	public int GetAllVillager()
	{
		int total = 0;
		foreach (Segment eachField in segments)
			total += eachField.people;
		return total;
	}

	/// <summary>
	/// One demand row per price point. The price, demand, revenue and quality lists run in parallel
	/// and are filled index by index from the solver's rows.
	/// </summary>
	[Serializable]
	public class Demand
	{
		public string asset = string.Empty;
		public int count = 0;
		public List<int> prices = new List<int>();
		public List<int> demand = new List<int>();
		public List<int> revenue = new List<int>();
		public List<float> quality = new List<float>();

		/// <summary>
		/// Linear scan. An empty list yields 0 instead of throwing, so 0 can mean either no data or
		/// a real price of 0.
		/// </summary>
		public int GetMinPrice()
		{
			if (prices.Count <= 0) return 0;
			int min = prices[0];
			for (int i = 1; i < prices.Count; i++)
				if (prices[i] < min)
					min = prices[i];
			return min;
		}

		/// <summary>
		/// Mirrors GetMinPrice: prices 5, 9 and 7 give 9.
		/// </summary>
		public int GetMaxPrice()
		{
			if (prices.Count <= 0) return 0;
			int max = prices[0];
			for (int i = 1; i < prices.Count; i++)
				if (prices[i] > max)
					max = prices[i];
			return max;
		}
	}

	[Serializable]
	public class Segment
	{
		/// <summary>
		/// Weights for the magic types fire, classic and ice, in that order, used when villagers
		/// are generated.
		/// </summary>
		public int[] magicPrefRange;				// mp
		public int people;								// np
		public int[] attributes;					// att
		public Sprite image;
		public string name;								// name
		public string race;
		public string gender;
		/// <summary>
		/// Indices 0 and 1 are passed to the integer Random.Range, which excludes its upper bound,
		/// so 3 and 7 give qualities 3 to 6.
		/// </summary>
		public int[] customerQualityRange;
	}

	[Serializable]
	public class Event
	{
		public string description;
		public string name;
		public Sprite image;
		public string effect;
		public string code;
		public float parameter;
		public Sprite background;
		public int round;
	}

	[Serializable]
	public class Customer
	{
		public float quality;
	}
}
