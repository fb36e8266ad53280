/*
 * Runtime state of one village match. PrepareSegmentData builds a segment for each configured
 * villager group, gives the player and the opponent entries for willingness, boosts and spells,
 * and fills each segment with generated villagers. During rounds, segments hold sale queues and
 * active spells, and the shared queue action list records products and spells for the revenue and
 * objective checks. SegmentRoundEnd clears sales and ages spells, SegmentSpellRecast reapplies
 * live spells through the spell controller, and RefulfillSegment reopens part of the market. State
 * changes are passed to the village controller and to listeners.
 */
using UnityEngine;
using System.Collections.Generic;
using Crystalball;
using System;
using Utility;
using village.utility;
using JsonFx.Json;

public class VillageGameModel : thelab.mvc.Model<MagiTech>
{
	/// <summary>
	/// Backing field for state. Assign through the property, so that the change callbacks fire.
	/// </summary>
	[SerializeField]
	private VillageGameState m_state;

	public float roundTime;
	public float roundTimeMax;

	/// <summary>
	/// Looked up by name through the MVC Assert each time the property is read.
	/// </summary>
	public VillageGameSolver solver
	{
		get
		{
			return Assert<VillageGameSolver>("solver");
		}
	}

	public VillageDataHandler data
	{
		get
		{
			return Assert<VillageDataHandler>("data");
		}
	}

	public VillageGameState state
	{
		get
		{
			return m_state;
		}
		set
		{
			// Assigning the current value again does nothing. Otherwise the controller's
			// OnStateChange runs before the "village.state@change" notification, and both get the
			// previous and the new state.
			if (m_state == value)
				return;
			VillageGameState last = m_state;
			m_state = value;
			Log("ChangeState [" + value + "] last[" + last + "]");
			app.controller.game.village.OnStateChange(last, value);
			Notify("village.state@change", last, value);
		}
	}

	public void DelayState(float p_delay, VillageGameState p_state)
	{
		// Assigns through the property, so the callbacks fire during this call.
		state = p_state;
	}

	public int round;

	public int roundMax
	{
		get
		{
			return app.model.game.village.current.maxRound;
		}
	}

	/// <summary>
	/// One entry per configured group, in the order of the village asset's segments, so list
	/// indices match villager_index elsewhere.
	/// </summary>
	public List<Segment> segments = new List<Segment>();
	/// <summary>
	/// Every queued product and spell action across all rounds; the lookups below filter it by
	/// round, seller and group.
	/// </summary>
	public List<SellerModel.QueueAction> queueActionList = new List<SellerModel.QueueAction>();

	/// <summary>
	/// Sums the revenue of one seller's product actions in one round; spell actions are skipped.
	/// </summary>
	public int GetRevenueFromQueue(int round , string seller_id)
	{
		int result = 0;
		foreach (SellerModel.QueueAction qa in queueActionList)
		{
			if (qa.round == round && qa.player_id == seller_id && qa.actionType == SellerModel.QueueAction.ActionType.Product)
			{
				result += qa.product.revenue;
			}
		}
		return result;
	}

	/// <summary>
	/// The same total over every round; GetObjectives uses it.
	/// </summary>
	public int GetRevenueFromQueue(string seller_id)
	{
		int result = 0;
		foreach (SellerModel.QueueAction qa in queueActionList)
		{
			if (qa.player_id == seller_id && qa.actionType == SellerModel.QueueAction.ActionType.Product)
			{
				result += qa.product.revenue;
			}
		}
		return result;
	}

	/// <summary>
	/// Spell actions by any seller for one round and group; the overload below also filters by
	/// seller guid.
	/// </summary>
	public List<SellerModel.QueueAction> GetSpellQueueFromRound(int round, int villager_id)
	{
		List<SellerModel.QueueAction> result = new List<SellerModel.QueueAction>();
		foreach (SellerModel.QueueAction qa in queueActionList)
		{
			if (qa.round == round && qa.actionType == SellerModel.QueueAction.ActionType.Spell && qa.villager_index == villager_id)
			{
				result.Add(qa);
			}
		}
		return result;
	}

	public List<SellerModel.QueueAction> GetSpellQueueFromRound(string guid ,int round , int villager_id)
	{
		List<SellerModel.QueueAction> result = new List<SellerModel.QueueAction>();
		foreach (SellerModel.QueueAction qa in queueActionList)
		{
			if (qa.round == round && qa.actionType == SellerModel.QueueAction.ActionType.Spell && qa.player_id == guid && qa.villager_index == villager_id)
			{
				result.Add(qa);
			}
		}
		return result;
	}

