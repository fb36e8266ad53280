/*
 * Adds one worker to the seller's flexible worker list. When actionIndex is 0 the worker is
 * fulltime with second argument 3; otherwise it is parttime with second argument 1.
 */
using JsonFx.Json;
using UnityEngine;
using Utility;
using village.utility;

public class HireSpell : SpellInterface
{
	public void Execute(SellerModel seller, SpellAsset spell, int actionIndex, VillageModel vm, JSONObject jsonObject)
	{
		// The float parameter is truncated toward zero, so 2.7 becomes 2 and becomes the worker's
		// first constructor argument.
		int num = (int)spell.parameter[actionIndex];
		Debug.Log (seller.fixedResources.flexibleWokers.Count);
		if (actionIndex == 0)
		{
			seller.fixedResources.flexibleWokers.Add(new FixedResources.Worker(num, 3, FixedResources.Worker.Status.Fulltime));
		}
		else
		{
			seller.fixedResources.flexibleWokers.Add(new FixedResources.Worker(num, 1, FixedResources.Worker.Status.Parttime));
		}
		Debug.Log (seller.fixedResources.flexibleWokers.Count);
	}
}
