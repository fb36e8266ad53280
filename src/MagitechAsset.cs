/*
 * Tradeable asset holding cost, price, batch size and stat scores. GetIcon returns the ice or fire
 * sprite for those type names and the base icon otherwise. Clone is shallow, so copies share
 * sprites.
 */
using System;
using UnityEngine;
using Storage = village.utility.Storage;

[Serializable]
public class MagitechAsset : GraphicAsset, ICloneable {
	public bool storable;

	public int cost;

	public int price;

	public int batchSize;

	public float quality;

	public float function;

	public float design;

	public float durability;

	public string description;

	public string tier;
	public Sprite fireIcon;
	public Sprite iceIcon;

	public Sprite GetIcon(string type){
		switch(type){
		case "ice":
			return iceIcon;
		case "fire":
			return fireIcon;
		default:
			return icon;
		}
	}

	public object Clone() {
		return this.MemberwiseClone();
	}
}