	/// <summary>
	/// Every action for a group, of any round or type.
	/// </summary>
	public List<SellerModel.QueueAction> GetQueueActionByVillagerIndex(int id)
	{
		List<SellerModel.QueueAction> result = new List<SellerModel.QueueAction>();
		foreach (SellerModel.QueueAction qa in queueActionList)
		{
			if (qa.villager_index == id)
			{
				result.Add(qa);
			}
		}
		return result;
	}

	/// <summary>
	/// Counts unsatisfied villagers across all segments.
	/// </summary>
	public int GetAllVillagerRemaining()
	{
		// Get Villager
		int totalVillager = 0;
		foreach (VillageGameModel.Segment segment in segments)
		{
			totalVillager += segment.GetVillagerLeft().Count;
		}
		return totalVillager; 
	}

	/// <summary>
	/// Returns the stars earned, building on each other. The list is empty when the game is
	/// aborted, the seller is missing or the seller has no records. Coins are the village's
	/// starting coins plus revenue from all product actions minus total cost: 100 + 300 − 150 gives
	/// 250, which against targets 200, 300 and 400 earns Star1 only. Checking stops at the first
	/// target not met, even if a later target is lower.
	/// </summary>
	public List<VillageObjective> GetObjectives(SellerModel seller, SellerModel opponent)
	{
		List<VillageObjective> result = new List<VillageObjective>();
		VillageModel vm = app.model.game.village;

		if (state == VillageGameState.GameAbort)
			return result;
		if (!seller)
			return result;
		if (seller.records.Count <= 0)
			return result;

		float revenue = GetRevenueFromQueue(seller.guid);
		float cost = seller.totalCost;
		float profit = revenue - cost;
		float coins = profit + vm.current.coin;
		
		VillageAsset village = app.model.game.village.current;

		if (coins >= village.first_star_target)
			result.Add (VillageObjective.Star1);
		else
			return result;

		if (coins >= village.second_star_target)
			result.Add (VillageObjective.Star2);
		else
			return result;

		if (coins >= village.third_star_target)
			result.Add (VillageObjective.Star3);
		else
			return result;

		return result;
	}

	public bool IsVictory()
	{
		// In multiplayer a tie counts as a win. In single play, at least one star is needed.
		if (ServerController.isMultiMode)
		{
			VillageModel vm = app.model.game.village;
			return vm.player.coins >= vm.opponent.coins;
		}
		else
		{
			return GetObjectives(app.model.game.village.player, app.model.game.village.opponent).Count >= 1;
		}
	}


    /// <summary>
    /// Works from a copy of the template list. Each new segment gets zero willingness, zero boost
    /// and an empty spell list for exactly these two ids, and Add throws if playerId equals
    /// opponentId. New segments are appended to the existing list, then villagers are generated for
    /// all of them.
    /// </summary>
    public void PrepareSegmentData(VillageAsset villageAsset, string playerId, string opponentId)
    {
		List<VillageAsset.Segment> segmentList = new List<VillageAsset.Segment>(villageAsset.segments);
		for (int i = 0 ; i < segmentList.Count ; i++)
		{
			VillageAsset.Segment segmentTemplate = segmentList[i];
			Segment segment = new Segment();
			segment.asset = segmentTemplate;
            segment.spells.Add(playerId, new List<Segment.Spell>());
            segment.spells.Add(opponentId, new List<Segment.Spell>());
            segment.willinessToPay.Add(playerId, 0);
            segment.willinessToPay.Add(opponentId, 0);
            segment.tempWillinessToPay.Add(playerId, 0);
            segment.tempWillinessToPay.Add(opponentId, 0);
			segment.purchaseProbability = villageAsset.purchaseProbability;
			segments.Add(segment);
		}

		OrganizeSegmentAttr(roundMax, segments);
    }

	public void OrganizeSegmentAttr(int maxRound, List<Segment> segmentList)
	{
		VillageAsset village = app.model.game.village.current;
		// This order must match the weights in magicPrefRange.
		string[] magicType = new string[] {"fire" , "classic","ice"};

		foreach (Segment segment in segmentList)
		{
			for (int n = 0 ; n < segment.asset.people ; n++)
			{
				Villager villager = new Villager();
				// The integer Random.Range excludes its upper bound, so a range of 2 and 5 gives
				// qualities 2, 3 or 4.
				villager.quality = UnityEngine.Random.Range(segment.asset.customerQualityRange[0], segment.asset.customerQualityRange[1]);
				// The three types and the segment's preference range go to the utility's turntable
				// pick.
				villager.preferMagicType = UtilityGroup.PercentageTurntable<string>(magicType, segment.asset.magicPrefRange);
				
				segment.villagers.Add(villager);
			}
		}
	}

