/*
 * Drives a multiplayer village match through the server socket. GameStart removes old
 * OpponentModel components and sends the player's identity and segment setup with findRoom. It
 * then waits once for prepareGame, which builds the opponent and the segments from the server's
 * villager data, registers the battle handlers and calls back. During play, sales, spells and
 * inventory changes are sent to the server. At round end, a player who clicks while the opponent
 * is already ready collects the sales, emits them with EndTurn and plays them. The other side
 * plays the list that arrives in OnEndTurn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP.SocketIO;
using village.utility;


public class VillageMultiCtrl : VillageCtrlInterface
{
    VillageGameModel m;
    VillageGameView v;
    VillageModel vm;
    ServerController serverManager;
    GameDatabaseModel m_database;

    public VillageMultiCtrl(VillageGameModel gameModel, VillageGameView gameView, VillageModel villageModel, 
        ServerController p_serverManager, GameDatabaseModel database)
    {
        m = gameModel;
        v = gameView;
        vm = villageModel;
        serverManager = p_serverManager;
        m_database = database;
    }

    public void GameStart(Action callback)
    {
        // Each match adds a fresh OpponentModel, so the ones left from earlier matches are
        // destroyed. Destroy takes effect at the end of the frame, well before prepareGame can
        // arrive.
        var opponents = vm.transform.FindChild("opponent").GetComponents<OpponentModel>();

        foreach (var opponent in opponents)
        {
            GameObject.Destroy(opponent);
        }

        var jsonInfo = new JSONObject();
        // Each segment sends its customer quality range as a two-element array and its people
        // count, keyed by the segment name.
        foreach (var item in vm.current.segments)
        {
            var parameter = new JSONObject();

            var range = new JSONObject(JSONObject.Type.ARRAY);
            range.Add(item.customerQualityRange[0]);
            range.Add(item.customerQualityRange[1]);
            parameter.SetField("qualityRange", range);
            parameter.SetField("people", item.people);
            jsonInfo.SetField(item.name, parameter);
        }

        var data = new JSONObject();
        data.AddField("id", vm.player.guid);
        data.AddField("hero", vm.player.hero.name);
        data.AddField("name", vm.player.playerName);
        data.AddField("villagers", jsonInfo);


        //findGame
        serverManager.mSocket.Emit("findRoom", data.ToString());

        // Once means this handler serves a single match. A later match needs GameStart again to
        // listen for prepareGame.
        serverManager.mSocket.Once("prepareGame", (Socket socket, Packet packet, object[] args) =>
        {
            data = new JSONObject(args[0].ToString());
            var villagerInfo = data.GetField("villagerInfo");

            var user1 = data.GetField("player1");
            var user2 = data.GetField("player2");

            // The opponent is whichever of player1 and player2 has an _id different from the local
            // player's guid.
            var opponentinfo = user1.GetField("_id").str == vm.player.guid ? user2 : user1;

            m.data.attributeManager.hasInternet = true;

            for (int i = 0, maxPlayer = 1; i < maxPlayer; i++)
            {
                var opponent = vm.transform.FindChild("opponent").gameObject.AddComponent<OpponentModel>();
                // The opponent starts from the village's configured coins, machines, workers and
                // mana, with the server's id as its guid.
                opponent.SetOpponentSetting(vm.current.coin, vm.current.machine, vm.current.worker, vm.current.mana, opponentinfo.GetField("_id").str);
                opponent.playerName = opponentinfo.GetField("name").str;
                opponent.hero = m_database.FindByName<HeroAsset>(opponentinfo.GetField("hero").str);
            }

            // Runs after the opponent is added, since the loop below reads vm.opponent.guid.
            vm.AssignPlayer(true);

            // Server villager groups are matched to the village's segments by position, so key i
            // uses segments[i]. The server must send them in the village's order and no more of
            // them than the village has.
            for (int i = 0; i < villagerInfo.keys.Count; i++)
            {
                var key = villagerInfo.keys[i];
                var asset = vm.current.segments[i];
                var segment = new VillageGameModel.Segment();
                segment.asset = asset;
                // Spells and willingness to pay are kept per player guid, starting empty and at 0.
                // Dictionary.Add throws if both players share a guid.
                segment.spells.Add(vm.player.guid, new List<VillageGameModel.Segment.Spell>());
                segment.spells.Add(vm.opponent.guid, new List<VillageGameModel.Segment.Spell>());

                segment.willinessToPay.Add(vm.player.guid, 0);
                segment.willinessToPay.Add(vm.opponent.guid, 0);

                segment.tempWillinessToPay.Add(vm.player.guid, 0);
                segment.tempWillinessToPay.Add(vm.opponent.guid, 0);
                segment.purchaseProbability = vm.current.purchaseProbability;

                foreach (var villager in villagerInfo.GetField(key).list)
                {
                    var v = new VillageGameModel.Villager();
                    v.preferMagicType = villager.GetField("productPref").str;
                    v.quality = (int)villager.GetField("quality").n;
                    segment.villagers.Add(v);
                }

                m.segments.Add(segment);
            }

            serverManager.BattleStart();

            // The callback runs 0.1 seconds later through the shared coroutine host.
            GameSingletonView.SimpleCoroutine(() => { callback();}, 0.1f);
        }
        );
    }


    public void ProductSpellDrop(JSONObject p_json)
    {
        serverManager.mSocket.Emit("SaleSpellCasting", p_json.ToString());
    }

    public void InventoryUpdate(JSONObject inventoryData)
    {
        serverManager.mSocket.Emit("InventoryUpdate", inventoryData.ToString());
    }

    public void EndRoundClick(JSONObject selfInfo)
    {
        // If the opponent is not ready yet, this side only tells the server it is ready and
        // returns without marking the local player ready.
        if (vm.opponent.isReady == false)
        {
            serverManager.mSocket.Emit("RoundReady");
            return;
        }

        vm.player.isReady = true;

        GameSingletonView.SimpleCoroutine(() =>{

            // The collection callback sends the collected round data to the server as EndTurn.
            List<VillageGameModel.Segment.Sale> sales = m.solver.CollectSellerInput(m.segments,
                (obj) => { serverManager.mSocket.Emit("EndTurn", obj.ToString()); });

            // The state stays TheaterTime while the sales play out, then becomes RoundEnd.
            m.state = VillageGameState.TheaterTime;
            m.StartCoroutine(m.solver.HandleActualSell(sales,() => { m.state = VillageGameState.RoundEnd; }));
        },0.1f);
    }

    public void GameAbort()
    {
        Debug.Log("Game Abort");
        serverManager.mSocket.Emit("Abort");

    }

    public void CloseMatch()
    {
        serverManager.mSocket.Emit("GameEnd");
        // Off removes every socket handler, so the next match starts with none registered.
        serverManager.mSocket.Off();

        v.app.view.ui.village.enter.Show();
    }
}
