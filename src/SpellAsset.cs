/*
 * Spell asset: mana cost, target, actions, parameters, level and duration with description.
 */
using System;

[Serializable]
public class SpellAsset: GraphicAsset {
	public string description;

	public int mana;

	public string target;

	public string metrics;

	public string[] actions;

	public int level;

	public float[] parameter;

	public int duration;
}