	public void RefreshSegment()
	{
		for(int i = 0;i<segments.Count;i++)
		{
			// Asks the customer view to redraw the stats for each segment index.
			app.view.ui.village.game.customer.SetVillagerStats(i);
		}
	}

	/// <summary>
	/// Clears each segment's sales, then lowers every spell's duration by one and drops those at
	/// zero or below. A spell with duration 2 survives one round end and is removed at the second.
	/// The view's queued products are cleared last.
	/// </summary>
	public void SegmentRoundEnd()
	{
		foreach (Segment segment in segments)
		{
			segment.saleQueue.Clear();

			// Reduce duration
			foreach (KeyValuePair<string, List<Segment.Spell>> spell_pair in segment.spells)
			{
				foreach (Segment.Spell spell in spell_pair.Value)
				{
					Debug.Log("Before Spell duration " + spell.duration);
					spell.duration -= 1;
					Debug.Log("After Spell duration " + spell.duration);

				}
				// RemoveAll runs after the inner loop ends, because removing during enumeration
				// would throw.
				spell_pair.Value.RemoveAll(x => x.duration <= 0);
			}
		
		}
		app.view.ui.village.game.customer.ClearQueueProduct();
	}

	/// <summary>
	/// Reapplies the immediate effect of each spell still listed, as cast by the seller found from
	/// the dictionary key. Spells dropped by SegmentRoundEnd are no longer listed, so they are not
	/// reapplied.
	/// </summary>
	public void SegmentSpellRecast()
	{
		foreach (Segment segment in segments)
		{
			foreach (KeyValuePair<string, List<Segment.Spell>> spell_pair in segment.spells)
			{
				SellerModel seller = app.model.game.village.FindPlayerByGUID(spell_pair.Key);
				foreach (Segment.Spell spell in spell_pair.Value)
				{
					app.controller.game.village.spellCtrl.spellHandler.ImmediateEffectSpell(seller, spell.asset, spell.actionIndex, app.model.game.village, spell.extra_info);
				}
			}
		}
	}

	/// <summary>
	/// Boosts and purchases reset for all villagers. Then the first floor(satisfied count ×
	/// percentage) satisfied villagers are marked unsatisfied again; for example, 7 satisfied at 0.5
	/// frees 3.
	/// </summary>
	public void RefulfillSegment(float percentage)
	{
		VillageModel vm = app.model.game.village;

		foreach (Segment segment in segments)
		{
			for (int n = 0 ; n < segment.villagers.Count ; n++)
			{
				// Both sellers' temporary boosts are zeroed here, so promotion effects end unless
				// they are reapplied.
				segment.tempWillinessToPay[vm.player.guid] = 0;
				segment.tempWillinessToPay[vm.opponent.guid] = 0;
				segment.villagers[n].purchaseSet.Clear();
			}
			List<Villager> satisfied = segment.villagers.FindAll(v => v.isSatisfied);
			// The count is based on satisfied villagers, total minus unsatisfied, so it stays
			// within satisfied.Count for percentages up to 1. Villagers are freed from the front
			// of the list, in villager order.
			for (int n = 0 , length = Mathf.FloorToInt((segment.villagers.Count - segment.GetVillagerLeft().Count) * percentage) ; n < length ; n++)
			{
				satisfied[n].isSatisfied = false;
				satisfied[n].purchaseSet.Clear();
			}
		}
	}

	/*
	 * Sub Class
	 */
	
	public class Villager
	{	
		// Output
		public bool isSatisfied;
		/// <summary>
		/// Round of the villager's latest purchase, which CheckDuplicateProduct compares against.
		/// </summary>
		public int satisfiedRound;
		public string preferMagicType;
		public float quality;
		
		public List<Storage.Product> purchaseSet = new List<Storage.Product>();
		public float price;

		/// <summary>
		/// Records a purchase: the product is appended, the round is updated and the villager is
		/// marked satisfied.
		/// </summary>
		public void Purchase(Storage.Product p , int p_round)
		{
			purchaseSet.Add(p);
			satisfiedRound = p_round;
			isSatisfied = true;
		}
	}
	
	/// <summary>
	/// Runtime state for one villager group. Its per-seller dictionaries are keyed by seller guid.
	/// </summary>
	public class Segment
	{
		public VillageAsset.Segment asset;
		public float purchaseProbability;
		public Link link;
		public List<Villager> villagers = new List<Villager>();

