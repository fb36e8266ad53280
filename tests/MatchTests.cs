// A whole match against the computer through the start's commands, then the rules.
using System;
using System.Linq;
using System.Text;
using thelab.mvc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using village.utility;
using Xunit;
using Sale = VillageGameModel.Segment.Sale;

public class MatchTests
{
	const string G = "view.ui.main.game.", Customer = G + "villagers.customer.", Items = G + "content.buttons.products.items.";
	const string Store = "call view.ui.modal.store VillageGameStoreModal.", Plus = Store + "AddPrice view.ui.modal.store.content.right.price.plus";
	const string R = "view.ui.main.result.", Dialog = "call view.ui.modal.dialog DialogModal.OnButtonClick view.ui.modal.dialog.content.buttons.", Close = "click view.ui.main.enter.close village-enter.close";
	// During play the enter screen takes no input; the game view's own close button sends the same.
	const string Leave = "click " + G + "content.buttons.close village-enter.close";
	const string Cleared = "{\"village1\":{\"coins\":150,\"level\":1,\"star\":1}}";

	static VillageModel Village { get { return Boot.Scenes.app.model.game.village; } }
	static GameDatabaseModel Db { get { return Boot.Scenes.app.model.game.database; } }
	static VillageGameState State { get { return Village.game.state; } }
	static string Text(string p_path) { return Boot.Scenes.Resolve(p_path).GetComponent<TextMeshProUGUI>().text; }
	static string UIText(string p_path) { return Boot.Scenes.Resolve(p_path).GetComponent<Text>().text; }
	static float Alpha(string p_path) { return Boot.Scenes.Resolve(p_path).GetComponent<CanvasGroup>().alpha; }

	/// <summary>The game scene from the menu, the record saved before it draws the level map.</summary>
	static MagiTech Campaign(string p_record)
	{
		Game.Start("menu");
		if (p_record != null)
			PlayerPrefs.SetString("gameRecord", Convert.ToBase64String(Encoding.UTF8.GetBytes(p_record)));
		return Game.Run("click view.ui.menu.campaign menu.campaign", "wait 2");
	}

	/// <summary>A match at the village of that level, the name already saved.</summary>
	static MagiTech Match(int p_level, string p_record = null)
	{
		Campaign(p_record);
		PlayerPrefs.SetString("username", "Alice");
		return Game.Run("click view.ui.main.level_map.plain.nodes." + p_level + ".circle village.node", "wait 1",
			"click view.ui.scout.enter village.enter", "wait 1", "click view.ui.main.enter.start village-enter.start", "wait 12");
	}

	/// <summary>Quotes the product on the segment the opponent left free, whose villagers are made sure buyers.</summary>
	static int QuoteFree(string p_product, bool p_raise = false)
	{
		var segments = Village.game.segments;
		int free = segments.FindIndex(s => !s.saleQueue.Exists(x => x.seller_id == Village.opponent.guid));
		segments[free].purchaseProbability = 1;
		foreach (var villager in segments[free].villagers) { villager.quality = 8; villager.preferMagicType = "classic"; }
		Game.Run("click " + Items + p_product + " village.product_item", p_raise ? Plus : "wait 0", Store + "Apply",
			"drop " + Customer + free + ".drop village.product@drop " + Items + p_product);
		return free;
	}

	/// <summary>Ends the turn (confirming when nothing is quoted), then steps the trade animation.</summary>
	static void EndTurn(bool p_confirm = false)
	{
		Game.Run("click " + G + "content.buttons.turn-end village.turn-end", p_confirm ? Dialog + "0" : "wait 0", "wait 3");
		for (int i = 0; i < 4 && State == VillageGameState.TheaterTime; i++)
			Game.Run("call " + G + "trade VillageAnimVIew.Next", "wait 3");
	}

