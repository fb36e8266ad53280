/*
 * Actions a village match controller must handle: drops, inventory updates, round end, abort,
 * close and start.
 */
using System;
using UnityEngine;
using static VillageGameModel;

public interface VillageCtrlInterface
{
    void ProductSpellDrop(JSONObject p_json);
    void InventoryUpdate(JSONObject inventoryData);
    //장사시작버튼
    void EndRoundClick(JSONObject inventoryData);

    void GameAbort();
    void CloseMatch();

    void GameStart(Action callback);
}
