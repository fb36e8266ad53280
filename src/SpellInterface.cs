/*
 * Contract for running a spell on a seller, given its JSON data.
 */
using UnityEngine;
using static VillageModel;
using static VillageGameModel;

public interface SpellInterface
{
    void Execute(SellerModel seller, SpellAsset spell, int actionIndex, VillageModel vm, JSONObject jsonObject);
}