		// ENEMY
		public Dictionary<string, int> willinessToPay = new Dictionary<string, int>();
		/// <summary>
		/// Temporary per-seller boost added on top of willinessToPay. Spells raise it and
		/// RefulfillSegment sets it to zero.
		/// </summary>
		public Dictionary<string, int> tempWillinessToPay = new Dictionary<string, int>();
		/// <summary>
		/// Active spells per seller, aged each round by SegmentRoundEnd.
		/// </summary>
		public Dictionary<string, List<Spell>> spells = new Dictionary<string, List<Spell>>();
		public List<Sale> saleQueue = new List<Sale>();

		/// <summary>
		/// Returns indices into villagers, not the villagers themselves, for those not yet
		/// satisfied.
		/// </summary>
		public List<int> GetVillagerLeft()
		{
			List<int> result = new List<int>();
			for (int n = 0 ; n < villagers.Count ; n++)
			{
				if (!villagers[n].isSatisfied)
					result.Add(n);
			}
			return result;
		}

		/// <summary>
		/// True if this seller already has a sale of this asset queued in the segment.
		/// </summary>
		public bool CheckDuplicateSale(string seller_id, string asset_id)
		{
			foreach (Sale sale in saleQueue)
			{
				if (sale.seller_id == seller_id && sale.product.asset.guid == asset_id)
					return true;
			}
			return false;
		}

		/// <summary>
		/// True when a villager bought this owner's product and that villager's latest purchase
		/// round equals round. Only the latest round is kept, so a villager who bought again later
		/// no longer matches the earlier round.
		/// </summary>
		public bool CheckDuplicateProduct(string owner_id, string product_guid, int round)
		{
			foreach (Villager villager in villagers)
			{
				foreach (Storage.Product product in villager.purchaseSet)
				{
					if (product.owner_id == owner_id && product.asset.guid == product_guid && villager.satisfiedRound == round)
						return true;
				}
			}
			return false;
		}

		/*
		 * Sub Class
		 */
		public class Link
		{
			/// <summary>
			/// Null until the first accepted offer, which makes GetMood return "Indifferent".
			/// </summary>
			public SellerModel player;
			public MagitechAsset product;
			public int linkQuality;
			public int linkPrice;
			public string mood;
			public float linkBoost = 1.1f;

			/// <summary>
			/// The starting quality bar comes from the argument; the price starts at 0, meaning no
			/// price is set yet.
			/// </summary>
			public Link(int baseQualityPref)
			{
				linkQuality = baseQualityPref;
			}

			public string GetMood(string player_guid)
			{
				if (player == null)
					return "Indifferent";
				
				if (player.guid == player_guid)
					return "Like";
				else
					return "Dislike";
			}

			/// <summary>
			/// A rival seller takes the link with strictly better quality at no higher price, or
			/// equal or better quality at a strictly lower price. Against quality 5 at price 10, an
			/// offer of 6 at 10 wins, 5 at 9 wins, and 5 at 10 loses. With no linked player, or the
			/// same one, an offer needs quality at least the bar, and a price no higher or no price
			/// set yet.
			/// </summary>
			public void linkQualifier(int p_price , SellerModel p_player , MagitechAsset p_product)
			{
				bool isChangeLink = false;

				// Product quality is truncated to int before the comparisons.
				int quality = (int)p_product.quality;
				if (player != null && p_player.guid != player.guid)	// Damn , better product ,second player
				{
					if ((quality > linkQuality && p_price <= linkPrice) ||
					    (quality >= linkQuality && p_price < linkPrice))
					{
						isChangeLink = true;
					}
				}
				else // First round / Genuis Player
				{
					if (quality >= linkQuality)
					{
						if (p_price <= linkPrice || linkPrice <= 0)
						{
							isChangeLink = true;
						}
					}
				}

				if (isChangeLink)
				{
					linkQuality = quality;
					linkPrice = p_price;
					player = p_player;
					product = p_product;
					Debug.Log("Link To " + player.playerName);
				}
			}
		}

		public class Spell
		{
			public SpellAsset asset;
			public int actionIndex;
			public JSONObject extra_info;
			public int duration;

			/// <summary>
			/// The duration is copied from the asset when the spell is created, then counted down
			/// each round.
			/// </summary>
			public Spell(SpellAsset p_asset, int p_index, JSONObject p_extra)
			{
				this.asset = p_asset;
				this.actionIndex = p_index;
				this.extra_info = p_extra;
				this.duration = this.asset.duration;
			}
		}

		public class Sale
		{	
			public string seller_id;
			public int village_index;
			public Storage.Product product;
			public int price;
			public int quantity;
			public int originQuantity;

			/// <summary>
			/// Uses the current quantity, not originQuantity: 12 × 3 gives 36.
			/// </summary>
			public int revenue
			{
				get
				{
					return price * quantity;
				}
			}

			public float surplus;
		}
	}
}
