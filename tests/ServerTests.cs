// Multiplayer, ranking, records and customer data against the running server stand-ins
// (stubs/server; .ci/run starts them), then the rules. HttpClient reads the proxy setting once per
// process: it is set before any request, to the stand-in, or while `up` is false a closed port (down).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Utility;
using Xunit;
using Kind = SellerModel.QueueAction.ActionType;

public class Network : IWebProxy
{
	public static bool up = true;
	public ICredentials Credentials { get; set; }
	public Uri GetProxy(Uri p_destination) { return new Uri(up ? "http://127.0.0.1:8080" : "http://127.0.0.1:9"); }
	public bool IsBypassed(Uri p_host) { return false; }

	[ModuleInitializer]
	internal static void Install() { HttpClient.DefaultProxy = new Network(); }

	public static void Down(params string[] p_commands)
	{
		up = false;
		try { Game.Run(p_commands); }
		finally { up = true; }
	}
}

public class ServerTests
{
	const string G = "view.ui.main.game.", Hat = G + "content.buttons.products.items.p-hat", Seg = G + "villagers.customer.";
	const string Node = "click view.ui.main.level_map.plain.nodes.{0}.circle village.node", End = "click " + G + "content.buttons.turn-end village.turn-end";
	const string Next = "call " + G + "trade VillageAnimVIew.Next", Factory = "view.ui.modal.factory.container.frame.produce";
	const string Recruitment = "call view.ui.modal.factory.container.frame.recruitment RecruitmentFrame.", Recruit = Recruitment + "OnWorkerBClick view.ui.modal.factory.container.frame.recruitment.panel.buttons.";
	const string Store = "call view.ui.modal.store VillageGameStoreModal.", Plus = Store + "AddPrice view.ui.modal.store.content.right.price.plus";
	static readonly string[] Produce = { "click " + G + "content.buttons.factory modal.factory", "hold " + Factory + ".products.demo production.product 0.1",
		"call " + Factory + " ProductionFrame.Confirm", "click view.ui.modal.factory.close modal.close" };
	static string[] Quote(int p_segment, bool p_raise = false) { return new[] { "click " + Hat + " village.product_item", p_raise ? Plus : "wait 0", Store + "Apply", "drop " + Seg + p_segment + ".drop village.product " + Hat }; }
	static VillageModel Village { get { return Boot.Scenes.app.model.game.village; } }
	static AttributeManager Customers { get { return Village.game.data.attributeManager; } }
	static MagitechAsset HatAsset { get { return Boot.Scenes.app.model.game.database.FindByName<MagitechAsset>("Hat"); } }

	static string[] Ranking()
	{
		return Boot.Scenes.Resolve("view.ui.scout.info.ranking.scroll.content").transform.Cast<Transform>()
			.Select(r => string.Join(" ", r.GetComponentsInChildren<Text>().Select(t => t.text))).ToArray();
	}

	/// <summary>A match against the computer at Meadow.</summary>
	static MagiTech Match(string p_name)
	{
		Game.Start("game_zh-tw");
		PlayerPrefs.SetString("username", p_name);
		return Game.Run(string.Format(Node, 1), "wait 1", "click view.ui.scout.enter village.enter", "wait 1", "click view.ui.main.enter.start village-enter.start", "wait 12");
	}

	static void Trade()
	{
		for (int i = 0; i < 4 && Village.game.state == VillageGameState.TheaterTime; i++)
			Game.Run("wait 3", Next);
		Game.Run("wait 3");
	}

	/// <summary>Ticks the game (and p_other) while real time passes, until p_done.</summary>
	static void Until(Func<bool> p_done, Action<string[]> p_other = null, [CallerLineNumber] int p_line = 0)
	{
		for (var end = DateTime.Now.AddSeconds(30); !p_done(); Thread.Sleep(50))
		{
			Assert.True(DateTime.Now < end, "timed out " + p_line);
			Game.Run("wait 0.2");
			if (p_other != null) p_other(new[] { "wait 0.2" });
		}
	}

