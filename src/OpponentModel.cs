/*
 * Holds the state shared by opponent sellers and applies their actions. SetOpponentSetting loads
 * the starting coins, machines, workers and mana. JsonToQueueActionTransform turns one JSON action
 * into either a priced quote on a segment's saleQueue, which the solver later resolves, or an
 * immediate spell cast that is recorded and charged one mana. PlayActionAnimation credits revenue
 * to coins when a resolved product action comes back.
 */
using UnityEngine;
using village.utility;
using thelab.mvc;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using SmartLocalization;
using thelab.core;

public class OpponentModel : SellerModel {
    
    public OpponentModel(){
        
    }
    
    public virtual void SetOpponentSetting(int p_coin, int p_machine, int p_labour, int p_mana, string opponent_id = "")
    {
        // The position string is passed to the worker display in the spell branch below.
        position = "opponent";
        coins = p_coin;
        guid = opponent_id;
        machine = p_machine;
        worker = p_labour;
        mana = p_mana;
        // The solver copies m_color into this seller's queue actions and orders each segment's
        // actions by the red channel, so actions with a lower red value play before these.
        m_color = new Color32(255,50,50,255);
    }

    public void PlayActionAnimation(QueueAction action)
    {
        VillageGameModel m = app.model.game.village.game;
        VillageModel vm = app.model.game.village;
        // A null action changes nothing, and a spell action only builds its text without touching
        // state.
        if (action != null)
        {
            switch (action.actionType)
            {
                case QueueAction.ActionType.Product:
                    var sale = action.product;
                    string message = string.Empty;
                    message += "+ " + sale.quantity + " Sale\n";
                    message += "+ " + sale.revenue + " Revenue\n";
                    
                    m.RefreshSegment();
                    // Revenue is price times quantity, so 3 units sold at 12 add 36 coins.
                    coins += sale.revenue;
                    break;
                case QueueAction.ActionType.Spell:

                    message = string.Empty;
                    message += "+ Cast Spell\n";
                    message += "+ " + action.spell.name + "\n";

                    break;
            }
        }
    }
    
    public void JsonToQueueActionTransform(JSONObject json){
        VillageModel vm = app.model.game.village;
        // Reads villager_index, item_name, action_type, and for products product_type and price,
        // or for spells select_index.
        var villagerIndex = (int)json.GetField("villager_index").n;
                
        string name = json.GetField("item_name").str;

        VillageGameModel.Segment.Sale sale = new VillageGameModel.Segment.Sale();
        // Any action_type other than "Product" is handled as a spell.
        if (json.GetField("action_type").str == "Product")
        {
            MagitechAsset asset = app.model.game.database.FindByName<MagitechAsset>(name);
            // A product already quoted in the segment is repriced, as spell.product@click does.
            var quoted = vm.game.segments[villagerIndex].saleQueue.FindAll(x => x.seller_id == guid && x.product.asset.guid == asset.guid);
            quoted.ForEach(x => x.price = (int)json.GetField("price").n);
            if (quoted.Count > 0)
                return;
            Debug.Log("Product count " + storage.GetProductByGUID(asset.guid, json.GetField("product_type").str).Count);
            // First() throws when no stored unit matches both the asset guid and product_type.
            Storage.Product storageProduct = storage.GetProductByGUID(asset.guid, json.GetField("product_type").str).First();
            sale.product = storageProduct;
            sale.seller_id = guid;
            sale.village_index = villagerIndex;
            sale.price = (int)json.GetField("price").n;


            vm.game.segments[villagerIndex].saleQueue.Add(sale);
            // The Quote status marks the stored unit as offered once it is in the saleQueue.
            storage.SetProductStatus(asset.guid, storageProduct.magicType, Storage.Product.Status.Quote);
        }
        else
        {
            SpellAsset asset = app.model.game.database.FindByName<SpellAsset>(name);
            int select_index = (int)json.GetField("select_index").n;
            SpellController spellCtrl = app.controller.game.village.spellCtrl;
            SpellHandler spellHndler = spellCtrl.spellHandler;
           
            
            spellHndler.ImmediateEffectSpell(this, asset, select_index, vm, json);
            app.view.ui.village.game.SetWorker(worker, position);
            // A customer spell is recast each round of its duration, as SpellController keeps one's own.
            if (asset.target == "customer")
                vm.game.segments[villagerIndex].spells[guid].Add(new VillageGameModel.Segment.Spell(asset, select_index, json));
            spellCtrl.Record(asset, this, json);
            // Only spells cost mana on this path; product quotes cost none here.
            mana--;
        }
    }

    /// <summary>
    /// Waits the given seconds and then runs the callback; it must be started as a coroutine to
    /// take effect.
    /// </summary>
    protected IEnumerator WaitAndPlay(float waitTime, Action callback)
    {
        yield return new WaitForSeconds(waitTime);
        callback();
    }

    public override void EndTurn()
    {
        base.EndTurn();
    }

    /// <summary>
    /// Name and icon are reset first, then EndTurn runs, then the base clears the rest.
    /// </summary>
    public override void Clear()
    {
        icon = null;
        playerName = string.Empty;
        EndTurn();
        base.Clear();
    }
}