	[Fact]
	public void ANodeAsksTheNameOnceThenTheScoutShowsTheVillage()
	{
		var app = Campaign(Cleared);
		Game.Run("click view.ui.main.level_map.plain.nodes.1.circle village.node");
		Assert.IsType<EnterNameModal>(app.view.ui.modal.current);
		Game.Run("type view.ui.modal.name Alice", "call view.ui.modal.name EnterNameModal.Confirm", "wait 1");
		Assert.Equal("Alice", PlayerPrefs.GetString("username"));
		Assert.Equal("Grimble", Text("view.ui.scout.info.scout-panel.fields.target.competitor.name.field"));
		Assert.Equal("Human,Orc", Text("view.ui.scout.info.scout-panel.fields.target.customer.name.field"));

		Game.Run("click view.ui.scout.scout village.scout", "call view.ui.modal.scout VillageScoutModal.SetTab Competitor");
		Game.Run("call view.ui.modal.scout VillageScoutModal.OnToggleClick view.ui.modal.scout.tabs.toggles.info", "wait 1");
		Assert.Equal(new[] { 1f, 0f, 0f }, app.view.ui.modal.GetModal<VillageScoutModal>().tabs.Select(t => t.alpha));
		Game.Run("click view.ui.modal.scout.close modal.close");
		// With the name saved a node goes straight to the scout.
		Game.Run("click view.ui.main.level_map.plain.nodes.2.circle village.node");
		Assert.Null(app.view.ui.modal.current);
		Assert.Equal("Level RIVERSIDE", Text("view.ui.scout.info.header.title"));
	}

	[Fact]
	public void EnterChoosesTheHeroAndStartSetsUpTheMatchAgainstTheComputer()
	{
		var app = Game.Start("game_zh-tw");
		PlayerPrefs.SetString("username", "Alice");
		Game.Run("click view.ui.main.level_map.plain.nodes.1.circle village.node", "click view.ui.scout.enter village.enter", "wait 1");
		Assert.Equal("Aria", Village.player.hero.name);
		Game.Run(Close, "wait 1");
		Assert.False(app.view.ui.village.enter.group.interactable);

		Game.Run("click view.ui.hud.stats.close game-hud.village", "click view.ui.main.level_map.plain.nodes.1.circle village.node", "click view.ui.scout.enter village.enter", "click view.ui.main.enter.start village-enter.start", "wait 12");
		Assert.Equal(VillageGameState.GameUpdate, State);
		Assert.Equal("Meadow", Text(G + "message.title"));
		var opponent = Assert.IsType<OpponentAIBehavior>(Village.opponent);
		Assert.Equal(new[] { 8, 8 }, Village.game.segments.Select(s => s.villagers.Count(v => v.quality >= 3 && v.quality < 8)));
		// The opponent got the same preset and bought more hats (3 coins) for the round.
		Assert.Equal(100 - 3 * (opponent.storage.inventory.Count - 5), opponent.coins);
	}