	[Fact]
	public void TwoProgramsPlayAMultiplayerMatch()
	{
		// Bob: a second program, started as the README says, fed commands on its input.
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "MagiTech.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
		start.Environment["MAGITECH_PREFS"] = Path.Combine(Path.GetTempPath(), "magitech-" + Guid.NewGuid() + ".json");
		var program = Process.Start(start);
		var output = new StringBuilder();
		program.OutputDataReceived += (s, e) => { lock (output) output.Append(e.Data + "\n"); };
		program.BeginOutputReadLine();
		Func<string> log = () => { lock (output) return output.ToString(); };
		Action<string[]> bob = p_commands => { foreach (string c in p_commands) program.StandardInput.WriteLine(c); };
		bob(new[] { "wait 7", "click view.ui.menu.multiplayer menu.multiplayer", "wait 2", "type view.ui.modal.name Bob", "call view.ui.modal.name EnterNameModal.Confirm" });
		var app = Game.Start("game_zh-tw", true);
		Game.Run("type view.ui.modal.name Alice", "call view.ui.modal.name EnterNameModal.Confirm");
		var enter = app.view.ui.village.enter.Find<Button>("content.panels.heroDisplayPanel.enter");
		Assert.False(enter.interactable);
		Until(() => enter.interactable && log().Contains("Server Baisc Info"), bob);
		const string Start = "click view.ui.main.enter.content.panels.heroDisplayPanel.enter village-enter.start";
		Game.Run(Start);
		bob(new[] { Start });
		Until(() => Village.game.state == VillageGameState.GameUpdate && log().Contains("[GameUpdate]"), bob);
		Assert.Equal("Bob", Village.opponent.playerName);
		Assert.Equal(Village.current.segments.Select(s => s.people), Village.game.segments.Select(s => s.villagers.Count));

		// Bob hires two workers and a machine, produces, casts a 2-round promotion and quotes on segment 1 at $19.
		bob(new[] { "click " + G + "content.buttons.factory modal.factory", "call view.ui.modal.factory FactoryModal.ChangeTab recruitment", Recruit + "plus", Recruit + "plus",
			Recruitment + "SetTab machine", Recruit + "plus", Recruit + "confirm", "click view.ui.modal.factory.close modal.close" });
		bob(Produce.Concat(new[] { "drop " + Seg + "1.drop spell.customer " + G + "content.buttons.spells.items.sp-promotion", "call view.ui.modal.spell VillageGameSpellModal.Apply" })
			.Concat(Quote(1, true)).ToArray());
		Until(() => Village.game.segments[1].saleQueue.Count > 0, bob);
		Assert.Equal(19, Village.game.segments[1].saleQueue.Single().price);
		// He reprices the quote to $29, then ends his turn first.
		bob(new[] { "wait 1", "click " + Seg + "1.player_list.quote_item(Clone) spell.product", Plus, Store + "Apply", End });
		var opponent = Village.opponent;
		Until(() => opponent.isReady, bob);
		Assert.Equal(10, opponent.storage.GetStoredCount("p-hat", "classic"));
		Assert.Equal(new[] { 300 - 15 - 100, 5, 2 }, new[] { opponent.coins, opponent.worker, opponent.machine });
		Assert.Contains(Village.game.queueActionList, a => a.actionType == Kind.Spell && a.player_id == opponent.guid && a.villager_index == 1);
		var quote = Village.game.segments[1].saleQueue.Single();
		Assert.Equal(new object[] { opponent.guid, 29 }, new object[] { quote.seller_id, quote.price });

		// Alice quotes and ends second: the sales are resolved here and replayed there.
		Game.Run(Quote(0));
		Game.Run(End, "wait 1");
		Until(() => log().Contains("[TheaterTime]"), bob);
		bob(new[] { "wait 3", Next, "wait 3", Next, "wait 3", "show " + G + "content.player.coin", "show " + G + "content.opponent.coin" });
		Trade();
		Assert.Equal(1, Village.game.round);
		Until(() => log().Contains("coin: " + opponent.coins + "\ncoin: " + Village.player.coins + "\n"), bob);
		// Round 2: his promotion is recast here too; he casts Hire and ends with nothing quoted.
		Assert.Equal(2, Village.game.segments[1].tempWillinessToPay[opponent.guid]);
		bob(new[] { "click " + G + "content.buttons.spells.items.sp-hire spell.cast", "call view.ui.modal.spell VillageGameSpellModal.Apply", End,
			"call view.ui.modal.dialog DialogModal.OnButtonClick view.ui.modal.dialog.content.buttons.0" });
		Until(() => opponent.isReady, bob);
		Assert.Equal(new object[] { 6, "6" }, new object[] { opponent.worker, app.view.ui.village.game.Find<TMPro.TextMeshProUGUI>("content.opponent.worker").text });

		// Bob quits: his Abort ends Alice's match, won by coins, without stars.
		bool won = Village.player.coins >= opponent.coins;
		program.StandardInput.Close();
		Until(() => Village.game.state == VillageGameState.Idle);
		Assert.Equal(0, app.view.ui.village.result.Find<CanvasGroup>("stars").alpha);
		Assert.Equal(won ? 1 : 0, app.view.ui.village.result.Find<CanvasGroup>("title.win").alpha);
	}

