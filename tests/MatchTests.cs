using System;
using System.Collections.Generic;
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
	const string Game_ = "view.ui.main.game.", Customer = Game_ + "villagers.customer.", Hat = Game_ + "content.buttons.products.items.p-hat";
	const string Store = "call view.ui.modal.store VillageGameStoreModal.", Dialog = "call view.ui.modal.dialog DialogModal.OnButtonClick view.ui.modal.dialog.content.buttons.";

	class States : Controller
	{
		public List<VillageGameState> seen = new List<VillageGameState>();
		public override void OnNotification(string p_event, UnityEngine.Object p_target, params object[] p_data)
		{
			if (p_event == "village.state@change") seen.Add((VillageGameState)p_data[1]);
		}
	}

	static MagiTech App { get { return Boot.Scenes.app; } }
	static VillageModel Village { get { return App.model.game.village; } }
	static string Text(string p_path) { return Boot.Scenes.Resolve(p_path).GetComponent<TextMeshProUGUI>().text; }
	static string UIText(string p_path) { return Boot.Scenes.Resolve(p_path).GetComponent<Text>().text; }
	static float Alpha(string p_path) { return Boot.Scenes.Resolve(p_path).GetComponent<CanvasGroup>().alpha; }

	/// <summary>A match at the village of that level, the name already saved.</summary>
	static MagiTech Match(int p_level, string p_record = null)
	{
		Game.Start("game_zh-tw");
		PlayerPrefs.SetString("username", "Alice");
		if (p_record != null)
			PlayerPrefs.SetString("gameRecord", Convert.ToBase64String(Encoding.UTF8.GetBytes(p_record)));
		return Game.Run("click view.ui.main.level_map.plain.nodes." + p_level + ".circle village.node", "wait 1",
			"click view.ui.scout.enter village.enter", "wait 1", "click view.ui.main.enter.start village-enter.start", "wait 12");
	}

	/// <summary>The segment the opponent left free this round, its villagers made sure buyers (quality 8, liking classic goods).</summary>
	static int FreeSegment()
	{
		var segments = Village.game.segments;
		int free = segments.FindIndex(s => !s.saleQueue.Exists(x => x.seller_id == Village.opponent.guid));
		segments[free].purchaseProbability = 1;
		foreach (var villager in segments[free].villagers) { villager.quality = 8; villager.preferMagicType = "classic"; }
		return free;
	}

	/// <summary>Ends the turn (confirming when nothing is quoted) and steps the trade animation through its segments.</summary>
	static void EndTurn(bool p_confirm = false)
	{
		Game.Run("click " + Game_ + "content.buttons.turn-end village.turn-end");
		if (p_confirm) Game.Run(Dialog + "0");
		Game.Run("wait 3");
		for (int i = 0; i < 4 && Village.game.state == VillageGameState.TheaterTime; i++)
			Game.Run("call " + Game_ + "trade VillageAnimVIew.Next", "wait 3");
	}

	[Fact]
	public void ANodeAsksTheNameOnceThenTheScoutShowsTheVillage()
	{
		var app = Game.Start("game_zh-tw");
		Game.Run("click view.ui.main.level_map.plain.nodes.1.circle village.node");
		Assert.IsType<EnterNameModal>(app.view.ui.modal.current);
		Game.Run("type view.ui.modal.name Alice", "call view.ui.modal.name EnterNameModal.Confirm", "wait 1");
		Assert.Equal("Alice", PlayerPrefs.GetString("username"));
		Assert.Equal("Level MEADOW", Text("view.ui.scout.info.header.title"));
		Assert.Equal(app.model.lang.GetTextValue("level1.desc"), UIText("view.ui.scout.info.scout-panel.fields.description"));
		Assert.Equal("Grimble", Text("view.ui.scout.info.scout-panel.fields.target.competitor.name.field"));
		Assert.Equal("Human,Orc", Text("view.ui.scout.info.scout-panel.fields.target.customer.name.field"));

		Game.Run("click view.ui.scout.scout village.scout", "call view.ui.modal.scout VillageScoutModal.SetTab Competitor", "wait 1");
		var scout = app.view.ui.modal.GetModal<VillageScoutModal>();
		Assert.Equal(new[] { false, false, true }, scout.toggles.Select(t => t.isOn));
		Game.Run("call view.ui.modal.scout VillageScoutModal.OnToggleClick view.ui.modal.scout.tabs.toggles.info", "wait 1");
		Assert.Equal(new[] { 1f, 0f, 0f }, scout.tabs.Select(t => t.alpha));
		Game.Run("click view.ui.modal.scout.close modal.close", "click view.ui.scout.change village.change");
		Assert.True(app.view.ui.scout.group.interactable);
		// A second node goes straight to the scout.
		Game.Run("click view.ui.main.level_map.plain.nodes.2.circle village.node");
		Assert.Null(app.view.ui.modal.current);
		Assert.Equal("Level RIVERSIDE", Text("view.ui.scout.info.header.title"));
	}

	[Fact]
	public void EnterChoosesTheHeroAndStartSetsUpTheMatchAgainstTheComputer()
	{
		var app = Game.Start("game_zh-tw");
		PlayerPrefs.SetString("username", "Alice");
		var states = app.controller.gameObject.AddComponent<States>();
		Game.Run("click view.ui.main.level_map.plain.nodes.1.circle village.node", "click view.ui.scout.enter village.enter", "wait 1");
		Assert.Equal("Aria", Village.player.hero.name);
		Assert.False(Boot.Scenes.Resolve("view.ui.main.enter.content.panels.heroList.Mira").GetComponent<Button>().interactable);
		Game.Run("click view.ui.main.enter.close village-enter.close", "wait 1");
		Assert.False(app.view.ui.village.enter.group.interactable);

		Game.Run("click view.ui.scout.enter village.enter", "click view.ui.main.enter.start village-enter.start", "wait 1");
		Assert.Equal("Meadow", Text(Game_ + "message.title"));
		Assert.Equal("?", Text(Game_ + "message.opponent.name"));
		Game.Run("wait 11");
		Assert.Equal(new[] { VillageGameState.GameStart, VillageGameState.RoundPreStart, VillageGameState.RoundStart, VillageGameState.GameUpdate }, states.seen);
		var opponent = Assert.IsType<OpponentAIBehavior>(Village.opponent);
		Assert.Equal("Grimble", opponent.opponentAsset.name);
		Assert.Equal("Grimble", Text(Game_ + "message.opponent.name"));
		Assert.Equal(new[] { 8, 8 }, Village.game.segments.Select(s => s.villagers.Count(v => v.quality >= 3 && v.quality < 8)));
		Assert.Equal(5, Village.player.storage.inventory.Count);
		Assert.Equal(100, Village.player.coins);
		// The opponent got the same preset and bought more for this round.
		Assert.Equal(100 - 3 * (opponent.storage.inventory.Count - 5), opponent.coins);
	}

	[Fact]
	public void ARoundPricesQuotesTradesAndChargesTheRoundEnd()
	{
		var app = Match(1);
		int free = FreeSegment();
		Assert.Contains(Village.game.segments, s => s.saleQueue.Exists(x => x.seller_id == Village.opponent.guid));
		Game.Run("click " + Hat + " village.product_item", Store + "AddPrice x", Store + "Apply",
			"drop " + Customer + free + ".drop village.product@drop " + Hat);
		Sale sale = Village.game.segments[free].saleQueue.Single(s => s.seller_id == Village.player.guid);
		Assert.Equal(19, sale.price);
		Assert.Equal(Storage.Product.Status.Quote, sale.product.status);
		Assert.Null(Boot.Scenes.Resolve(Game_ + "content.buttons.products.items").transform.Find("p-hat"));
		string quote = Customer + free + ".player_list.quote_item(Clone)";
		Game.Run("click " + quote + " spell.product", Store + "RemovePrice x", Store + "Apply");
		Assert.Equal(9, sale.price);
		Assert.Equal("$9", Text(quote + ".icon.price"));

		Game.Run("click " + Game_ + "content.buttons.turn-end village.turn-end", "wait 8");
		Assert.Equal(VillageGameState.TheaterTime, Village.game.state);
		EndTurn();
		Assert.Equal(1, Village.game.round);
		Assert.Equal(VillageGameState.GameUpdate, Village.game.state);
		// Eight buyers, five in stock: all five sold at 9, less the salary of two workers.
		Assert.Equal(5, sale.quantity);
		Assert.Empty(Village.player.storage.inventory);
		Assert.Equal(100 + 45 - 10, Village.player.coins);
		Game.Run("hold " + Customer + free + ".icon segment 0.1");
		Assert.Contains("x5", Boot.Scenes.Resolve(Customer + free + ".detail").GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));

		// Nothing quoted: the turn ends only on confirm.
		Game.Run("click " + Game_ + "content.buttons.turn-end village.turn-end", Dialog + "1", "wait 1");
		Assert.Equal(VillageGameState.GameUpdate, Village.game.state);
	}

	[Fact]
	public void TheLastRoundGivesTheResultTheRecordTheRewardAndTheNextVillage()
	{
		var app = Match(2, "{\"village1\":{\"coins\":150,\"level\":1,\"star\":1}}");
		int free = FreeSegment();
		Game.Run("click " + Game_ + "content.buttons.products.items.p-potion village.product_item", Store + "AddPrice x", Store + "Apply",
			"drop " + Customer + free + ".drop village.product@drop " + Game_ + "content.buttons.products.items.p-potion");
		EndTurn();
		Game.Run("call view.ui.modal.event VillageEventModal.Apply");
		EndTurn(true);
		EndTurn(true);
		// Four potions at 24, three rounds of salary: 150 + 96 - 30 = 216, two stars.
		string[] rows = { "revenue", "cost", "profit", "start_cash", "end_cash" };
		Assert.Equal(new[] { "96", "30", "66", "150", "216" }, rows.Select(r => UIText("view.ui.main.result.content.mid." + r + ".player")));
		Assert.Equal(1, Alpha("view.ui.main.result.title.win"));
		JSONObject record = app.model.game.save.gameRecord.GetField("village2");
		Assert.Equal(2, record.GetField("star").n);
		Assert.Equal(150 + 96 - 20, record.GetField("coins").n);

		Game.Run("call view.ui.main.result VillageResultView.OnButtonClick view.ui.main.result.ok", "wait 1");
		Assert.Equal(1, Alpha("view.ui.main.result.reward"));
		Assert.EndsWith(app.model.lang.GetTextValue("hero.Mira.name"), UIText("view.ui.main.result.reward.info.title"));
		Game.Run("call view.ui.main.result.reward ResultRewardView.Exit", "wait 1");
		Assert.Equal(3, Village.nextUnlocked);
		Assert.Equal(2, Village.player.mana);
		Assert.False(Boot.Scenes.Resolve("view.ui.main.level_map.plain.nodes.3.lock").GetComponent<Image>().enabled);
	}

	[Fact]
	public void PauseShowsTheRoundAndLeavingAsksThenAbortsWithoutStars()
	{
		var app = Match(1);
		int free = FreeSegment();
		Game.Run("drop " + Customer + free + ".drop village.product@drop " + Hat);
		EndTurn();
		Game.Run("click " + Game_ + "content.buttons.pause village-game.pause");
		Assert.Equal("Round 2\n", UIText("view.ui.modal.pause.content.info"));
		Game.Run("click view.ui.modal.pause.close modal.close", "click view.ui.main.enter.close village-enter.close");
		Assert.Equal(VillageGameState.Idle, Village.game.state);
		Game.Run(Dialog + "1");
		Assert.Equal(VillageGameState.GameUpdate, Village.game.state);
		// 125 coins would earn a star, but an aborted match earns none.
		Game.Run("click view.ui.main.enter.close village-enter.close", Dialog + "0", "wait 1");
		Assert.Equal(1, Alpha("view.ui.main.result.title.lose"));
		Assert.Equal("45", UIText("view.ui.main.result.content.mid.revenue.player"));
		Assert.False(PlayerPrefs.HasKey("gameRecord"));
		Assert.Equal(VillageGameState.Idle, Village.game.state);
	}
}
