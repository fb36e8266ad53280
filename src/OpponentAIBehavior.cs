/*
 * Runs the computer opponent's turn. StartTurn resets the spell allowance, buys stock with
 * PurchaseProduct, then quotes that stock to villager segments with TurnReact. Each pass of
 * TurnReact calls GetRandomVillager, which sets the shared randomVillager field; GetSingleSale and
 * the saleQueue insert then use that field as the segment index, so GetRandomVillager must run
 * first. A quoted unit is marked Quote and costs one mana, and the loop stops when stock, mana or
 * unquoted offers run out.
 */
using UnityEngine;
using village.utility;
using System.Collections.Generic;
using System.Linq;
using Sale = VillageGameModel.Segment.Sale;

public class OpponentAIBehavior : OpponentModel 
{
    public OpponentAsset opponentAsset;
    private int randomVillager;
    private int allowSpellNum = 1;
    public OpponentAIBehavior(){
    }

    public override void SetOpponentSetting(int p_coin, int p_machine, int p_labour, int p_mana, string opponent_id = "")
    {
        // A new guid is made on every call and passed to the base in place of opponent_id, so any
        // id the caller gives is not the one stored.
        guid = System.Guid.NewGuid().ToString();
        opponentAsset = app.model.game.village.current.opponentAsset;
        playerName = opponentAsset.name;
        hero = opponentAsset;
        base.SetOpponentSetting(p_coin, p_machine, p_labour, p_mana, guid);
    }

    /// <summary>
    /// Skips products already quoted; true while an unquoted product has a segment left to offer it.
    /// </summary>
    private bool CheckSaleAvailability(List<VillageGameModel.Segment> segments){
        foreach (Storage.Product product in storage.GetUniqueProducts(storage.inventory))
        {
            if (product.status == Storage.Product.Status.Quote)
            {
                continue;
            }
            foreach (VillageGameModel.Segment seg in segments)
            {
                if (!seg.CheckDuplicateSale(guid, product.asset.guid))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void TurnReact()
    {
        VillageGameSolver solver = app.model.game.village.game.solver;
        VillageGameModel m = app.model.game.village.game;
        Debug.Log("Inventory Count " + storage.inventory.Count + " Mana" + mana);
        // Besides stock and mana, the loop also ends through the return below once every product
        // is quoted or has no segment left to offer it.
        while (storage.inventory.Count > 0 && mana > 0)
        {

            var hasSaleDevelopMT = true;
            if (!CheckSaleAvailability(m.segments))
            {
                return;
            }
            

            // This call also sets randomVillager, which the next line and the saleQueue insert
            // read as the segment index.
            VillageAsset.Demand demand = GetRandomVillager();
            Sale sale = GetSingleSale(demand, m.segments[randomVillager]);
            Storage.Product product = storage.GetProductByGUID(demand.asset)[0];
            // Marking the unit Quote lets the availability check at the top of the loop skip this
            // product on the next pass.
            storage.SetProductStatus(product.asset.guid, product.magicType, Storage.Product.Status.Quote);
            m.segments[randomVillager].saleQueue.Add(sale);

            // Each quoted sale costs one mana, so a seller starting with 3 mana quotes at most
            // three sales in a turn.
            mana--;
        }
    }

    private Sale GetSingleSale(VillageAsset.Demand demand, VillageGameModel.Segment segment){

        Sale returnSale = new Sale();
        var randomBias = UnityEngine.Random.Range(opponentAsset.priceRange[0], opponentAsset.priceRange[1]);
        
        // Quantity starts at zero; the solver adds one for each villager who buys from this sale.
        returnSale.quantity = 0;
        returnSale.product = storage.GetProductByGUID(demand.asset)[0];
        // Price is quality times the segment's average customer quality plus the random bias,
        // truncated to int: quality 3 with range {2, 3} gives 7.5, plus a bias of 2 gives 9.
        returnSale.price = (int)(returnSale.product.asset.quality * segment.asset.customerQualityRange.Average() + randomBias);
        returnSale.seller_id = guid;
        returnSale.village_index = randomVillager;
        
        return returnSale;
    }


    public VillageAsset.Demand GetRandomVillager()
    {

        VillageGameModel m = app.model.game.village.game;
        VillageAsset a = app.model.game.village.current;
        // "Random" picks a segment index from 0 to Count - 1, since the int overload excludes its
        // upper bound; any other value is parsed as a fixed segment index.
        randomVillager = opponentAsset.customer == "Random" ? UnityEngine.Random.Range(0, m.segments.Count) : int.Parse(opponentAsset.customer);

        VillageAsset.Segment seg = a.segments[randomVillager];
        List<Storage.Product> uniqueProduct = storage.GetUniqueProducts(storage.inventory);
        // The product is drawn at random from the distinct products in stock.
        string guid_ = uniqueProduct[UnityEngine.Random.Range(0, uniqueProduct.Count)].asset.guid;
        VillageAsset.Demand d = m.data.GetDemandData(m.segments, m.round, guid_, randomVillager, guid);
        // When this seller already offers that product in the segment and has no free unit of it
        // left, the pick is redrawn by calling this method again.
        if (m.segments[randomVillager].CheckDuplicateSale(guid, guid_) && storage.GetFreeStatusCount(guid_) <= 0){
            d = GetRandomVillager();
        }
        return d;
    }

    /// <summary>
    /// Builds a spell action from a random ability of the player model's hero, aimed at a random
    /// segment; it overwrites the shared randomVillager field.
    /// </summary>
    private SellerModel.QueueAction CastSpell()
    {
        VillageModel m = app.model.game.village;
        var abilityList = new List<SpellAsset>(m.player.hero.ability);
        var spell = abilityList[UnityEngine.Random.Range(0, abilityList.Count)];
        randomVillager = UnityEngine.Random.Range(0, m.game.segments.Count);
        return new SellerModel.QueueAction(SellerModel.QueueAction.ActionType.Spell) { spell = spell, guid = spell.guid, villager_index = randomVillager, color = new Color32(231, 77, 61, 200) };
    }

    private void PurchaseProduct()
    {
        VillageGameModel m = app.model.game.village.game;
        // One random quantity is drawn per turn and bought for every chosen product.
        var classicQuantity = UnityEngine.Random.Range(opponentAsset.productRange[0], opponentAsset.productRange[1]);
        List<MagitechAsset> products = new List<MagitechAsset>();
        // The product setting is either a comma-separated list of asset names looked up in the
        // database, or "Random" for all products available in the current village.
        if (opponentAsset.product != "Random")
        {
            foreach (string name in opponentAsset.product.Split(','))
            {
                products.Add(app.model.game.database.FindByName<MagitechAsset>(name));
            }
        }
        else
        {
            products = new List<MagitechAsset>(app.model.game.village.current.availableProduct);
        }

        foreach (MagitechAsset product in products)
        {
            // Each unit is added to storage and to this round's record and its cost is taken from
            // coins, so 3 units costing 10 each lower coins by 30.
            for (int i = 0; i < classicQuantity; i++)
            {
                storage.Add(product, guid, "classic", m.round);
                records[m.round].storage.Order(product, guid, "classic", m.round);
                coins -= product.cost;
            }

        }
    }
    /// <summary>
    /// Buying runs before TurnReact so that this turn's new stock can be quoted.
    /// </summary>
    public override void StartTurn()
    {
        base.StartTurn();
        allowSpellNum = 1;
        PurchaseProduct();
        TurnReact();
    }
}
