/*
 * Applies a village event to one seller: for code "WA" the event parameter, cast to int, is added
 * to that seller's temporary willingness-to-pay in every segment of the village game, and any
 * other code changes nothing.
 */
using system.SpellEvent;
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;

public class EventsHandler
{
    private static Dictionary<string, int> ed;

    public static void EventAffect(SellerModel seller, VillageAsset.Event events, VillageModel vm)
    {
        switch (events.code)
        {
            case "WA":
                foreach (VillageGameModel.Segment seg in vm.game.segments)
                {
                    Debug.Log("Before Event : " + seg.tempWillinessToPay[seller.guid]);
                    seg.tempWillinessToPay[seller.guid] += (int)events.parameter;
                    Debug.Log("After Event : " + seg.tempWillinessToPay[seller.guid]);
                }
                break;
        }
    }

}
