/*
 * Applies a spell's immediate effect for a seller, chosen by the spell's name. Promotion, Hire and
 * Differentiation are handed to their own spell classes. Pricing is worked out here, by shifting
 * the price of the seller's matching sales in one villager segment. The amount comes from
 * spell.parameter at actionIndex, so actionIndex must be inside that array.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SpellHandler
{
    static Dictionary<string, int> activeSpells;

    public void ImmediateEffectSpell(SellerModel seller, SpellAsset spell, int actionIndex, VillageModel vm, JSONObject jsonObject)
    {
        float parameter = spell.parameter[actionIndex];
        switch(spell.name)
        {
            case "Throughput":
            {
                break;
            }

            case "Promotion":
            {
                new PromotionSpell().Execute(seller, spell, actionIndex, vm, jsonObject);
                break;
            }

            case "Pricing":
            {
                // The product and villager come from the event JSON. An unknown product, or an
                // index outside the segment list, ends the spell with no effect.
                MagitechAsset product = vm.app.model.game.database.FindByName<MagitechAsset>(jsonObject.GetField("product_name").str);
                int villager_index = (int)jsonObject.GetField("villager_index").n;
                if (product == null || villager_index < 0 || villager_index >= vm.game.segments.Count)
                {
                    break;
                }
                
                string productGUID = product.guid;
                // Only this seller's own sales of this product in that segment are adjusted.
                var tmp = vm.game.segments[villager_index].saleQueue.Where((VillageGameModel.Segment.Sale sale) => { return sale.seller_id == seller.guid && sale.product.asset.guid == productGUID;});
                int adjustedPrice;
                // TryGetValue leaves 0 when no price was stored. With no matching sale, the
                // setting keeps its old value, or becomes 0 if none existed.
                seller.assetSetting.TryGetValue(productGUID, out adjustedPrice);
                // ToList takes a snapshot of the query before the loop changes prices. With a
                // price of 12 and a parameter of -2.7, the cast truncates to -2 and the price
                // becomes 10. The last sale's new price is the one stored as the setting.
                foreach(var sale in tmp.ToList())
                {
                    Debug.Log("Before Pricing : " + sale.price);
                    sale.price += (int)spell.parameter[actionIndex];
                    adjustedPrice = sale.price;
                    Debug.Log("After Pricing : " + sale.price);
                }
                seller.assetSetting[productGUID] = adjustedPrice;
                break;    
            }

            case "Hire":
            {
                new HireSpell().Execute(seller, spell, actionIndex, vm, jsonObject);
                break;
            }

            case "Differentiation":
            {
                new DifferentiationSpell().Execute(seller, spell, actionIndex, vm, jsonObject);
                break;
            }

            default:
                break;
        }
        System.GC.Collect();
    }
}