	[Fact]
	public void TheRankingIsDrawnFromTheServerAndCachedForWhenItIsDown()
	{
		// Villages 3 and 4 open: the three before 4 cleared.
		Game.Start("menu");
		PlayerPrefs.SetString("username", "Alice");
		PlayerPrefs.SetString("gameRecord", UtilityGroup.Base64Encode("{\"village1\":{\"star\":1},\"village2\":{\"star\":1},\"village3\":{\"star\":1}}"));
		var app = Game.Run("click view.ui.menu.campaign menu.campaign", "wait 2");
		Network.Down(string.Format(Node, 4), "wait 1");
		Assert.Empty(Ranking());
		var list = Boot.Scenes.Resolve("view.ui.scout.info.ranking.scroll.content").GetComponent<RectTransform>();
		float empty = list.sizeDelta.y;
		app.model.game.village.game.data.SendToServer(BestHTTP.HTTPMethods.Put, "http://api.game.example/v1/users/ranking-test", "{\"coins\":99999,\"username\":\"Ranker\",\"level\":4}");
		// The record is sent on its own thread: let it reach the server before the ranking is asked.
		Game.Run("wait 0", string.Format(Node, 4), "wait 1");
		Assert.Equal("Ranker 99999 1.", Ranking()[0]);
		// Down: the list cached from the last reply.
		string[] shown = Ranking();
		Network.Down(string.Format(Node, 3), "wait 1", string.Format(Node, 4), "wait 1");
		Assert.Equal(shown, Ranking());
		// Each drawing sizes the list to its rows alone.
		Assert.Equal(empty + 60 * shown.Length, list.sizeDelta.y);
	}

	[Fact]
	public void AWonMatchPostsItsRecordAndTheRankingListsIt()
	{
		string name = "Winner" + Guid.NewGuid().ToString("N").Substring(0, 6);
		var app = Match(name);
		for (int round = 0; round < 3; round++)
		{
			// Sure buyers on the segment the opponent left free.
			int free = Village.game.segments.FindIndex(s => !s.saleQueue.Exists(x => x.seller_id == Village.opponent.guid));
			Village.game.segments[free].purchaseProbability = 1;
			foreach (var villager in Village.game.segments[free].villagers) { villager.quality = 8; villager.preferMagicType = "classic"; }
			Game.Run(Produce);
			Game.Run(Quote(free));
			Game.Run(End);
			Trade();
		}
		JSONObject record = app.model.game.save.gameRecord.GetField("village1");
		Assert.Equal(name, record.GetField("username").str);
		Game.Run("wait 0", "click view.ui.main.result.ok village.result.ok", string.Format(Node, 1), "wait 1");
		Assert.Contains(Ranking(), r => r.StartsWith(name + " " + record.GetField("coins").n));
	}

