/*
 * Runs a village match against a local AI opponent, with no networking. GameStart reuses or adds
 * the AI opponent, assigns players and lets the game model build the segments. The network hooks
 * do nothing, and ending a round resolves the sales on this device straight away.
 */
using System;
using UnityEngine;

public class VillageSingleCtrl : VillageCtrlInterface
{
    VillageGameModel m;
    VillageGameView v;
    VillageModel vm;

    public VillageSingleCtrl(VillageGameModel gameModel, VillageGameView gameView, VillageModel villageModel)
    {
        m = gameModel;
        v = gameView;
        vm = villageModel;
    }

    public void GameStart(Action callback)
    {
        int maxPlayer = 1;
        for (int i = 0; i < maxPlayer; i++)
        {
            // An existing AI component is reused, so repeated matches do not stack opponents on
            // the object.
            var opponent = vm.transform.FindChild("opponent").gameObject.GetComponent<OpponentAIBehavior>();
            if (opponent == null)
            {
                opponent = vm.transform.FindChild("opponent").gameObject.AddComponent<OpponentAIBehavior>();
            }
            opponent.SetOpponentSetting(vm.current.coin, vm.current.machine, vm.current.worker, vm.current.mana);
        }

        vm.AssignPlayer(true);
        // Segments are built from the village asset and keyed by both guids, which is why this
        // runs after AssignPlayer.
        m.PrepareSegmentData(vm.current, vm.player.guid, vm.opponent.guid);
        GameSingletonView.SimpleCoroutine(() => { callback(); }, 0.1f);
    }

    public void ProductSpellDrop(JSONObject p_json)
    {
    }

    public void InventoryUpdate(JSONObject json)
    {
    }


    public void EndRoundClick(JSONObject json)
    {
        vm.player.isReady = true;
        GameSingletonView.SimpleCoroutine(() => {

            // The collection callback is empty, since there is no server to send the round to.
            var sales = m.solver.CollectSellerInput(m.segments, (obj)=>
            {
            });

            m.state = VillageGameState.TheaterTime;
            m.StartCoroutine(m.solver.HandleActualSell(sales, () => { m.state = VillageGameState.RoundEnd; }));
        }, 0.1f);
    }


    public void CloseMatch()
    {
        // Closing returns to the level map instead of the multiplayer entrance.
        v.app.view.ui.village.levelMap.Show();
    }

    public void GameAbort()
    {
    }
}
