/*
 * Applies the opponent's actions, as sent by the match server, to the local village model. Each
 * handler parses the first event argument as JSON and updates vm.opponent or the game state.
 * Inventory events add stock or set labour and machines, then charge the reported cost. Sale and
 * spell events go to the opponent model. The end-turn event builds the round's sales and plays
 * them out. Entries naming an unknown seller, product or villager are skipped without dropping the
 * rest of the round.
 */
using UnityEngine;
using BestHTTP.SocketIO;
using System.Linq;
using System.Collections.Generic;
using village.utility;

public class ServerEventListner
{
    VillageModel vm;

    public ServerEventListner(VillageModel p_vilalgeModel)
    {
        vm = p_vilalgeModel;
    }

  public void OnInventoryUpdate(Socket socket, Packet packet, params object[] args)
  {
    var jsonInfo = new JSONObject(args[0].ToString());
    Debug.Log(jsonInfo.ToString());

    // An itemType of "Product" means stock was bought. Any other value is read as a labour and
    // machine update.
    if (jsonInfo.GetField("itemType").str == "Product")
    {
        foreach(var product in jsonInfo.GetField("product").list)
        {
            var asset = vm.app.model.game.database.FindByName<MagitechAsset>(product.GetField("name").str);
            if (asset == null)
            {
                // An unknown product name is skipped, but the event's cost is still charged below.
                continue;
            }
            int q = (int)product.GetField("quantity").n;
            for(int i=0; i<q; i++)
            {
                // Each unit goes into the opponent's live inventory and into the order queue of
                // this round's record, whose queue totalCost sums later. The records list must
                // already have an entry at index round.
                vm.opponent.storage.Add(asset, vm.opponent.guid, "classic", vm.game.round);
                vm.opponent.records[vm.game.round].storage.Order(asset, vm.opponent.guid, "classic", vm.game.round);
            }
        }
    }
    else
    {
        // Going through the setters redraws the opponent's stats. The same values are also written
        // to this round's record.
        vm.opponent.worker = (int)jsonInfo.GetField("labour").n;
        vm.opponent.records[vm.game.round].worker = (int)jsonInfo.GetField("labour").n;
        vm.opponent.machine = (int)jsonInfo.GetField("machine").n;
        vm.opponent.records[vm.game.round].machine = (int)jsonInfo.GetField("machine").n;
    }

    // The cost is charged once per event, in either branch, through the coins setter.
    vm.opponent.coins -= (int)jsonInfo.GetField("cost").n;
  }

  public void OnSaleSpellCasting(Socket socket, Packet packet, params object[] args)
  {
    var jsonInfo = new JSONObject(args[0].ToString());
    Debug.Log("Sale / Spell : " + jsonInfo.ToString());
    vm.opponent.JsonToQueueActionTransform(jsonInfo);
  }

  public void OnEndTurn(Socket socket, Packet packet, params object[] args)
  {
    var jsonInfo = new JSONObject(args[0].ToString());
    Debug.Log(jsonInfo.ToString());
      var sales = new List<VillageGameModel.Segment.Sale>();
      // Each list entry is one sale, kept only if its seller, product, stocked item and villager
      // index all resolve.
      foreach(var saleInfo in jsonInfo.list)
      {
          var sale = new VillageGameModel.Segment.Sale();
          var seller = vm.FindPlayerByGUID(saleInfo.GetField("seller_id").str);
          string productName = saleInfo.GetField("product_name").str;
          string magicType = saleInfo.GetField("product_type").str;          

          if (seller == null)
          {
              continue;
          }

          var asset = vm.app.model.game.database.FindByName(productName);

          if (asset == null)
          {
              continue;
          }

          // Takes the first item in the seller's stock with the same asset and magic type. The
          // item is referenced here, not removed.
          var product = seller.storage.GetProductByGUID(asset.guid, magicType).FirstOrDefault();

          if (product == null)
          {
              continue;
          }

          int villagerIndex = (int)saleInfo.GetField("villager_index").n;
          // The index must address an existing segment: with 3 segments, only 0 to 2 are kept.
          if (villagerIndex < 0 || villagerIndex >= vm.game.segments.Count)
          {
              continue;
          }
             

          sale.price = (int)saleInfo.GetField("price").n;
          sale.surplus = saleInfo.GetField("surplus").n;
          sale.quantity = (int)saleInfo.GetField("quantity").n;
          sale.village_index = villagerIndex;
          sale.seller_id = saleInfo.GetField("seller_id").str;
          sale.product = product;

          sales.Add(sale);
      }


      // The state stays TheaterTime while the sales play out, and becomes RoundEnd once
      // HandleActualSell calls back.
      vm.game.state = VillageGameState.TheaterTime;
      vm.game.StartCoroutine(vm.game.solver.HandleActualSell(sales, () => { vm.game.state = VillageGameState.RoundEnd; }));
  }

  public void OnRoundReady(Socket socket, Packet packet, params object[] args)
  {
        Debug.Log("COmpetitor round ready");
      // Once this is set, the local player's end-round click resolves the round instead of only
      // signalling readiness.
      vm.opponent.isReady = true;
      vm.app.view.ui.village.game.SetCompetitorRoundReady(1);
  }

  public void OnGameAbort(Socket socket, Packet packet, params object[] args)
  {
        Debug.Log("End Turn");
        // An abort from the server ends the game at once.
        vm.game.state = VillageGameState.GameComplete;
  }

  void GeneralUpdate(JSONObject json)
  {
    // Overwrites the opponent's coins and mana with the server's values instead of adjusting them,
    // then refreshes the store.
    vm.opponent.coins = (int)json.GetField("coin").n;
    vm.opponent.mana = (int)json.GetField("mana").n;
    vm.app.controller.game.village.UpdateStore();
  }
}
