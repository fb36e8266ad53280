/*
 * Resolves one round of trading between sellers and villagers. CollectSellerInput runs
 * ConductPurchaseDecision on each segment; every villager compares the offers for each product by
 * surplus and raises the quantity of the offers it buys from, and the visit count per segment goes
 * into totalVisit. The sales are also reported as JSON. HandleActualSell then caps each sale at
 * the seller's stock, removes the sold units, logs queue actions and animates one segment at a
 * time. totalVisit is cleared in CollectSellerInput and read by HandleActualSell, so that method
 * must run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using thelab.mvc;
using System.Linq;
using village.utility;
using Sale = VillageGameModel.Segment.Sale;
using Segment = VillageGameModel.Segment;

public class VillageGameSolver : Model<MagiTech> {

	private Dictionary<int, int> totalVisit = new Dictionary<int, int>();

    public VillageGameSolver() {
    }

    public PreferenceModel preferenceHandler {
        get {
            // The component is looked up on this object at every access, not cached.
            return GetComponent<PreferenceModel>();
        }
    }

    public IEnumerator HandleActualSell(List<Sale> sales, System.Action callback){
        VillageModel m = app.model.game.village;
        VillageAnimVIew animView = app.view.ui.village.game.tradeAnim;
        animView.PreSet(totalVisit);
        animView.Clear();
        animView.Open();
        yield return new WaitForSeconds(0.2f);
        
        // Sales are grouped by segment index, and the groups keep the order in which each segment
        // first appears.
        List<List<VillageGameModel.Segment.Sale>> salesById = sales.GroupBy(a => a.village_index).Select(grp => grp.ToList()).ToList();
        foreach (List<VillageGameModel.Segment.Sale> saleGroup in salesById)
        {
            List<SellerModel.QueueAction> resultList = new List<SellerModel.QueueAction>();
            int villagerIndex = 0;
            foreach (VillageGameModel.Segment.Sale sale in saleGroup){
                SellerModel seller = m.FindPlayerByGUID(sale.seller_id);
                
                int availableQuanity = seller.storage.GetStoredCount(sale.product.asset.guid, sale.product.magicType);
                int saleCount = 0;
                // This counts the smaller of the requested quantity and the stored stock: 5
                // requested with 3 stored gives 3.
                for (int i=0;i<sale.quantity;i++){
                    if (i + 1 <= availableQuanity){
                        saleCount++;
                    }
                }
                
                seller.storage.Remove(sale.product.asset, sale.product.magicType, saleCount, seller.storage.inventory);
                
                // Quantity is overwritten with what was delivered, and originQuantity keeps the
                // stock that was available.
                sale.quantity = saleCount;
                sale.originQuantity = availableQuanity;

                var queueAction = new SellerModel.QueueAction(SellerModel.QueueAction.ActionType.Product);
                queueAction.product = sale;
                queueAction.color = seller.m_color;
                queueAction.guid = sale.product.asset.guid;
                queueAction.round = m.game.round;
                queueAction.player_id = seller.guid;
                queueAction.villager_index = sale.village_index;
                
                m.game.queueActionList.Add(queueAction);
                
                // All sales in a group share one segment index, so this holds that index after the
                // loop.
                villagerIndex = sale.village_index;
                resultList.Add(queueAction);
            }
            // The segment's spell actions for this round are added so they play along with the
            // sales.
            resultList.AddRange(m.game.GetSpellQueueFromRound(m.game.round, villagerIndex));
            resultList = resultList.OrderBy(action => action.color.r).ToList();

            animView.Load(resultList, m.game.segments[villagerIndex], villagerIndex);
            m.game.RefreshSegment();
            // Each segment's animation finishes before the next group starts, and the callback
            // runs only after all of them.
            yield return StartCoroutine(animView.Play());
        }
        animView.Exit();
        callback();
    }

    public List<Sale> CollectSellerInput(List<Segment> segments, System.Action<JSONObject> callback){
        VillageModel m = app.model.game.village;
        List<Sale> saleList = new List<Sale>();
        JSONObject salesJson = new JSONObject(JSONObject.Type.ARRAY);

		// ConductPurchaseDecision adds each segment's count with Dictionary.Add, which throws on a
		// key already present, so the counts from the last call must be cleared first.
		totalVisit.Clear ();

        for (int i=0;i<segments.Count;i++){
            saleList.AddRange(ConductPurchaseDecision(segments[i]));
        }


        // The list holds every queued sale, including those with quantity zero, because each
        // segment returns its whole saleQueue.
        foreach (Sale sale in saleList){
            JSONObject jsonObject = new JSONObject();
            jsonObject.AddField("product_name", sale.product.asset.name);
            jsonObject.AddField("product_type", sale.product.magicType);
            jsonObject.AddField("villager_index", sale.village_index);
            jsonObject.AddField("seller_id", sale.seller_id);
            jsonObject.AddField("quantity", sale.quantity);
            jsonObject.AddField("price", sale.price);
            jsonObject.AddField("surplus", sale.surplus);
            salesJson.Add(jsonObject);
        }
        callback(salesJson);
        return saleList;
    }

	/// <summary>
	/// Decisions the ProductPurchase.
	/// </summary>
	/// <param name="segment">Segment.</param>
    public List<Sale> ConductPurchaseDecision(VillageGameModel.Segment segment)
    {
        VillageModel m = app.model.game.village;
		VillageAnimVIew tradeAnim = app.view.ui.village.game.tradeAnim;

		// The segment's position serves both as the totalVisit key and as the index for the preset
		// willingness-to-pay.
		int villageIndex = m.game.segments.IndexOf (segment);
        List<Sale> productForSales = segment.saleQueue;
        Dictionary<string, List<Sale>> salesGroup = ReformSaleProductType(segment.saleQueue);
        var visitCount = 0;
        // A segment with an empty queue returns early and adds no totalVisit entry.
        if (productForSales.Count <= 0)
        {
            return productForSales;
        }

        for (int villagerIndex = 0; villagerIndex < segment.villagers.Count; villagerIndex++)
        {
            VillageGameModel.Villager villager = segment.villagers[villagerIndex];
            var villagerQuality = segment.villagers[villagerIndex].quality;
            var purchaseBias = segment.purchaseProbability;

            foreach (KeyValuePair<string, List<Sale>> pair in salesGroup)
            {
                var saleGroup = pair.Value;
                foreach (VillageGameModel.Segment.Sale productForSale in saleGroup)
                {
                    var customerPrice = villager.price;
                    // Willingness-to-pay is this seller's temporary value in the segment plus the
                    // preset value for the round and segment.
                    var willPrice = segment.tempWillinessToPay[productForSale.seller_id] + m.current.GetPresetWillingToPay(m.game.round, villageIndex);
                    var prefer = this.preferenceHandler.GetPrefPlus(productForSale.product.magicType, villager.preferMagicType);
                    var surplus = m.game.data.GetSurplusPrice(villagerQuality, productForSale.product.asset.quality, prefer, productForSale.price, willPrice);
                    // Surplus is stored on the shared Sale object and recomputed for each
                    // villager, so it only holds the current villager's value.
                    productForSale.surplus = surplus;
                }
                // The sort makes a new list, so the order of segment.saleQueue itself stays the
                // same.
                saleGroup = saleGroup.OrderByDescending(k => k.surplus).ToList();


                Sale maxSurplus = saleGroup.First(); //Max surplus choosed
                // A villager skips a product when even the best offer has negative surplus or the
                // purchase-probability roll fails; a surplus of exactly zero passes here but buys
                // nothing in the cases below.
                if (maxSurplus.surplus < 0 || Utility.UtilityGroup.PercentageGame(purchaseBias) == false)
                {
                    continue;
                }

                // A visit is counted for every villager and product pair that passes, so one
                // villager can add several visits.
                visitCount++;
                
                if (saleGroup.Count == 1)
                {
                    //Case single product
                    if (maxSurplus.surplus > 0)
                    {
                        maxSurplus.quantity++;
					}
                }else if (saleGroup.Where(c=> c.surplus > 0).Count() == 1 )
                {
					//Case single element that better than 0
                    maxSurplus.quantity++;
                }else if (maxSurplus.surplus > 0 && saleGroup[1].surplus > 0)
                {
					//Case contest(More than one element that surplus is more than 0)
                    var totalSurplus = saleGroup.Where(x => x.surplus > 0).Sum(x => x.surplus);
                    foreach (var productForSale in saleGroup)
                    {
                        // Each seller gets an independent roll weighted by its share of the total
                        // positive surplus, so one villager may buy from several sellers or from none.
                        var lotteryResult = Utility.UtilityGroup.PercentageGame(productForSale.surplus / totalSurplus);
                        if (lotteryResult == true)
                        {
                            productForSale.quantity++;
						}
                    }
                }
            }
		}

		totalVisit.Add (villageIndex, visitCount);

        return productForSales;
    }

    /// <summary>
    /// Sales are grouped by asset name, so offers of one product from different sellers, or of
    /// different magic types, compete in the same group.
    /// </summary>
    private Dictionary<string, List<Sale>> ReformSaleProductType(List<Sale> sales){
        Dictionary<string, List<Sale>> returnDict = new Dictionary<string, List<Sale>>();
        foreach(Sale sale in sales){
            if (returnDict.ContainsKey(sale.product.asset.name)){
                returnDict[sale.product.asset.name].Add(sale);
            }
            else
            {
                returnDict.Add(sale.product.asset.name, new List<Sale>(){sale});
            }
        }
        return returnDict;
    }

    /// <summary>
    /// Increments the sale's quantity by one; round and villager do not change the result.
    /// </summary>
    private void PurhcaseDecision(VillageGameModel.Segment.Sale purchaseSale, int round, VillageGameModel.Villager villager)
    {
        purchaseSale.quantity++;
    }

    /*/
        Least Step Price
    */

    public int GetNearestDemandPrice(int price, List<int> priceList)
    {

        // The list must not be empty. Ties keep the earlier entry because only a strictly smaller
        // step replaces it: price 10 with [7, 13, 12] gives steps 3, 3, 2 and returns 12.
        var leastStepStandard = Mathf.Abs(priceList[0] - price);
        var clostestPriceIndex = 0;
        for (var i = 1; i < priceList.Count; i++)
        {
            var step = Mathf.Abs(priceList[i] - price);
            if (step < leastStepStandard)
            {
                clostestPriceIndex = i;
                leastStepStandard = step;
            }
        }
        return priceList[clostestPriceIndex];
    }

}
