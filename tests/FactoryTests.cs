/*
 * Drives the factory screens through scripted command strings run by Game.Run, then checks the
 * player model and the text the scene shows. Factory() plays a fresh start until the factory modal
 * is open. The string constants build the command paths that each test appends to. Text and Open
 * read back what is on screen. Every assertion depends on the commands before it having run in
 * order, so steps within a test cannot be reordered.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FactoryTests
{
	/// <summary>
	/// Prefix shared by every frame path in the factory modal; the commands below append a frame
	/// and its child names to it.
	/// </summary>
	const string Frames = "view.ui.modal.factory.container.frame.";
	/// <summary>
	/// A hold command on the demo product's button; the number appended is the hold length, and the
	/// tests get one batch from 0.1 and three steps from 0.5.
	/// </summary>
	const string HoldHat = "hold " + Frames + "produce.products.demo production.product ";
	const string Recruit = "call " + Frames + "recruitment RecruitmentFrame.";
	/// <summary>
	/// Calls RecruitmentFrame.OnWorkerBClick with a button under the recruitment panel; tests
	/// append plus, minus or confirm to choose it.
	/// </summary>
	const string Press = Recruit + "OnWorkerBClick " + Frames + "recruitment.panel.buttons.";
	/// <summary>
	/// Presses the dialog's first button, which these tests use to dismiss a refusal before going
	/// on.
	/// </summary>
	const string DialogOk = "call view.ui.modal.dialog DialogModal.OnButtonClick view.ui.modal.dialog.content.buttons.0";

	/// <summary>A match at the first village (100 coins, 2 workers, hats in batches of 5 at 3 coins) with the factory open.</summary>
	static MagiTech Factory()
	{
		Game.Start("game_zh-tw");
		return Game.Run(
			"click view.ui.main.level_map.plain.nodes.1.circle village.node",
			"type view.ui.modal.name Alice",
			"call view.ui.modal.name EnterNameModal.Confirm",
			"wait 1",
			"click view.ui.scout.enter village.enter",
			"wait 1",
			"click view.ui.main.enter.start village-enter.start",
			"wait 12",
			"click view.ui.main.game.factory modal.factory",
			"wait 1");
	}

	/// <summary>
	/// Reads the Text component at a scene path resolved through Boot.Scenes.
	/// </summary>
	static string Text(MagiTech p_app, string p_path)
	{
		return Boot.Scenes.Resolve(p_path).GetComponent<Text>().text;
	}

	/// <summary>
	/// True while the app's modal registry lists its instance of T among the opened modals.
	/// </summary>
	static bool Open<T>(MagiTech p_app) where T : Modal
	{
		return p_app.view.ui.modal.opened.Contains(p_app.view.ui.modal.GetModal<T>());
	}

	[Fact]
	public void FactoryOrdersRemovesAndConfirmsBatches()
	{
		var app = Factory();
		var player = app.model.game.village.player;
		// Inventory size before production, so the later check counts only the 5 items that
		// Confirm adds.
		int stock = player.storage.inventory.Count;
		// Three steps of the held button: two batches fill the capacity of 10, the third is refused.
		Game.Run(HoldHat + "0.5", "wait 1");
		Assert.Equal(10, player.storage.productOrderQueue.Count);
		Assert.True(Open<DialogModal>(app));
		Assert.Equal("產能不足。", Text(app, "view.ui.modal.dialog.content.message"));
		// A hold on the queue row takes one batch back; Confirm pays for the other.
		Game.Run(DialogOk, "hold " + Frames + "produce.product_queue.Hat production.product 0.1",
			"call " + Frames + "produce ProductionFrame.Confirm", "wait 2");
		// One batch of 5 at 3 coins costs 15, so the 100 starting coins drop to 85.
		Assert.Equal(85, player.coins);
		Assert.Equal(stock + 5, player.storage.inventory.Count);
		// The current round's record keeps the confirmed batch even though the live queue is
		// emptied.
		Assert.Equal(5, player.records[app.model.game.village.game.round].storage.productOrderQueue.Count);
		Assert.Empty(player.storage.productOrderQueue);
		// The capacity field shows the confirmed 5 against the 10 that the two starting workers
		// give.
		Assert.Equal("產能\n5 / 10", Text(app, Frames + "produce.side_info.capacity.field"));
		// The product's detail button opens its card.
		Game.Run("click " + Frames + "produce.products.demo.bt-detailInfo");
		// An alpha of 1 on the product card's CanvasGroup is how the test tells that the card is
		// shown.
		Assert.Equal(1, Boot.Scenes.Resolve(Frames + "product").GetComponent<CanvasGroup>().alpha);
		Assert.Equal("毛帽", Text(app, Frames + "product.icon.card.product_name"));
	}

	[Fact]
	public void ProductionIsRefusedWhenCoinsAreShort()
	{
		var app = Factory();
		var player = app.model.game.village.player;
		// 14 is one coin short of a 15-coin batch (5 at 3), so the hold queues nothing and a
		// dialog reports it.
		player.coins = 14;
		Game.Run(HoldHat + "0.1");
		Assert.Empty(player.storage.productOrderQueue);
		Assert.Equal("金幣不足。", Text(app, "view.ui.modal.dialog.content.message"));
		// A queue that costs more than the coins left is not confirmed.
		player.coins = 15;
		// Dismisses the coin dialog, then at exactly 15 coins the same short hold queues one batch
		// of 5.
		Game.Run(DialogOk, HoldHat + "0.1");
		// Lowering the coins after ordering makes the queued 15 exceed what is left when Confirm
		// runs.
		player.coins = 10;
		int stock = player.storage.inventory.Count;
		Game.Run("call " + Frames + "produce ProductionFrame.Confirm");
		// Nothing is paid, the batch stays queued and no items reach the inventory.
		Assert.Equal(10, player.coins);
		Assert.Equal(5, player.storage.productOrderQueue.Count);
		Assert.Equal(stock, player.storage.inventory.Count);
	}

	[Fact]
	public void RecruitmentChargesMachinesAndRaisesCapacity()
	{
		var app = Factory();
		var player = app.model.game.village.player;
		// Opens the recruitment tab and presses plus once for a worker.
		Game.Run("call view.ui.modal.factory FactoryModal.ChangeTab recruitment", Press + "plus");
		// A worker adds its salary of 5 a round; it is not charged now.
		Assert.Equal("5", Text(app, Frames + "recruitment.panel.info.gold.field"));
		Game.Run(Recruit + "SetTab machine", Press + "plus", Press + "plus");
		// The 100 coins buy one machine, not two.
		Assert.Equal("1", Text(app, Frames + "recruitment.panel.buttons.quantity"));
		// Confirm applies the worker and the machine together: the machine takes all 100 coins,
		// while the worker's salary is not charged yet.
		Game.Run(Press + "confirm", "wait 2");
		Assert.Equal(0, player.coins);
		// The two starting workers plus the one hired.
		Assert.Equal(3, player.worker);
		Assert.Equal(1, player.machine);
		Assert.Equal(1, player.records[app.model.game.village.game.round].machine);
		// Capacity rises from 10 to 30 with three workers and one machine; nothing is queued yet,
		// hence the 0.
		Assert.Equal("產能\n0 / 30", Text(app, Frames + "produce.side_info.capacity.field"));
		// Selling it gives the coins back.
		Game.Run("call view.ui.modal.factory FactoryModal.ChangeTab recruitment", Recruit + "SetTab machine", Press + "minus", Press + "confirm");
		Assert.Equal(100, player.coins);
		Assert.Equal(0, player.machine);
	}

	[Fact]
	public void RecruitmentDismissesFullTimeWorkersOnly()
	{
		Game.Start("menu");
		PlayerPrefs.SetString("username", "Alice");
		// Records the first two villages as cleared so that node 3 can be entered; the save is
		// stored as Base64-encoded JSON.
		PlayerPrefs.SetString("gameRecord", Utility.UtilityGroup.Base64Encode("{\"village1\":{\"star\":1},\"village2\":{\"star\":1}}"));
		// Enters the third village, casts Hire with action 1 to add a part-time worker, then opens
		// recruitment.
		var app = Game.Run("click view.ui.menu.campaign menu.campaign", "wait 2", "click view.ui.main.level_map.plain.nodes.3.circle village.node", "wait 1",
			"click view.ui.scout.enter village.enter", "wait 1", "click view.ui.main.enter.start village-enter.start", "wait 12",
			"click view.ui.main.game.content.buttons.spells.items.sp-hire spell.cast", "call view.ui.modal.spell VillageGameSpellModal.SelectAction 1",
			"call view.ui.modal.spell VillageGameSpellModal.Apply", "click view.ui.main.game.factory modal.factory", "wait 1",
			"call view.ui.modal.factory FactoryModal.ChangeTab recruitment");
		var player = app.model.game.village.player;
		// Three full-time workers and a part-time one (Hire): the three go, the part-time one stays.
		for (int i = 0; i < 4; i++)
			Game.Run(Press + "minus");
		Game.Run(Press + "confirm");
		// fixedWorker counts only the full-time workers, while worker counts them all.
		Assert.Equal(new[] { 0, 1 }, new[] { player.fixedResources.fixedWorker, player.worker });
	}

	[Fact]
	public void TutorialPagesFollowOneAnother()
	{
		var app = Game.Start("game_zh-tw");
		Game.Run("wait 1");
		TutorialView tutorial = app.view.ui.tutorial;
		Assert.Equal("點選村莊查看情報。", Text(app, "view.ui.tutorial.LevelInfo(Clone).message_bar.field"));
		// Showing LevelInfo stores a per-page flag in PlayerPrefs, which the next test sets
		// beforehand so that the page is skipped.
		Assert.Equal(1, PlayerPrefs.GetInt("tutorial_LevelInfo"));
		Game.Run("call view.ui.tutorial.LevelInfo(Clone) TutorialStep.Continue", "wait 1");
		// Continue moves on to the next page, which is added as the last child of the tutorial
		// view.
		Assert.Equal("HeroSelection(Clone)", tutorial.transform.GetChild(tutorial.transform.childCount - 1).name);
		Game.Run("call view.ui.tutorial.HeroSelection(Clone) TutorialStep.Continue", "wait 1");
		// After the last page the whole tutorial view fades out.
		Assert.Equal(0, tutorial.GetComponent<CanvasGroup>().alpha);
	}

	[Fact]
	public void TutorialPageShowsOncePerDeviceAtItsLevel()
	{
		Game.Start("menu");
		// Marks LevelInfo as already seen, so the campaign opens with no tutorial page.
		PlayerPrefs.SetInt("tutorial_LevelInfo", 1);
		var app = Game.Run("click view.ui.menu.campaign menu.campaign", "wait 2");
		TutorialView tutorial = app.view.ui.tutorial;
		Assert.Equal(0, tutorial.transform.childCount);
		VillageAsset first = app.model.game.database.FindByGUID<VillageAsset>("v-meadow");
		// At the first village, Level2Trade asked for with 2 adds no page, while MainUITrade1 with
		// 1 adds one.
		tutorial.Set(TutorialStep.Page.Level2Trade, first, 2);
		Game.Run("wait 1");
		Assert.Equal(0, tutorial.transform.childCount);
		tutorial.Set(TutorialStep.Page.MainUITrade1, first, 1);
		Game.Run("wait 1");
		Assert.Equal(1, tutorial.transform.childCount);
	}
}
