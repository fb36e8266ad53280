/*
 * Applies a magic type to one product of a seller. Every sale of that product by that seller
 * waiting in the chosen villager group's queue is relabelled. Then the seller's stored product is
 * updated through its storage.
 */
using System.Linq;
using UnityEngine;
using JsonFx.Json;

public class DifferentiationSpell : SpellInterface
{
	public void Execute(SellerModel seller, SpellAsset spell, int actionIndex, VillageModel vm, JSONObject jsonObject)
	{
		// actionIndex picks the type: 0 gives "fire" and 1 gives "ice". Any other index throws
		// when the array is read.
		string[] magicTypes = new string[]{"fire", "ice"};

		MagitechAsset product = vm.app.model.game.database.FindByName<MagitechAsset>(jsonObject.GetField("product_name").str);
		int villagerIndex = (int)jsonObject.GetField("villager_index").n;
		
		string productGUID = product.guid;
		
		// Cast modify in seller storage

		string productType = jsonObject.GetField("product_type").str;
		// Cast modify in sale queue
		var sales = vm.game.segments[villagerIndex].saleQueue.Where(sale => sale.seller_id == seller.guid
			&& sale.product.asset.guid == productGUID);
		foreach (var sale in sales.ToList())
		{
			sale.product.magicType = magicTypes[actionIndex];
		}
		
		seller.storage.SetProductType(productGUID, magicTypes[actionIndex], productType);
	}
}