	[Fact]
	public void ARoundPricesQuotesTradesAndChargesTheRoundEnd()
	{
		var app = Match(1);
		int free = QuoteFree("p-hat", true);
		Sale sale = Village.game.segments[free].saleQueue.Single(s => s.seller_id == Village.player.guid);
		Assert.Equal(new object[] { 19, Storage.Product.Status.Quote }, new object[] { sale.price, sale.product.status });
		string quote = Customer + free + ".player_list.quote_item(Clone)";
		Game.Run("click " + quote + " spell.product", Store + "RemovePrice view.ui.modal.store.content.right.price.minus", Store + "Apply");
		Assert.Equal(9, sale.price);
		Assert.Equal("$9", Text(quote + ".icon.price"));

		// The trade waits for Next on each segment; the round ends after the last.
		Game.Run("click " + G + "content.buttons.turn-end village.turn-end", "wait 8");
		Assert.Equal(VillageGameState.TheaterTime, State);
		// At that segment's visit the player's booth has counted up to the five sold and the new coins.
		while (app.view.ui.village.game.tradeAnim.villager_index != free)
			Game.Run("call " + G + "trade VillageAnimVIew.Next", "wait 5");
		Assert.Equal(new[] { "x5", "145" }, new[] { Text(G + "trade.player.customer.quantity.field"), Text(G + "trade.player.revenue.field") });
		EndTurn();
		Assert.Equal(new object[] { 1, VillageGameState.GameUpdate }, new object[] { Village.game.round, State });
		// Eight buyers, five in stock: five sold at 9, less the salary of two workers.
		Assert.Equal(new[] { 5, 5, 45 }, new[] { sale.quantity, sale.originQuantity, sale.revenue });
		Assert.Empty(Village.player.storage.inventory);
		Assert.Equal(100 + 45 - 10, Village.player.coins);
		Game.Run("hold " + Customer + free + ".icon segment 0.1");
		Assert.Contains("x5", Boot.Scenes.Resolve(Customer + free + ".detail").GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
		// Nothing quoted: the turn ends only on confirm.
		Game.Run("click " + G + "content.buttons.turn-end village.turn-end", Dialog + "1", "wait 1");
		Assert.Equal(VillageGameState.GameUpdate, State);
	}

	[Fact]
	public void TheLastRoundGivesTheResultTheRecordTheRewardAndTheNextVillage()
	{
		var app = Match(2, Cleared);
		QuoteFree("p-potion", true);
		EndTurn();
		Game.Run("call view.ui.modal.event VillageEventModal.Apply");
		EndTurn(true);
		EndTurn(true);
		// Four potions at 24, three rounds' salary: 150 + 96 - 30 = 216, two stars.
		string[] rows = { "revenue", "cost", "profit", "start_cash", "end_cash" };
		Assert.Equal(new[] { "96", "30", "66", "150", "216" }, rows.Select(r => UIText(R + "content.mid." + r + ".player")));
		Assert.Equal(1, Alpha(R + "title.win"));
		JSONObject record = app.model.game.save.gameRecord.GetField("village2");
		Assert.Equal(new[] { 2f, 226 }, new[] { record.GetField("star").n, record.GetField("coins").n });

		Game.Run("call view.ui.main.result VillageResultView.OnButtonClick view.ui.main.result.ok", "wait 1");
		Assert.Equal(1, Alpha(R + "reward"));
		Game.Run("call view.ui.main.result.reward ResultRewardView.Exit", "wait 1");
		Assert.Equal(new[] { 3, 2 }, new[] { Village.nextUnlocked, Village.player.mana });
		Assert.False(Boot.Scenes.Resolve("view.ui.main.level_map.plain.nodes.3.lock").GetComponent<Image>().enabled);
	}

	[Fact]
	public void PauseShowsTheRoundAndLeavingAsksThenAbortsWithoutStars()
	{
		var app = Match(1);
		QuoteFree("p-hat");
		EndTurn();
		Game.Run("click " + G + "content.buttons.pause village-game.pause");
		Assert.Equal("Round 2\n", UIText("view.ui.modal.pause.content.info"));
		Game.Run("click view.ui.modal.pause.close modal.close", Leave);
		Assert.Equal(VillageGameState.Idle, State);
		Game.Run(Dialog + "1");	// No
		Assert.Equal(VillageGameState.GameUpdate, State);
		// 125 coins would earn a star; an aborted match earns none and is not recorded.
		Game.Run(Leave, Dialog + "0", "wait 1");
		Assert.Equal(1, Alpha(R + "title.lose"));
		Assert.False(PlayerPrefs.HasKey("gameRecord"));
	}

	// ---- the rules the match rests on ----

	/// <summary>Four villagers of quality 5 liking p_like see a classic hat (quality 2) at p_price, maybe a rival's offer and a third hat at p_third.</summary>
	[Theory]
	[InlineData("classic", 14, 0, 0, null, 4, 0)]        // 5*2*1.5 - 14 = 1: all buy
	[InlineData("classic", 15, 0, 0, null, 0, 0)]        // no surplus: a visit, no sale
	[InlineData("classic", 15, 2, 0, null, 4, 0)]        // the seller's willingness to pay adds 2
	[InlineData("classic", 14, 0, 16, "p-hat", 4, 0)]    // the rival's hat has no surplus
	[InlineData("classic", 14, 0, 20, "p-potion", 4, 4)] // another product does not compete
	// Two attractive hats contest whatever the rival's unattractive one: villagers of quality just
	// over 5 leave the third hat a surplus of a millionth, so this one's share, over 0.9999, always sells.
	[InlineData("classic", 5, 0, 20, "p-hat", 4, 0, 15, 5.000001f)]
	public void PurchasesFollowTheSurplus(string p_like, int p_price, int p_wtp, int p_rival, string p_rivalProduct, int p_sold, int p_rivalSold, int p_third = 0, float p_quality = 5)
	{
		var app = Game.Start("game_zh-tw");
		Village.current = Db.FindByGUID<VillageAsset>("v-meadow");
		var segment = new VillageGameModel.Segment { asset = Village.current.segments[0], purchaseProbability = 1 };
		segment.tempWillinessToPay["p"] = p_wtp;
		segment.tempWillinessToPay["o"] = 0;
		segment.tempWillinessToPay["t"] = 0;
		for (int i = 0; i < 4; i++) segment.villagers.Add(new VillageGameModel.Villager { quality = p_quality, preferMagicType = p_like });
		Village.game.segments.Add(segment);
		Func<string, string, int, Sale> offer = (seller, product, price) => {
			var sale = new Sale { seller_id = seller, price = price, product = new Storage.Product(Db.FindByGUID<MagitechAsset>(product), 0) { magicType = "classic" } };
			segment.saleQueue.Add(sale);
			return sale;
		};
		Sale mine = offer("p", "p-hat", p_price), rival = p_rivalProduct == null ? new Sale() : offer("o", p_rivalProduct, p_rival);
		if (p_third > 0) offer("t", "p-hat", p_third);
		Village.game.solver.ConductPurchaseDecision(segment);
		Assert.Equal(new[] { p_sold, p_rivalSold }, new[] { mine.quantity, rival.quantity });
	}

	/// <summary>Meadow (100 coins) after a round's salary of 10: stars by the final coins against the targets, in order.</summary>
	[Theory]
	[InlineData(15, 110, 0)]    // 105
	[InlineData(60, 200, 1)]    // 150 reaches the first and third targets, misses the second: the count stops
	[InlineData(60, 140, 3)]
	public void StarsCountTheFinalCoinsAgainstTheTargetsInOrder(int p_revenue, int p_second, int p_stars)
	{
		var app = Game.Start("game_zh-tw");
		var village = Village.current = Db.FindByGUID<VillageAsset>("v-meadow");
		village.second_star_target = p_second;
		PlayerModel player = Village.player;
		player.guid = "p";
		Assert.Empty(Village.game.GetObjectives(player, null));
		player.fixedResources.fixedWorker = 2;
		player.records.Add(new PastRecord(player.fixedResources, 0));
		var sold = new SellerModel.QueueAction(SellerModel.QueueAction.ActionType.Product) { player_id = "p" };
		sold.product.price = p_revenue;
		sold.product.quantity = 1;
		Village.game.queueActionList.Add(sold);
		Assert.Equal(p_stars, Village.game.GetObjectives(player, null).Count);
		Assert.Equal(p_stars > 0, Village.game.IsVictory());
	}

	[Fact]
	public void AWinIsRecordedOnlyWhenBetterAndTheFirstMarksAFirstClear()
	{
		var app = Game.Start("game_zh-tw");
		var village = Village.current = Db.FindByGUID<VillageAsset>("v-riverside");
		Func<int, double> save = coins => {
			Village.player.coins = coins;
			Village.game.data.sendVillageDataToServer(1);
			return app.model.game.save.gameRecord.GetField("village2").GetField("coins").n;
		};
		Assert.Equal(200, save(200));
		Assert.True(village.firstPlay);
		village.firstPlay = false;
		Assert.Equal(200, save(190));
		Assert.Equal(210, save(210));
		Assert.False(village.firstPlay);
	}

	/// <summary>Crossroads (300 coins, 3 workers at 5, 1 machine at 10): each round's record holds what its end charged.</summary>
	[Fact]
	public void RoundRecordsKeepTheMachinesBoughtAndTheSalaryCharged()
	{
		Match(5, "{\"village1\":{\"star\":1},\"village2\":{\"star\":1},\"village3\":{\"star\":1},\"village4\":{\"star\":1}}");
		const string Recruit = "call view.ui.modal.factory.container.frame.recruitment RecruitmentFrame.";
		Func<string, string[]> buy = tab => new[] { "click " + G + "factory modal.factory", "wait 1", "call view.ui.modal.factory FactoryModal.ChangeTab recruitment", Recruit + "SetTab " + tab,
			Recruit + "OnWorkerBClick view.ui.modal.factory.container.frame.recruitment.panel.buttons.plus", Recruit + "OnWorkerBClick view.ui.modal.factory.container.frame.recruitment.panel.buttons.confirm", "click view.ui.modal.factory.close modal.close" };
		PlayerModel player = Village.player;
		// A part-time worker (Hire, 3) stays part-time when a machine is bought.
		Game.Run("click " + G + "content.buttons.spells.items.sp-hire spell.cast", "call view.ui.modal.spell VillageGameSpellModal.SelectAction 1", "call view.ui.modal.spell VillageGameSpellModal.Apply");
		Game.Run(buy("machine"));
		EndTurn(true);
		// The machine bought in round 1 stays, and both were charged with the workers.
		Assert.Equal(new[] { 2, 300 - 100 - 18 - 20 }, new[] { player.machine, player.coins });
		// A worker hired in round 2 leaves round 1's salary as it was charged.
		Game.Run(buy("worker"));
		Assert.Equal(new[] { 18, 20, 20, 20 }, player.records.SelectMany(r => new[] { r.salary, r.maintenance }));
		Assert.Equal(78, player.totalCost);
	}

	[Fact]
	public void RoundEndRefulfilsChargesAndPerishesThenTheEventRaisesWillingness()
	{
		var app = Match(2, Cleared);
		var segment = Village.game.segments[0];
		string me = Village.player.guid, rival = Village.opponent.guid;
		for (int i = 1; i < 8; i++) segment.villagers[i].Purchase(Village.player.storage.inventory[0], 0);
		segment.tempWillinessToPay[me] = 3;
		segment.tempWillinessToPay[rival] = 2;
		EndTurn(true);
		// The seven satisfied (after one who is not) are free again with no purchases; the sales are gone.
		Assert.Equal(segment.villagers.Count, segment.GetVillagerLeft().Count);
		Assert.All(segment.villagers, v => Assert.Empty(v.purchaseSet));
		Assert.Empty(segment.saleQueue);
		// The potions (durability 3) a round nearer perishing.
		Assert.All(Village.player.storage.inventory, p => Assert.Equal(2, p.m_perishability));
		// Round 2's event waits for its modal; "WA" raised the player's reset willingness to 2.
		Assert.IsType<VillageEventModal>(app.view.ui.modal.current);
		Assert.Equal(VillageGameState.RoundPreStart, State);
		Assert.All(Village.game.segments, s => Assert.Equal(2, s.tempWillinessToPay[me]));
		Assert.Equal(0, segment.tempWillinessToPay[rival]);
	}

	[Fact]
	public void TheOpponentBuysItsStockAndQuotesOncePerTurnWhileItHasMana()
	{
		Match(1);
		var opponent = (OpponentAIBehavior)Village.opponent;
		Assert.Equal(opponent.storage.inventory.Count - 5, opponent.records[0].storage.productOrderQueue.Count);
		Func<Sale> quote = () => Village.game.segments.SelectMany(s => s.saleQueue).Single(x => x.seller_id == opponent.guid);
		// Hat quality 2 times the mean customer quality 5.5, plus a bias in [-3, 2).
		Assert.InRange(quote().price, 8, 12);
		Assert.Equal(0, opponent.mana);
		Assert.All(opponent.storage.inventory, p => Assert.Equal(Storage.Product.Status.Quote, p.status));
		// A fixed customer; one quote a turn even with mana left.
		Village.game.segments.ForEach(s => s.saleQueue.Clear());
		opponent.storage.SetProductStatus(Storage.Product.Status.Idle);
		opponent.opponentAsset.customer = "1";
		opponent.mana = 2;
		opponent.TurnReact();
		Assert.Equal(new[] { 1, 1 }, new[] { quote().village_index, opponent.mana });
	}
}
