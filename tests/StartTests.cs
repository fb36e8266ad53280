/*
 * Drives the game through its scenes with xUnit tests: each test boots a scene by name with
 * Game.Start, then gives Game.Run scripted commands such as wait, click and call, and checks the
 * views, models, audio and PlayerPrefs that result. The tests follow the path from splash to menu
 * to the game scene, and then through the level map, the HUD and the modal stack. Static state
 * such as ServerController.isMultiMode and PlayerPrefs is set before the command that reads it, so
 * the order of setup and commands matters.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
	[Fact]
	public void SplashLoadsTheMenuAfterFiveSeconds()
	{
		var app = Game.Start("splash");
		// The splash field must start at a y of 70, checked before any time passes.
		Assert.Equal(70, app.view.ui.splash.field.anchoredPosition.y);
		// At 4 seconds the splash controller is still present; after 3 more seconds (7 in all) the
		// splash app tests false, so the menu is reached through Boot.Scenes instead.
		Game.Run("wait 4");
		Assert.NotNull(app.controller.GetComponentInChildren<SplashController>());
		Game.Run("wait 3");
		Assert.False(app);
		Assert.NotNull(Boot.Scenes.app.controller.GetComponentInChildren<MenuController>());
	}

	[Theory]
	[InlineData("menu.campaign", false)]
	[InlineData("menu.multiplayer", true)]
	public void MenuLoadsTheGameSceneInTheChosenMode(string p_button, bool p_multi)
	{
		var menu = Game.Start("menu");
		// The flag is first set to the opposite of the expected mode, so the check on isMultiMode
		// passes only if the button itself sets it.
		ServerController.isMultiMode = !p_multi;
		// Half a second after the click the menu still tests true; one more second later it tests
		// false and the game scene is running.
		Game.Run("click view.ui.menu " + p_button, "wait 0.5");
		Assert.True(menu);
		var app = Game.Run("wait 1");
		Assert.False(menu);
		Assert.NotNull(app.controller.GetComponentInChildren<GameController>());
		Assert.Equal(p_multi, ServerController.isMultiMode);
		if (p_multi)
			Assert.Equal(app.model.game.database.FindAllByTags<VillageAsset>("village")[4], app.model.game.village.current);
		// Quits the running game before the test ends.
		Boot.Commands.Quit();
	}

	// Node state on the level map: -1 locked, else the stars lit.
	static int Node(MagiTech p_app, int p_level)
	{
		// Each level's node sits under "plain/nodes/<level>" on the level map.
		Transform node = p_app.view.ui.village.levelMap.transform.Find("plain/nodes/" + p_level);
		// An enabled lock image marks the node as locked, and a locked node's circle button must
		// also refuse clicks.
		if (node.Find("lock").GetComponent<Image>().enabled)
		{
			Assert.False(node.Find("circle").GetComponent<Button>().interactable);
			return -1;
		}
		int stars = 0;
		// Counts the enabled fill images of the three stars, so an open node returns 0 to 3.
		for (int i = 0; i < 3; i++)
			stars += node.Find("stars/" + i + "/fill").GetComponent<Image>().enabled ? 1 : 0;
		return stars;
	}

	/// <summary>
	/// In the second case the record gives village1 level 1 with 2 stars, so node 1 shows 2 stars,
	/// node 2 is open with 0 and nodes 3 to 5 stay locked; with no record only node 1 is open.
	/// </summary>
	[Theory]
	[InlineData(null, 0f, "zh-TW", new[] { 0, -1, -1, -1, -1 })]
	[InlineData("{\"village1\":{\"coins\":150,\"level\":1,\"star\":2}}", 0.5f, "en", new[] { 2, 0, -1, -1, -1 })]
	public void GameSceneRestoresSettingsAndDrawsTheLevelMapFromTheRecord(string p_record, float p_volume, string p_lang, int[] p_nodes)
	{
		Game.Start("menu");
		if (p_record != null)
		{
			// The record is saved as Base64 of the JSON text's UTF-8 bytes.
			PlayerPrefs.SetString("gameRecord", Convert.ToBase64String(Encoding.UTF8.GetBytes(p_record)));
			PlayerPrefs.SetFloat("SoundVolume", p_volume);
			PlayerPrefs.SetString("lang", p_lang);
		}
		var app = Game.Run("click view.ui.menu menu.campaign", "wait 3.5");
		Assert.Equal(1, app.view.audio.playing["GameMusic"]);
		// With no record nothing is written to PlayerPrefs, and the volume is expected to be 1.
		Assert.Equal(p_record == null ? 1 : p_volume, AudioListener.volume);
		Assert.Equal(p_lang, app.model.lang.language);
		Assert.Equal(1, app.view.ui.village.levelMap.group.alpha);
		for (int level = 1; level <= 5; level++)
			Assert.Equal(p_nodes[level - 1], Node(app, level));
	}

	[Fact]
	public void ALockedNodeTakesNoClickAnOpenNodeScoutsItsVillage()
	{
		var app = Game.Start("game_zh-tw");
		PlayerPrefs.SetString("username", "Alice");
		var title = app.view.ui.scout.Find<TMPro.TextMeshProUGUI>("info.header.title");
		// Node 4 is locked at this point, so clicking it sets no current village and leaves the
		// scout title empty.
		Game.Run("click view.ui.main.level_map.plain.nodes.4.circle village.node", "wait 1");
		Assert.False(app.model.game.village.current);
		Assert.True(string.IsNullOrEmpty(title.text));
		Game.Run("click view.ui.main.level_map.plain.nodes.1.circle village.node", "wait 1");
		// Node 1 leads to the village named Meadow, and the scout header shows its name in
		// capitals after "Level ".
		Assert.Equal("Meadow", app.model.game.village.current.name);
		Assert.Equal("Level MEADOW", title.text);
	}

	[Fact]
	public void NodeSetsTheHudLevelAndNameAndTheHudGoesBackToTheMap()
	{
		var app = Game.Start("game_zh-tw");
		PlayerPrefs.SetString("username", "Alice");
		Game.Run("click view.ui.main.level_map.plain.nodes.1.circle village.node");
		// The HUD shows level 1 and the username saved to PlayerPrefs just before.
		Assert.Equal("1", app.view.ui.hud.Find<Text>("stats.name.icon.level").text);
		Assert.Equal("Alice", app.view.ui.hud.Find<Text>("stats.name.field").text);
		Game.Run("click view.ui.scout.enter village.enter", "wait 1");
		// Entering the village hides the level map; closing the HUD stats shows the map again and
		// hides the enter panel.
		Assert.Equal(0, app.view.ui.village.levelMap.group.alpha);
		Game.Run("click view.ui.hud.stats.close game-hud.village", "wait 1");
		Assert.Equal(1, app.view.ui.village.levelMap.group.alpha);
		Assert.Equal(0, app.view.ui.village.enter.group.alpha);
		// Choosing the map already shown keeps it open.
		Game.Run("call view.ui.main.level_map LevelMapView.ChangeMap plain", "wait 1");
		CanvasGroup plain = app.view.ui.village.levelMap.Find<CanvasGroup>("plain");
		Assert.Equal(1, plain.alpha);
		Assert.True(plain.blocksRaycasts);
	}

	[Fact]
	public void DialogHandsTheChosenOptionToItsCallback()
	{
		var app = Game.Start("game_zh-tw");
		ModalView modals = app.view.ui.modal;
		string chosen = null;
		// The options become buttons in order, so "Yes" is button 0 and "No" is button 1.
		modals.Dialog("Exit", "Leave?", p_option => chosen = p_option, "Yes", "No");
		Game.Run("wait 1");
		Assert.Equal("No", modals.Find<Text>("dialog.content.buttons.1").text);
		Assert.Equal(1, modals.GetModal<DialogModal>().group.alpha);
		// Clicking button 1 hands "No" to the callback and closes the dialog, which leaves no
		// current modal.
		Game.Run("call view.ui.modal.dialog DialogModal.OnButtonClick view.ui.modal.dialog.content.buttons.1", "wait 1");
		Assert.Equal("No", chosen);
		Assert.Null(modals.current);
		// Closed without a button, the next dialog hands on no choice.
		modals.Dialog("Exit", "Leave?", p_option => chosen = p_option, "Yes", "No");
		Game.Run("click view.ui.modal.background modal.background");
		Assert.Equal("", chosen);
		// A callback may open the next dialog: it is shown, and its own choice reaches its callback.
		modals.Dialog("Exit", "Leave?", p_option => modals.Dialog("Sure?", "Really leave?", p_again => chosen = p_again, "Yes"), "Yes", "No");
		Game.Run("call view.ui.modal.dialog DialogModal.OnButtonClick view.ui.modal.dialog.content.buttons.0", "wait 1");
		// The dialog stays visible and now shows the second dialog's message.
		Assert.True(modals.Find<RectTransform>("dialog.content").gameObject.activeInHierarchy);
		Assert.Equal(1, modals.GetModal<DialogModal>().group.alpha);
		Assert.Equal("Really leave?", modals.Find<Text>("dialog.content.message").text);
		Game.Run("call view.ui.modal.dialog DialogModal.OnButtonClick view.ui.modal.dialog.content.buttons.0", "wait 1");
		Assert.Equal("Yes", chosen);
		Assert.Null(modals.current);
		// Success opens no dialog.
		modals.ConsumeDialog(OperationResult.Success);
		Assert.Null(modals.current);
	}

	[Fact]
	public void ModalStackDimsTheBackgroundHidesTheHudAndClosesFromTheTop()
	{
		var app = Game.Start("game_zh-tw");
		ModalView modals = app.view.ui.modal;
		Fade background = modals.transform.Find("background").GetComponent<Fade>();
		// The background starts fully transparent before any modal opens.
		Assert.True(background.alpha <= 0);
		Game.Run("click view.ui.hud.buttons.story modal.story", "wait 1");
		// NotEnoughMoney puts a dialog on top of the story modal, and opened lists the modals from
		// bottom to top.
		modals.ConsumeDialog(OperationResult.NotEnoughMoney);
		Game.Run("wait 1");
		Assert.Equal(new Modal[] { modals.GetModal<StoryModal>(), modals.GetModal<DialogModal>() }, modals.opened);
		Assert.Equal(1, background.alpha);
		Assert.Equal(0, app.view.ui.hud.group.alpha);
		// Each background click closes only the top modal, and the HUD stays hidden while any
		// modal is still open.
		Game.Run("click view.ui.modal.background modal.background", "wait 1");
		Assert.Equal(modals.GetModal<StoryModal>(), modals.current);
		Assert.Equal(0, app.view.ui.hud.group.alpha);
		Game.Run("click view.ui.modal.background modal.background", "wait 1");
		Assert.Null(modals.current);
		Assert.Equal(1, app.view.ui.hud.group.alpha);
		Assert.Equal(0, modals.GetModal<StoryModal>().group.alpha);
		// Each click asked for its sound, the story page for its own.
		Assert.Equal(1, app.view.audio.playing["Click"]);
		Assert.Contains("Click2", app.view.audio.played);
	}

	[Fact]
	public void HudModesCookieAndStats()
	{
		var app = Game.Start("game_zh-tw");
		HudView hud = app.view.ui.hud;
		// In the starting mode ShowCookie leaves the text empty; only after the switch to Default
		// does it show the text.
		hud.ShowCookie("hidden");
		Assert.Equal("", hud.cookieField.text);
		hud.SetMode(HudView.Mode.Default);
		hud.ShowCookie("Sell hats!");
		Game.Run("wait 0.5");
		Assert.Equal("Sell hats!", hud.cookieField.text);
		Assert.Equal(1, hud.cookie.alpha);
		Assert.Equal(1, hud.Find<CanvasGroup>("buttons").alpha);
		hud.HideCookie();
		Assert.Equal(0, hud.cookie.alpha);
		// VillageGame hides both the whole HUD and its buttons.
		hud.SetMode(HudView.Mode.VillageGame);
		Assert.Equal(0, hud.group.alpha);
		Assert.Equal(0, hud.Find<CanvasGroup>("buttons").alpha);
		hud.SetMode(HudView.Mode.VillageEnter);
		// In VillageEnter the close button sends the village-return notification.
		Assert.Equal("game-hud.village-return", hud.Find<thelab.mvc.ButtonView>("stats/close").notification);
	}
}
