/// <summary>
/// Groups string constants that name events, with one nested class per area of the game, such as
/// scenes, menus, modals, villages and spells. Most values follow the pattern area.element@action,
/// where the part after @ names the interaction (click, down, up, drop, change, enter, exit,
/// pinch). Values without @, such as scene.load or modal.open, name plain occurrences. Because
/// these are const fields, each value is compiled into the code that reads it, so changing one
/// means recompiling every user.
/// </summary>
public class N {
	public class Scene {
		public const string Load = "scene.load";
		public const string Progress = "scene.progress";
	}
	public class Splash {
		public const string LoadComplete = "splash.load.complete";
	}
	public class Menu {
		public const string CampaignClick = "menu.campaign@click";
		public const string MultiplayerClick = "menu.multiplayer@click";
		public const string SkipClick = "menu.skip@click";
		/// <summary>
		/// Next keeps the menu prefix and a click action, although its name has no Click.
		/// </summary>
		public const string Next = "menu.next@click";
	}
	public class Game {
		public const string StateChange = "game.state@change";
		public const string StageLoad = "game.stage.load";
		public const string ModalPauseContinueClick = "game.pause.continue@click";
		public const string ModalPauseExitClick = "game.pause.exit@click";
		public const string InputStateChange = "game.input.state@change";
		public const string ZoneMouseEnter = "game.zone.mouse@enter";
		public const string ZoneMouseExit = "game.zone.mouse@exit";
		public const string BuildingClick = "game.building@click";
		public const string BuildingDown = "game.building@down";
		/// <summary>
		/// Zooming uses the pinch action instead of click, with one value for each direction.
		/// </summary>
		public const string ZoomIn = "game.zoom.in@pinch";
		public const string ZoomOut = "game.zoom.out@pinch";
	}

	public class Production {
		public const string ProductHold = "production.product@hold";
		public const string ProductRelease = "production.product@up";
	}
	public class Input {
		public const string DoubleClick = "input.double-click";
		public const string Click = "input.click";
	}
	public class Modal {
		public const string BackgroundClick = "modal.background@click";
		public const string CloseClick = "modal.close@click";
		/// <summary>
		/// Open and Close carry no action suffix, unlike CloseClick above, so modal.close and
		/// modal.close@click are two distinct values.
		/// </summary>
		public const string Open = "modal.open";
		public const string Close = "modal.close";
		public const string GamePause = "modal.game-pause@click";
		public const string Factory = "modal.factory@click";
		public const string Library = "modal.library@click";
		public const string Story = "modal.story@click";
		public const string SettingsSlotLoad = "modal.settings.slot-load@click";
		public const string SettingsSlotSave = "modal.settings.slot-save@click";
		public const string SettingsSlotClear = "modal.settings.slot-clear@click";
		public const string SettingsSoundClick = "modal.settings.sound@click";
		public const string SettingsReset = "modal.settings.reset@click";
 		/// <summary>
 		/// The CrystalBall values join their element with a hyphen (crystalball-query,
 		/// crystalball-analyse), unlike the dotted settings values above.
 		/// </summary>
 		public const string CrystalBallQueryDrop = "modal.crystalball-query@drop";
		public const string CrystalBallAnalyseClick = "modal.crystalball-analyse@click";
	}
	public class Frame {
		public const string Open = "frame.open@click";
		public const string Close = "frame.close@click";
		public const string Setting = "frame.setting@click";
		public const string Library = "frame.library@click";
		public const string LevelMap = "frame.levelmap@click";
	}
	public class Context {
		public const string BackgroundDown = "context.background@down";
		public const string ButtonClick = "context.button@click";
		public const string Open = "context.open";
		public const string Close = "context.close";
	}
	public class GameHud {
		public const string SettingsClick = "game-hud.settings@click";
		public const string CrystalBallClick = "game-hud.crystal-ball@click";
		public const string TradeClick = "game-hud.trade@click";
		public const string FriendsClick = "game-hud.friends@click";
		public const string BuildClick = "game-hud.build@click";
		/// <summary>
		/// Member names and values differ here: LevelMapClick holds game-hud.village@click while
		/// VillageClick holds game-hud.village-return@click. Code matching on text must use these
		/// values.
		/// </summary>
		public const string LevelMapClick = "game-hud.village@click";
		public const string VillageClick = "game-hud.village-return@click";
		public const string RankingClick = "game-hud.ranking@click";
	}
	public class Village {
		public const string Change = "village.change@click";
		public const string StateChange = "village.state@change";
		public const string NodeClick = "village.node@click";
		public const string SpellClick = "village.spell@click";
		public const string ProductClick = "village.product@click";
		public const string ScoutClick = "village.scout@click";
		public const string EnterClick = "village.enter@click";
		/// <summary>
		/// The Enter values use the village-enter prefix rather than village. PauseClick,
		/// VillagerMoodClick and OpponentMessageClick use village-game, villager and opponent, so
		/// not every value in this class starts with village.
		/// </summary>
		public const string EnterSpellClick = "village-enter.spell@click";
		public const string EnterProductClick = "village-enter.product@click";
		public const string EnterStartClick = "village-enter.start@click";
		public const string EnterCloseClick = "village-enter.close@click";
		public const string EnterSpellDrop = "village-enter.spell@drop";
		public const string SpellDrop = "village.spell@drop";
		public const string ProductPanelDrop = "village.product@drop";
		public const string ProductItemClick = "village.product_item@click";
		public const string PauseClick = "village-game.pause@click";
		public const string CrystalballFilter = "village.crystalball-filter@click";
		public const string RoundEndClick = "village.turn-end@click";
		public const string RoundContinueClick = "village.round-continue@click";
		public const string ResultOkClick = "village.result.ok@click";
		public const string VillagerMoodClick = "villager.mood@click";
		public const string OpponentMessageClick = "opponent.message@click";
	}
	public class Crystalball {
		/// <summary>
		/// The tab action part is written changeTab in camel case, unlike the hyphenated names
		/// elsewhere.
		/// </summary>
		public const string ChangeTab = "crystalball.changeTab@click";
	}
	public class Spell {
		public const string CustomerCast = "spell.customer@drop";
		public const string ProductCast = "spell.product@drop";
		public const string ProductClick = "spell.product@click";
		public const string MoreInfo = "spell.moreInfo@click";
		public const string DirectCast = "spell.cast@click";
		/// <summary>
		/// DownStart and DownOut share the spell.cast element and differ only in the down and up
		/// actions.
		/// </summary>
		public const string DownStart = "spell.cast@down";
		public const string DownOut = "spell.cast@up";

		/// <summary>
		/// Dragging uses the actions drag-starts and drag-end, spelled exactly as shown.
		/// </summary>
		public const string DragStart = "spell.drag@drag-starts";
		public const string DragEnd = "spell.drag@drag-end";
	}
	public class Tutorial {
		public const string NextClick = "tutorial.next@click";
		public const string PreviousClick = "tutorial.previous@click";
		/// <summary>
		/// TutorialEnd has no @ part, while the other tutorial values are clicks.
		/// </summary>
		public const string TutorialEnd = "tutorial.end";
		public const string TutorialCancel = "tutorial.cancel@click";
	}
	public class Scout {
		/// <summary>
		/// DataLoad names a plain occurrence without an action, while Show is a click.
		/// </summary>
		public const string DataLoad = "scout.data.load";
		public const string Show = "scout.show@click";
	}
	public class Library {
		public const string QuizEnd = "library.quiz.end@click";
	}
}
