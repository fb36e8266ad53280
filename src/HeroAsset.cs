/*
 * Hero asset: race, gender, role and description texts, unlock level, spells and frame sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HeroAsset : GraphicAsset {
	public string race;

	public string gender;

	public string function;

	public string descrition;

	public string role;

	public int unLevel;

	public List<SpellAsset> ability = new List<SpellAsset>();

	public Sprite frame_image;
}
