/*
 * Hero asset plus dialog lines, spell, customer, product and two int ranges.
 */
using System;
using UnityEngine;

[Serializable]
public class OpponentAsset : HeroAsset {
	public string[] dialogs;

	public string spell;

	public string customer;

	public string product;

	public int[] priceRange;
	public int[] productRange;
}
