/*
 * Hook for the research spell; its Execute changes no model state when cast.
 */
using JsonFx.Json;
using UnityEngine;

public class ResearchSpell : SpellInterface {
	public void Execute(SellerModel seller, SpellAsset spell, int actionIndex, VillageModel vm, JSONObject jsonObject)
	{
	}
}
