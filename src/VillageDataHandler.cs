/*
 * Turns game state into demand data and saves results. Demand for a product and group comes from
 * the attribute manager's solver at that group's willingness to pay. Crystal ball data repeats
 * this for every group and available product using the round's preset values. At level end a
 * record is built, saved locally if it beats the stored coins, then sent to the remote user
 * service by POST and by PUT.
 */
using UnityEngine;
using System.Collections.Generic;
using thelab.mvc;
using Utility;
using village.utility;
using JsonFx.Json;
using BestHTTP;
using System.Text;
using System;


public class VillageDataHandler : Model<MagiTech>{
	public AttributeManager attributeManager;

	public List<JSONObject> crystalballData = new List<JSONObject>();

	/// <summary>
	/// Surplus is customer quality × product quality × magic preference, minus price, plus
	/// willingness to pay. For example, 2 × 3 × 1 − 5 + 1 gives 2.
	/// </summary>
	public float GetSurplusPrice(float customerQuality, float productQuality, float magicPref, float price, float wtp)
	{
		return customerQuality * productQuality * magicPref - price + wtp;
	}
	public VillageAsset.Demand GetDemandData(List<VillageGameModel.Segment> segments , int p_round , string product_id  , int villager_index , string player_id)
	{
		VillageModel vm = app.model.game.village;
		VillageAsset va = vm.current;
		MagitechAsset ma = app.model.game.database.FindByGUID(product_id);
		VillageGameModel.Segment segment = segments[villager_index];
		// Willingness to pay sums the group's temporary and lasting values for this player, so 2 +
		// 3 passes 5 to the solver. Both dictionaries must contain player_id.
		int WTP = segment.tempWillinessToPay[player_id] + segment.willinessToPay[player_id];
		List<JSONObject> result = new List<JSONObject>();
		result = attributeManager.CSVSolve(ma , segment , WTP);
		
		// Output
		VillageAsset.Demand demand = new VillageAsset.Demand();
		demand.asset = product_id;
		// Each solver row becomes one index across the four lists. Price, revenue and quantity are
		// truncated to int, while quality stays a float.
		foreach (var row in result)
		{
			demand.prices.Add((int)row.GetField("Price").n);
			demand.revenue.Add((int)row.GetField("Revenue").n);
			demand.demand.Add((int)row.GetField("Quantity").n);
			demand.quality.Add(row.GetField("Quality").n);
		}

		return demand;		
	}

	/// <summary>
	/// Rows from all groups and products go into one flat list. The append order, groups outer and
	/// products inner, is the only grouping added here.
	/// </summary>
	public List<JSONObject> GetCrystalBallData (List<VillageGameModel.Segment> segments , int round , VillageAsset villageAsset)
	{
		List<JSONObject> result = new List<JSONObject>();
		PlayerModel pm = app.model.game.village.player;
		
		for (int villageIndex = 0 ; villageIndex < segments.Count ; villageIndex ++)
		{
			VillageGameModel.Segment segment = segments[villageIndex];
			foreach (MagitechAsset asset in villageAsset.availableProduct)
			{
				Debug.Log ("Environment WTP "+villageAsset.GetPresetWillingToPay(round , villageIndex)+" ROUND "+round);
				// Uses the player's temporary boost plus the village's preset for this round, not
				// the lasting per-player value that GetDemandData adds.
				int presetWilling = segment.tempWillinessToPay[pm.guid] + villageAsset.GetPresetWillingToPay(round , villageIndex);
				List<JSONObject> tempResult = new List<JSONObject>();
				tempResult = attributeManager.CSVSolve(asset , segment , presetWilling);
				result.AddRange (tempResult);
			}
		}
		return result;
	}

	/// <summary>
	/// The request is sent without a callback, so neither the response nor a failure reaches this
	/// code.
	/// </summary>
	public void SendToServer(HTTPMethods method, string url, string json)
    {
        HTTPRequest request = new HTTPRequest(new Uri(url), method);
        request.SetHeader("Content-Type", "application/json");
        request.RawData = Encoding.UTF8.GetBytes(json);
        request.Send();
    }

	/// <summary>
	/// Keeps one record per level under the key "village" plus the level number. An existing record
	/// is replaced only when current coins exceed the stored coins: stored 120 and now 150 replaces
	/// it, while 120 against 120 does not. A first record for the level also sets the level asset's
	/// firstPlay flag.
	/// </summary>
	private void SaveToLocalStorage(JSONObject recordJson)
	{
		JSONObject record = app.model.game.save.gameRecord;
		int level = app.model.game.village.current.level;
		if(record.HasField("village" + level))
		{
			var curObj = record.GetField("village" + level);

			if( curObj.GetField("coins").n < app.model.game.village.player.coins)
			{
				record.SetField("village" + level, recordJson);
			}

		}
		else {
			app.model.game.village.current.firstPlay = true;
			record.SetField("village" + level, recordJson);
		}

		// The whole record is re-encoded to Base64 and written back, in the format that
		// SaveModel.gameRecord decodes.
		PlayerPrefs.SetString("gameRecord", Utility.UtilityGroup.Base64Encode(record.ToString()));

		PlayerPrefs.Save();
	}
	

    /// <summary>
    /// The star count comes from the caller. The local save runs before both network requests, so
    /// it is kept even if they fail.
    /// </summary>
    public void sendVillageDataToServer(int star)
    {
        JSONObject recordJson = new JSONObject(JSONObject.Type.OBJECT);
        recordJson.AddField("id", SystemInfo.deviceUniqueIdentifier);
        recordJson.AddField("coins", app.model.game.village.player.coins);
        recordJson.AddField("username", PlayerPrefs.GetString("username", "Anonymous"));
        recordJson.AddField("level", app.model.game.village.current.level);
        recordJson.AddField("star", star);

		// Save into local storage
		SaveToLocalStorage(recordJson);

        // The same record is sent twice: a POST to the users collection and a PUT to the path for
        // this device identifier.
        SendToServer(HTTPMethods.Post, "http://api.game.example/v1/users", recordJson.ToString());
        SendToServer(HTTPMethods.Put, "http://api.game.example/v1/users/" + SystemInfo.deviceUniqueIdentifier, recordJson.ToString());
    }
}
