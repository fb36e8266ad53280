/*
 * Checks the game's rule code directly on models built in memory, with no scene loaded. Each test
 * first calls Host.Reset, then builds its assets and sellers through the Asset and Seller helpers.
 * These helpers put each object on a new GameObject and set only the fields the rules read.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using village.utility;
using Xunit;
using Segment = VillageGameModel.Segment;

/// <summary>The game's rules that need no scene: storage, factory, segments, presets, preferences.</summary>
public class RulesTests
{
	/// <summary>
	/// Defaults of cost 1, durability 3 and quality 1 let each test pass only the one field it
	/// checks.
	/// </summary>
	static MagitechAsset Asset(string p_guid, int p_cost = 1, float p_durability = 3, float p_quality = 1)
	{
		var asset = new GameObject(p_guid).AddComponent<MagitechAsset>();
		asset.guid = p_guid;
		asset.cost = p_cost;
		asset.durability = p_durability;
		asset.quality = p_quality;
		return asset;
	}

	static SellerModel Seller(string p_guid)
	{
		var seller = new GameObject(p_guid).AddComponent<SellerModel>();
		seller.guid = p_guid;
		return seller;
	}

	[Fact]
	public void StorageCountsOrdersAndRemovesByProductAndMagicType()
	{
		Host.Reset();
		var storage = new Storage();
		MagitechAsset a = Asset("a", 4), b = Asset("b", 7);
		storage.Order(a, "p", "fire", 1);
		storage.Order(a, "p", "ice", 1);
		storage.Order(b, "p", "fire", 1);
		// Queue counts are kept per product guid and magic type, so the ice order and b's order
		// are not counted; ordering leaves the inventory empty.
		Assert.Equal(1, storage.GetQueueCount("a", "fire"));
		Assert.Empty(storage.inventory);

		for (int i = 0; i < 3; i++)
			storage.Add(a, "p", "fire", i);
		storage.Add(a, "p", "ice", 2);
		storage.Add(b, "p", "fire", 2);
		Assert.Equal(3, storage.GetStoredCount("a", "fire"));
		// The distinct pairs are a/fire, a/ice and b/fire.
		Assert.Equal(3, storage.GetUniqueProducts(storage.inventory).Count);
		// Round 2 holds one a/fire item, the a/ice item and the b/fire item.
		Assert.Equal(3, storage.GetProductByRound(2).Count);

		storage.Remove(a, "fire", 5, storage.inventory);   // more than stored: takes what there is
		Assert.Equal(0, storage.GetStoredCount("a", "fire"));
		Assert.Equal(1, storage.GetStoredCount("a", "ice"));
		Assert.Equal(1, storage.GetStoredCount("b", "fire"));
	}

	[Fact]
	public void StorageStatusTypeAndPerishing()
	{
		Host.Reset();
		var storage = new Storage();
		MagitechAsset a = Asset("a", p_durability: 2), b = Asset("b", p_durability: 1);
		storage.Add(a, "p", "classic", 0);
		storage.Add(a, "p", "fire", 0);
		storage.Add(b, "p", "classic", 0);

		storage.SetProductStatus("a", "classic", Storage.Product.Status.Quote);
		// With a/classic quoted, a has one free item (fire), and the whole storage has two (a/fire
		// and b/classic).
		Assert.Equal(1, storage.GetFreeStatusCount("a"));
		Assert.Equal(2, storage.GetFreeStatusCount());
		// Moves a's fire item to ice.
		storage.SetProductType("a", "ice", "fire");
		Assert.Equal(1, storage.GetStoredCount("a", "ice"));
		// The overload without guid and type sets every item back to Idle.
		storage.SetProductStatus(Storage.Product.Status.Idle);
		Assert.Equal(2, storage.GetFreeStatusCount("a"));

		storage.PerishHanlder();   // durability 1 goes after one round, 2 after two
		// After one call, b (durability 1) is gone and both a items remain.
		Assert.Equal(new[] { "a", "a" }, storage.inventory.Select(p => p.asset.guid));
		storage.PerishHanlder();
		Assert.Empty(storage.inventory);
	}

	[Fact]
	public void FactoryMakesNothingWithoutLabourAndMultipliesByMachines()
	{
		Host.Reset();
		MagitechAsset asset = Asset("a", 3);
		asset.batchSize = 5;
		var factory = new FactoryModel(null);
		// Zero labour gives zero units and zero cost, whatever the machines.
		Assert.Equal(new[] { 0, 0 }, factory.GetCostQuantity(asset, 0, 4, null));
		// The 60 equals the 20 units at the asset cost of 3.
		Assert.Equal(new[] { 20, 60 }, factory.GetCostQuantity(asset, 2, 1, null));
	}

	[Fact]
	public void SegmentVillagersSalesAndPurchases()
	{
		Host.Reset();
		MagitechAsset a = Asset("a");
		var segment = new Segment();
		for (int i = 0; i < 3; i++)
			segment.villagers.Add(new VillageGameModel.Villager());
		var product = new Storage.Product(a, Storage.Product.Status.Quote) { owner_id = "p" };
		segment.villagers[1].Purchase(product, 2);
		// Only villager 1 bought, so villagers 0 and 2 are left.
		Assert.Equal(new List<int> { 0, 2 }, segment.GetVillagerLeft());
		// A duplicate needs the same owner, the same asset and the same value as the purchase's 2.
		Assert.True(segment.CheckDuplicateProduct("p", "a", 2));
		Assert.False(segment.CheckDuplicateProduct("p", "a", 1));
		Assert.False(segment.CheckDuplicateProduct("o", "a", 2));

		var sale = new Segment.Sale { seller_id = "p", product = product };
		segment.saleQueue.Add(sale);
		// Sales are matched by seller id and by the product's asset guid.
		Assert.True(segment.CheckDuplicateSale("p", "a"));
		Assert.False(segment.CheckDuplicateSale("o", "a"));
	}

	[Fact]
	public void LinkGoesToTheBetterOfferAndTellsTheMood()
	{
		Host.Reset();
		SellerModel p = Seller("p"), o = Seller("o");
		var link = new Segment.Link(2);
		// Before any offer, every seller reads Indifferent.
		Assert.Equal("Indifferent", link.GetMood("p"));
		link.linkQualifier(10, p, Asset("low", p_quality: 1));     // below the base quality
		Assert.Null(link.player);
		link.linkQualifier(10, p, Asset("q3", p_quality: 3));      // no price yet: any price
		Assert.Same(p, link.player);
		Assert.Equal("Like", link.GetMood("p"));
		Assert.Equal("Dislike", link.GetMood("o"));
		link.linkQualifier(12, p, Asset("q3b", p_quality: 3));     // the holder may not raise the price
		Assert.Equal(10, link.linkPrice);

		link.linkQualifier(10, o, Asset("q3o", p_quality: 3));     // a rival needs better, not equal
		Assert.Same(p, link.player);
		link.linkQualifier(11, o, Asset("q4o", p_quality: 4));     // better, but dearer
		Assert.Same(p, link.player);
		link.linkQualifier(9, o, Asset("q3c", p_quality: 3));      // equal quality, cheaper
		Assert.Same(o, link.player);
		link.linkQualifier(9, p, Asset("q4", p_quality: 4));       // better at the same price
		Assert.Same(p, link.player);
		// The winning quality of 4 is what the link now holds.
		Assert.Equal(4, link.linkQuality);
	}

	[Theory]
	[InlineData(0, 2, 5)]
	[InlineData(2, 0, 0)]   // a round past the list
	[InlineData(0, 3, 0)]   // a segment past the round's entries
	public void PresetWillingnessToPayPerRoundAndSegment(int p_round, int p_segment, int p_expected)
	{
		Host.Reset();
		var village = new GameObject("village").AddComponent<VillageAsset>();
		// There is one entry per round, each a colon-separated list per segment: round 0, segment
		// 2 reads the 5 of "3:0:5"; round 2 and segment 3 lie past the data and give 0.
		village.willingToPay = new[] { "3:0:5", "10:20" };
		Assert.Equal(p_expected, village.GetPresetWillingToPay(p_round, p_segment));
	}

	/// <summary>
	/// Quality differences below, at and above zero map to stats 1, 2 and 3.
	/// </summary>
	[Theory]
	[InlineData(-0.5f, 1)]
	[InlineData(0f, 2)]
	[InlineData(1f, 3)]
	public void PreferenceStatOfAQualityDifference(float p_difference, int p_stat)
	{
		Host.Reset();
		Assert.Equal(p_stat, new GameObject().AddComponent<PreferenceModel>().GetStat(p_difference));
	}

	/// <summary>
	/// A classic product against a fire preference keeps a plus of 1, while fire against ice gives
	/// 0.75.
	/// </summary>
	[Theory]
	[InlineData("classic", "fire", 1f)]
	[InlineData("fire", "ice", 0.75f)]
	public void PreferencePlusOfAMagicType(string p_type, string p_preferred, float p_plus)
	{
		Host.Reset();
		Assert.Equal(p_plus, new GameObject().AddComponent<PreferenceModel>().GetPrefPlus(p_type, p_preferred));
	}
}
