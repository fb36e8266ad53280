/*
 * Keeps one segment's villagers together with their satisfaction state and purchases, and per-key
 * moods and spell lists. GetVillagerLeft gives the positions of villagers still unsatisfied, and
 * CheckDublicateProduct tells whether an owner's product was already bought in a given round.
 */
using UnityEngine;
using village.utility;
using System.Collections.Generic;

public class SegmentModel {

	public VillageAsset.Segment asset;
	public int designPreference;
	public int protectionPreference;
	public List<Villager> villagers = new List<Villager>();
	public Dictionary<string, string> mood = new Dictionary<string, string>();
    public Dictionary<string, List<SpellAsset>> spells = new Dictionary<string, List<SpellAsset>>();
	
	public SegmentModel(){
	}

	/// <summary>
	/// Gets the index of the villager list that not yet satisfied.
	/// </summary>
	/// <returns>The villager index.</returns>
	public List<int> GetVillagerLeft(){
		// The result holds indices into villagers, not the villagers themselves, and is empty when
		// all are satisfied.
		List<int> left = new List<int>();;
		for(int i=0;i<villagers.Count;i++){
			if (villagers[i].isSatisfied==false){
				left.Add(i);
			}
		}
		return left;
	}

	public bool CheckDublicateProduct(string owner_id, string product_guid, int round){
		
        foreach(Villager vlgr in villagers){
            foreach(Storage.Product p in vlgr.purchaseSet)
            {
                // A match needs the owner, the product guid and a villager satisfied in that same
                // round.
                if (p.owner_id == owner_id && p.asset.guid == product_guid  && vlgr.satisfiedRound == round)
                {
                    return true;
                }
            }
		}
		return false;
	}
    
    public class Sale
    {
        public int revenue
        {
            // Revenue is derived and never stored: price 8 and quantity 3 give 24.
            get { return price * quantity; }
        }
        public Storage.Product product;
        public int price;
        public int quantity;
    }

	public class Villager {
		public bool isSatisfied = false;
        public List<Storage.Product> purchaseSet = new List<Storage.Product>();
        public int satisfiedRound = 0;
	}
}
