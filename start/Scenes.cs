// The start's scene building: the engine would load these scenes from the editor's scene files, which
// are not in the project. Each scene is the application tree that its controllers look up
// (shared/JOBS.md), built from the game's own classes; every other object the scene held is a blank
// placeholder of the engine stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Boot
{
	public static class Scenes
	{
		// One line an object: indentation gives the parent, "name: Component, Component".
		const string Application = @"
MagiTech: MagiTech
  model: MTModel
    game: GameModel
      database: GameDatabaseModel
      village: VillageModel
        game: VillageGameModel
          solver: VillageGameSolver, PreferenceModel
          data: VillageDataHandler
        player: PlayerModel
        opponent:
      save: SaveModel
      tutorial: TutorialModel
    lang: LanguageManager
  view: MTView
    audio: AudioView, MTAudio
    ui: UIView, GraphicRaycaster, EventSystem
      splash: SplashView
      menu:
      hud: HudView
      scout: VillageScoutView
        info:
          ranking: VillageRankingView
      tutorial: TutorialView
      context: ContextView
      fade: Fade
      main: VillageView
        game: VillageGameView
          villagers:
            customer: VillageCustomerView
          trade: VillageAnimVIew
            player: TradeBoothView
            opponent: TradeBoothView
          crystalball: CrystalBallView
        result: VillageResultView
          reward: ResultRewardView
        level_map: LevelMapView
        enter: VillageEnterView
      modal: ModalView
        background: Fade
        dialog: DialogModal
        name: EnterNameModal
        scout: VillageScoutModal
        store: VillageGameStoreModal
        spell: VillageGameSpellModal
        pause: VillageGamePauseModal
        event: VillageEventModal
        factory: FactoryModal
          container:
            frame:
              produce: ProductionFrame
              recruitment: RecruitmentFrame
              detail: ProductDetailFrame
        crystalball: CrystalBallModal
          layer:
            crystal_chart:
              side: CrystalBallInfo
              view: CrystalBallView
            library: CrystalballLibrary
        library: LibraryModal
          quiz: LibraryQuiz
        story: StoryModal
      frame: FrameView
        setting: SettingsFrame
        library: LibraryFrame
    game: GameView
      camera: GameCamera, Camera
      input: InputView
      controller: VillageControlView
      singleton: GameSingletonView
  controller: MTController
    game: GameController
      village: VillageController
        crystalball: CrystalBallController
        spell: SpellController
      server: ServerController
    menu: MenuController
    splash: SplashController
    modal: ModalController
    production: ProductionController";

		// The parts of the tree each scene holds (paths from the application), or those it leaves out ("-").
		static readonly Dictionary<string, string[]> Parts = new Dictionary<string, string[]> {
			{ "splash", new[] { "view.ui.splash", "view.game.singleton", "view.audio", "controller.splash" } },
			{ "menu", new[] { "model.lang", "view.audio", "view.ui.menu", "view.ui.modal.background", "view.ui.modal.dialog",
				"view.ui.modal.library", "view.ui.frame", "view.game.singleton", "controller.menu" } },
			{ "game_zh-tw", new[] { "-view.ui.splash", "-view.ui.menu", "-controller.menu", "-controller.splash" } },
		};

		// Modal settings the scene's inspector held: the type and whether it dims the background or hides the HUD.
		static readonly Dictionary<string, ModalType> ModalTypes = new Dictionary<string, ModalType> {
			{ "dialog", ModalType.Dialog }, { "name", ModalType.Name }, { "scout", ModalType.VillageScout },
			{ "store", ModalType.VillageGameStore }, { "spell", ModalType.VillageGameSpell }, { "pause", ModalType.GamePause },
			{ "event", ModalType.VillageEvent }, { "factory", ModalType.Factory }, { "crystalball", ModalType.CrystalBall },
			{ "library", ModalType.Library }, { "story", ModalType.Story },
		};
		static readonly string[] HudHiding = { "crystalball", "library", "story" };

		public static MagiTech app;

		public static void Install()
		{
			Host.sceneBuilder = p_name => Build(p_name);
		}

		/// <summary>
		/// Builds the named scene; run through Host.BuildScene, its objects are scene-held and Awake runs
		/// once all are built. The game scene's database is filled with the game content.
		/// </summary>
		public static MagiTech Build(string p_name)
		{
			string[] parts;
			if (!Parts.TryGetValue(p_name, out parts))
				throw new ArgumentException("no scene " + p_name);
			var types = typeof(MagiTech).Assembly.GetTypes().Where(t => typeof(Component).IsAssignableFrom(t))
				.GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
			var stack = new List<KeyValuePair<int, GameObject>>();
			var paths = new Dictionary<GameObject, string>();
			GameObject root = null;
			foreach (string raw in Application.Split('\n'))
			{
				if (raw.Trim().Length == 0)
					continue;
				int depth = raw.Length - raw.TrimStart().Length;
				string[] line = raw.Trim().Split(':');
				while (stack.Count > 0 && stack[stack.Count - 1].Key >= depth)
					stack.RemoveAt(stack.Count - 1);
				GameObject parent = stack.Count == 0 ? null : stack[stack.Count - 1].Value;
				string path = parent == null ? "" : (paths[parent].Length == 0 ? "" : paths[parent] + ".") + line[0];
				bool kept = parts[0][0] == '-' ? !parts.Contains("-" + path)
					: parts.Any(p => p == path || p.StartsWith(path + ".") || path.StartsWith(p + "."));
				if (stack.Count > 0 && (parent == null || !kept))
				{
					// Left out of this scene, with everything under it.
					stack.Add(new KeyValuePair<int, GameObject>(depth, null));
					continue;
				}
				var go = new GameObject(line[0]);
				paths[go] = path;
				if (root == null)
					root = go;
				else
					go.transform.SetParent(parent.transform);
				stack.Add(new KeyValuePair<int, GameObject>(depth, go));
				// The application's own component comes last, so the views' Start runs before its scene.load.
				if (go != root)
					foreach (string type in line[1].Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
						go.AddComponent(types[type]);
			}
			app = root.AddComponent<MagiTech>();

			foreach (Modal modal in root.GetComponentsInChildren<Modal>(true))
			{
				modal.type = ModalTypes[modal.name];
				modal.useBackground = true;
				modal.hideHud = HudHiding.Contains(modal.name);
			}
			var database = root.GetComponentInChildren<GameDatabaseModel>(true);
			if (database)
				Content.Load(database);
			return app;
		}

		/// <summary>
		/// A dotted path from the application, each step a child name ("view.ui.modal").
		/// </summary>
		public static GameObject Resolve(string p_path)
		{
			Transform t = app.transform;
			foreach (string step in p_path.Split('.'))
			{
				if (step.Length == 0)
					continue;
				t = t.Find(step);
				if (t == null)
					throw new ArgumentException("no object at " + p_path);
			}
			return t.gameObject;
		}
	}
}
