/*
 * Raises a seller's temporary willingness to pay in one villager group by the spell parameter for
 * the chosen action. The customer view shows the promotion only when the caster is the local
 * player.
 */
using JsonFx.Json;
using UnityEngine;
using Utility;
using village.utility;

public class PromotionSpell : SpellInterface
{
	public void Execute(SellerModel seller, SpellAsset spell, int actionIndex, VillageModel vm, JSONObject jsonObject)
	{
		float increment = spell.parameter[actionIndex];

		// Cast modify in willingess to pay
		int villagerIndex = (int)jsonObject.GetField("villager_index").n;
		VillageGameModel.Segment segment = vm.game.segments[villagerIndex];
		Debug.Log("Before WTP : " + segment.tempWillinessToPay[seller.guid]);
		// The float parameter is truncated before adding, so 1.9 adds 1. The seller's guid must
		// already be a key in the dictionary, or the lookup throws.
		segment.tempWillinessToPay[seller.guid] += (int)increment;
		Debug.Log("After WTP : " + segment.tempWillinessToPay[seller.guid]);
		if (seller.guid == vm.player.guid)
		{
			vm.app.view.ui.village.game.customer.PromotionActivate(villagerIndex);
		}
	}
}