	[Fact]
	public void CustomerDataComesFromTheServerOrTheLocalTableWhenItIsDown()
	{
		var app = Game.Start("game_zh-tw");
		VillageAsset.Segment farmers = app.model.game.database.FindAllByTags<VillageAsset>("village")[0].segments[0];
		// Served; down; answered with an error (no such number of simulations).
		foreach (string answer in new[] { "up", "down", "error" })
		{
			bool called = false, up = answer == "up";
			// The request asks the proxy on its own thread: the server is down from before it is sent.
			Network.up = answer != "down";
			try { Customers.RetrieveCustomerFromAPI(answer == "error" ? -1 : farmers.people, () => called = true); Game.Run("wait 0.1"); }
			finally { Network.up = true; }
			Assert.True(called);
			Assert.Equal(up, Customers.hasInternet);
			// Attributes 1, 6, 9, 12 of the filter keys; the demand adds up to every villager.
			var group = Customers.GetPrepareCustomerData(farmers);
			Assert.Equal(new[] { "Human", "Low", "Male", "Mature adult" }, new[] { group.speciesAttrList, group.incomeAttrList, group.genderAttrList, group.ageAttrList }.Select(l => l.Select(a => a.name).Distinct().Single()));
			Assert.Equal(farmers.people, Customers.Solve(HatAsset, group, 0, 0).Last()["Quantity"].n);
			// Server data is used once; the local table is sampled again and again.
			if (up) Assert.ThrowsAny<ArgumentException>(() => Customers.GetPrepareCustomerData(farmers));
			else Assert.Equal(farmers.people, Customers.GetPrepareCustomerData(farmers).GetNum());
			Customers.Clear();
		}
	}

	// ---- the rules ----

	[Fact]
	public void ServerEventsChangeTheOpponentAndTheMatch()
	{
		Match("Alice");
		var events = new ServerEventListner(Village);
		var opponent = Village.opponent;
		int coins = opponent.coins, hats = opponent.storage.GetStoredCount("p-hat", "classic"), orders = opponent.records[0].storage.productOrderQueue.Count;
		// Known products are stored and ordered in the round's record; the whole cost is charged.
		events.OnInventoryUpdate(null, null, "{'product':[{'name':'Hat','quantity':5},{'name':'Nothing','quantity':2}],'cost':21,'itemType':'Product'}");
		Assert.Equal(new[] { hats + 5, orders + 5, coins - 21 }, new[] { opponent.storage.GetStoredCount("p-hat", "classic"), opponent.records[0].storage.productOrderQueue.Count, opponent.coins });
		events.OnInventoryUpdate(null, null, "{'labour':4,'machine':2,'cost':10,'itemType':'Labour'}");
		Assert.Equal(new[] { 4, 2, 4, 2, coins - 31 }, new[] { opponent.worker, opponent.machine, opponent.records[0].worker, opponent.records[0].machine, opponent.coins });

		// Only the sales of a known seller, product and segment are replayed, capped by the stock.
		Func<string, string, int, int, string> sale = (p_seller, p_product, p_segment, p_quantity) => string.Format(
			"{{'seller_id':'{0}','product_name':'{1}','product_type':'classic','villager_index':{2},'price':9,'surplus':1,'quantity':{3}}}", p_seller, p_product, p_segment, p_quantity);
		events.OnEndTurn(null, null, "[" + sale(opponent.guid, "Hat", 0, 99) + "," + sale("nobody", "Hat", 0, 1) + "," + sale(opponent.guid, "Nothing", 0, 1) + "," + sale(opponent.guid, "Hat", 7, 1) + "]");
		Trade();
		var sold = Village.game.queueActionList.Single(a => a.actionType == Kind.Product && a.player_id == opponent.guid).product;
		Assert.Equal(new[] { 1, hats + 5, 9 }, new[] { Village.game.round, sold.quantity, sold.price });
	}

	[Fact]
	public void DemandRowsArePricedByMeanDesignAndCountFromTheHighestPrice()
	{
		Game.Start("game_zh-tw");
		Func<float, AttributeManager.CustomerAttribute> design = d => new AttributeManager.CustomerAttribute { design = d, function = 9 };
		var group = new AttributeManager.CustomerGroup { name = "g" };
		foreach (float d in new[] { 1f, 2, 2, 3 })
			foreach (var list in new[] { group.speciesAttrList, group.incomeAttrList, group.genderAttrList, group.ageAttrList })
				list.Add(design(d));
		// A hat (quality 2) at 5 * 2 * mean design: 10, 20, 20, 30; the willingness to pay is added
		// before equal prices make one row.
		var rows = Customers.Solve(HatAsset, group, 10, 0);
		Assert.Equal(new[] { "40 1 40", "30 3 90", "20 4 80" }, rows.Select(r => r["Price"].n + " " + r["Quantity"].n + " " + r["Revenue"].n));
		Assert.Equal(5 * 2 * 2 + 3, Customers.GetHedonicPrice(HatAsset, 3, design(1), design(3)));
	}
}
