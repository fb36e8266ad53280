// Spells in a match against the computer: cast through the start's commands, then the rules.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SpellTests
{
	/// <summary>
	/// Path prefix of the match screen; the spell bar and segment paths extend it.
	/// </summary>
	const string G = "view.ui.main.game.";
	const string Spells = G + "content.buttons.spells.items.";
	const string Modal = "view.ui.modal.spell";

	/// <summary>A match at the village of that level (the levels before it cleared), round 1 in play.</summary>
	static MagiTech Match(int p_level, string p_hero = null)
	{
		Game.Start("menu");
		// Builds a save that clears every level before p_level with one star and 200 coins; for
		// level 3 it holds village1 and village2.
		string record = string.Join(",", Enumerable.Range(1, p_level - 1).Select(i => "\"village" + i + "\":{\"star\":1,\"coins\":200}"));
		PlayerPrefs.SetString("username", "Alice");
		// The game reads the record as Base64-encoded JSON.
		PlayerPrefs.SetString("gameRecord", Utility.UtilityGroup.Base64Encode("{" + record + "}"));
		Game.Run("click view.ui.menu.campaign menu.campaign", "wait 2", "click view.ui.main.level_map.plain.nodes." + p_level + ".circle village.node",
			"wait 1", "click view.ui.scout.enter village.enter", "wait 1");
		// A hero is clicked only when one is named; otherwise the start screen's selection stands.
		if (p_hero != null)
			Game.Run("click view.ui.main.enter.content.panels.heroList." + p_hero);
		return Game.Run("click view.ui.main.enter.start village-enter.start", "wait 12");
	}

	static void Quote(string p_product, int p_segment)
	{
		string item = G + "content.buttons.products.items." + p_product;
		// Selects the product, applies the store modal, then drops the item on the segment's drop
		// zone to quote it there.
		Game.Run("click " + item + " village.product_item", "call view.ui.modal.store VillageGameStoreModal.Apply",
			"drop " + G + "villagers.customer." + p_segment + ".drop village.product " + item);
	}

	/// <summary>Drops the spell on the segment (or its first quote), picks the action by its button and applies.</summary>
	static void Cast(string p_spell, string p_notification, int p_segment, string p_action)
	{
		// Customer spells land on the segment icon, and product spells on the first quote in the
		// segment's list.
		string zone = G + "villagers.customer." + p_segment + (p_notification == "spell.customer" ? ".icon" : ".player_list.quote_item(Clone)");
		// The action is chosen by clicking its named button in the spell modal before Apply.
		Game.Run("drop " + zone + " " + p_notification + " " + Spells + p_spell, "click " + Modal + ".content.frame.main.info.buttons." + p_action,
			"call " + Modal + " VillageGameSpellModal.Apply");
	}

	static void EndRound(MagiTech p_app)
	{
		VillageGameModel g = p_app.model.game.village.game;
		// The round before ending, compared below to see when the next one begins.
		int round = g.round;
		Game.Run("click " + G + "content.buttons.turn-end village.turn-end");
		// With nothing quoted the round ends on confirm.
		if (p_app.view.ui.modal.current is DialogModal)
			Game.Run("call view.ui.modal.dialog DialogModal.OnButtonClick view.ui.modal.dialog.content.buttons.0");
		// Steps the trade animation once a second until the round number changes, giving up after
		// 30 steps so that a round that never advances cannot loop forever.
		for (int i = 0; i < 30 && g.round == round; i++)
			Game.Run("wait 1", "call " + G + "trade VillageAnimVIew.Next");
	}

	[Fact]
	public void PromotionDroppedOnASegmentRaisesItsWillingnessToPay()
	{
		var app = Match(3);
		var vm = app.model.game.village;
		Cast("sp-promotion", "spell.customer", 1, "Festival");

		var segment = vm.game.segments[1];
		// Festival raises the player's temporary willingness to pay in segment 1 to 4, and in no
		// other segment or for any other seller.
		Assert.Equal(4, segment.tempWillinessToPay[vm.player.guid]);
		Assert.Equal(0, vm.game.segments[0].tempWillinessToPay[vm.player.guid]);
		Assert.Equal(0, segment.tempWillinessToPay[vm.opponent.guid]);
		// The cast spell leaves the player's hand.
		Assert.DoesNotContain(vm.player.spells, s => s.name == "Promotion");
		Assert.True(Boot.Scenes.Resolve(G + "villagers.customer.1.promo_effect").GetComponent<Image>().enabled);
		// Exactly one queued action records the cast on villager 1 by the player.
		var action = vm.game.queueActionList.Single();
		Assert.Equal(1, action.villager_index);
		Assert.Equal(vm.player.guid, action.player_id);
	}

	[Fact]
	public void PricingDroppedOnAQuoteChangesItsPrice()
	{
		var app = Match(3);
		var vm = app.model.game.village;
		Quote("p-hat", 2);
		Cast("sp-pricing", "spell.product", 2, "Premium");

		var sale = vm.game.segments[2].saleQueue.Single(s => s.seller_id == vm.player.guid);
		// Premium sets both the quote's price and the player's setting for the hat to 11, and the
		// quote label shows it.
		Assert.Equal(11, sale.price);
		Assert.Equal(11, vm.player.assetSetting["p-hat"]);
		Assert.Equal("$11", Boot.Scenes.Resolve(G + "villagers.customer.2.player_list.quote_item(Clone).icon.price").GetComponent<TMPro.TextMeshProUGUI>().text);
		// Cast where the hat is not quoted, it keeps the price set.
		var json = new JSONObject();
		json.AddField("product_name", "Hat");
		json.AddField("villager_index", 0);
		// Calls the spell handler directly with segment 0, where no hat is quoted.
		new SpellHandler().ImmediateEffectSpell(vm.player, app.model.game.database.FindByGUID<SpellAsset>("sp-pricing"), 0, vm, json);
		Assert.Equal(11, vm.player.assetSetting["p-hat"]);
	}

	[Fact]
	public void DifferentiationDroppedOnAQuoteChangesItsMagicType()
	{
		// Hero Mira is picked for this match.
		var app = Match(3, "Mira");
		var vm = app.model.game.village;
		Quote("p-hat", 0);
		Cast("sp-differentiation", "spell.product", 0, "Ice");

		Assert.Equal("ice", vm.game.segments[0].saleQueue.Single(s => s.seller_id == vm.player.guid).product.magicType);
		// All 5 hats in storage change with the quote, and none stay classic.
		Assert.Equal(5, vm.player.storage.GetProductByGUID("p-hat", "ice").Count);
		Assert.Empty(vm.player.storage.GetProductByGUID("p-hat", "classic"));
		var quote = Boot.Scenes.Resolve(G + "villagers.customer.0.player_list.quote_item(Clone)");
		// The quote's tag list holds the magic type at index 3, and the icon's sprite follows it.
		Assert.Equal("ice", quote.GetComponent<StringTag>().tagList[3]);
		Assert.Equal("hat_ice", quote.transform.Find("icon").GetComponent<Image>().sprite.name);
	}

	[Fact]
	public void HireClickedHiresAWorkerForItsDuration()
	{
		var app = Match(3);
		var vm = app.model.game.village;
		// Hire is cast by a click; SelectAction 1 picks its action before Apply.
		Game.Run("click " + Spells + "sp-hire spell.cast", "call " + Modal + " VillageGameSpellModal.SelectAction 1", "call " + Modal + " VillageGameSpellModal.Apply");

		// The three workers plus one part-time worker.
		Assert.Equal(4, vm.player.worker);
		Assert.Equal("4", Boot.Scenes.Resolve(G + "content.player.worker").GetComponent<TMPro.TextMeshProUGUI>().text);
		var worker = vm.player.fixedResources.flexibleWokers.Single();
		Assert.Equal(village.utility.FixedResources.Worker.Status.Parttime, worker.status);
		// The queued action names no segment, shown as villager index -1.
		Assert.Equal(-1, vm.game.queueActionList.Single().villager_index);
		// The duration field starts at 3 rounds.
		Assert.Equal(3, (int)vm.player.activeSpells.Single().GetField("duration").n);

		// The part-time worker leaves after one round; the spell stays active for its three.
		EndRound(app);
		Assert.Equal(3, vm.player.worker);
		Assert.Equal(2, (int)vm.player.activeSpells.Single().GetField("duration").n);
	}

	[Fact]
	public void CastsNeedManaAndTheirTarget()
	{
		var app = Match(3);
		var vm = app.model.game.village;
		// A spell that is not "self" does nothing on a click.
		Game.Run("click " + Spells + "sp-promotion spell.cast");
		Assert.Null(app.view.ui.modal.current);
		Assert.Equal(1, vm.player.mana);

		Quote("p-hat", 0);
		// Promotion spends the one mana, so the Pricing cast after it is refused.
		Cast("sp-promotion", "spell.customer", 0, "Flyer");
		Cast("sp-pricing", "spell.product", 0, "Discount");
		Game.Run("wait 0.5");

		// The refusal shows the manaout text in a dialog.
		Assert.IsType<DialogModal>(app.view.ui.modal.current);
		Assert.Equal(app.model.lang.GetTextValue("qs.manaout"), Boot.Scenes.Resolve("view.ui.modal.dialog.content.message").GetComponent<Text>().text);
		Assert.Equal(0, vm.player.mana);
		// Pricing stays in the hand, and only one action is queued.
		Assert.Contains(vm.player.spells, s => s.name == "Pricing");
		Assert.Equal(9, vm.game.segments[0].saleQueue.Single(s => s.seller_id == vm.player.guid).price);
		Assert.Single(vm.game.queueActionList);
	}

	[Fact]
	public void SegmentSpellsAreRecastEachRoundUntilTheirDurationEnds()
	{
		var app = Match(3);
		var vm = app.model.game.village;
		Quote("p-hat", 1);
		Cast("sp-promotion", "spell.customer", 1, "Festival");

		EndRound(app);
		var segment = vm.game.segments[1];
		// After one EndRound the round counter reads 1, and the promotion still holds with one
		// round left.
		Assert.Equal(1, vm.game.round);
		Assert.Equal(4, segment.tempWillinessToPay[vm.player.guid]);
		Assert.Equal(1, segment.spells[vm.player.guid].Single().duration);
		// Spells come back each round, mana grows with the rounds.
		Assert.Equal(new[] { "Promotion", "Pricing", "Hire" }, vm.player.spells.Select(s => s.name));
		// Mana is 2 in round 1.
		Assert.Equal(2, vm.player.mana);

		EndRound(app);
		Assert.Equal(2, vm.game.round);
		// After the second round the spell has run out, and the segment's temporary willingness
		// falls back to 0.
		Assert.Empty(segment.spells[vm.player.guid]);
		Assert.Equal(0, segment.tempWillinessToPay[vm.player.guid]);
	}

	[Theory]
	[InlineData(1, true, new[] { "Promotion" })]
	[InlineData(2, false, new string[0])]
	public void HeroSpellsAreReplenishedByTheVillage(int p_level, bool p_allowSpell, string[] p_spells)
	{
		var app = Game.Start("game_zh-tw");
		var database = app.model.game.database;
		var village = database.FindAllByTags<VillageAsset>("village").First(v => v.level == p_level);
		// allowSpell is set on the level's asset before replenishing, so the theory decides it.
		village.allowSpell = p_allowSpell;
		var player = app.model.game.village.player;
		// Replenishes the spells that hero h-aria brings to this village.
		player.ReplenishSpell(village, database.FindByGUID<HeroAsset>("h-aria"));
		Assert.Equal(p_spells, player.spells.Select(s => s.name));
	}

	[Fact]
	public void SpellButtonsLightTheirDropZonesAndShowTheirInfo()
	{
		var app = Match(3);
		Quote("p-hat", 0);
		System.Func<string, bool> lit = p => Boot.Scenes.Resolve(G + "villagers.customer." + p + ".highlight").GetComponent<Image>().enabled;

		var promotion = Boot.Scenes.Resolve(Spells + "sp-promotion");
		Host.BeginDrag(promotion);
		// Dragging Promotion lights all three segments, and ending the drag turns them off again.
		Assert.True(lit("0") && lit("1") && lit("2"));
		Host.EndDrag(promotion);
		Assert.False(lit("0") || lit("1") || lit("2"));

		var pricing = Boot.Scenes.Resolve(Spells + "sp-pricing");
		Host.PointerDown(pricing);
		// Pressing Pricing lights only the quote item, not its segment.
		Assert.True(lit("0.player_list.quote_item(Clone)"));
		Assert.False(lit("0"));
		Host.PointerUp(pricing);
		Assert.False(lit("0.player_list.quote_item(Clone)"));

		// The moreInfo button opens the spell modal's info panel for Hire.
		Game.Run("click " + Spells + "sp-hire.moreInfo spell.moreInfo");
		Assert.Equal(app.model.lang.GetTextValue("spell.Hire.name"), Boot.Scenes.Resolve(Modal + ".content.frame.info.title.title_text").GetComponent<Text>().text);
		Assert.Equal(1, Boot.Scenes.Resolve(Modal + ".content.frame.info").GetComponent<CanvasGroup>().alpha);
	}
}
