/*
 * Holds the village session: the current village asset, the seller list and the child game, player
 * and opponent models found by name. Setting current reloads labor and machine cost and capacity
 * from a resources CSV into static fields, which payroll and maintenance read, and then notifies
 * listeners. The seller lookups search the players list that AssignPlayer fills.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;
using thelab.ui;
using thelab.core;
using thelab.mvc;
using village.utility;

public class VillageModel : Model<MagiTech> {
    private thelab.core.CSVFile resourseCSV;

    public int turn;
    /// <summary>
    /// These statics are shared by every instance and are only filled when current is set.
    /// </summary>
    public static int laborCost;
    public static int machineCost;
    public static int laborCapacity;
    public static int machineCapacity;
    
    [SerializeField]
    private VillageAsset m_current;
    public int nextUnlocked;

    public List<SellerModel> players = new List<SellerModel>();

    public VillageModel(){
    }

    public VillageGameModel game {
        get { return Assert<VillageGameModel>("game"); }
    }

    public OpponentModel opponent {
        get { return Assert<OpponentModel>("opponent"); }
    }
    
    public OpponentModel[] opponents {
        get {
            return transform.Find("opponent").GetComponentsInChildren<OpponentModel>();
        }
    }
    
    public PlayerModel player {
        get { return Assert<PlayerModel>("player"); }
    }
    
    public void AssignPlayer(bool isPlayerFirst)
    {
        // The list is rebuilt with the player at index 0 and the single opponent model at index 1,
        // whatever the argument.
        players.Clear();
        players.Add(player);
        players.Add(opponent);
    }
    
    public SellerModel FindPlayerByGUID(string p_guid) {
        for (var i = 0; i < players.Count; ++i) {
            if (players[i].guid == p_guid) {
                return players[i];
            }
        }
        
        Log("FindByGUID [" + p_guid + "] not found!");
        // The solver uses the returned seller directly, so every sale's seller_id needs a match in
        // players.
        return null;
    }

    public int GetPlayerIndex(string p_guid){
        for (var i = 0; i < players.Count; i++)
        {
            if (players[i].guid == p_guid)
            {
                return i;
            }
        }
        // A guid that is not found also gives 0, the player's index.
        return 0;
    }

    public VillageAsset current {
        get { return m_current; }
        set {
            m_current = value;
            // Row 0 of the CSV gives costs and row 1 gives capacities.
            resourseCSV = new thelab.core.CSVFile(Resources.Load<TextAsset>("Database/magitech-db - resources").text);
            laborCost = resourseCSV.Get<int>(0, "Labor");
            laborCapacity = resourseCSV.Get<int>(1, "Labor");
            machineCost = resourseCSV.Get<int>(0, "Machine");
            machineCapacity = resourseCSV.Get<int>(1, "Machine");
            // Listeners are notified only after the new costs are loaded.
            Notify("village.change@click");
        }
    }
}
