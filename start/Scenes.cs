// The start's scene building: the engine would load these scenes from the editor's scene files, which
// are not in the project. Each scene is the application tree that its controllers look up,
// built from the game's own classes; every other object the scene held is a blank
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
        extractor: Context
      fade: Fade
      main: VillageView
        game: VillageGameView
          villagers:
            customer: VillageCustomerView
          trade: VillageAnimVIew
            player: TradeBoothView
            opponent: TradeBoothView
          crystalball: CrystalBallView
            Scroll View: CrystallballScroll, ScrollRect
        result: VillageResultView
          reward: ResultRewardView
        level_map: LevelMapView
        enter: VillageEnterView
      modal: ModalView
        background: Fade
        dialog: DialogModal
        name: EnterNameModal
        scout: VillageScoutModal
          tabs:
            content:
              info: CanvasGroup
              event: CanvasGroup
              competitor: CanvasGroup
            toggles:
              info: Toggle
              event: Toggle
              competitor: Toggle
        store: VillageGameStoreModal
        spell: VillageGameSpellModal
        pause: VillageGamePauseModal
        event: VillageEventModal
        factory: FactoryModal
          container:
            frame:
              produce: ProductionFrame
              recruitment: RecruitmentFrame
              product: ProductDetailFrame
        crystalball: CrystalBallModal
          layer:
            crystal_chart:
              side: CrystalBallInfo
              view: CrystalBallView
                Scroll View: CrystallballScroll, ScrollRect
            library: CrystalballLibrary
        library: LibraryModal
          quiz: LibraryQuiz
        story: StoryModal
          pages:
            0: CanvasGroup
            1: CanvasGroup
            2: CanvasGroup
            3: CanvasGroup
      frame: FrameView
        setting: SettingsFrame
        library: LibraryFrame
          topics:
            Demand:
            Supply:
            Monopoly:
            PerfectComp:
            Oligopoly:
    game: GameView
      camera: GameCamera, Camera, MouseClickParticleTest
      input: InputView, InputPinch, Tap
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

		// Containers the scene held empty, whose rows the code adds itself: lookups among them answer strictly.
		static readonly string[] Containers = { "view.ui.modal.factory.container.frame.produce.product_queue" };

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
				// Closed until opened: hidden and not clickable.
				CanvasGroup group = modal.gameObject.AddComponent<CanvasGroup>();
				group.alpha = 0;
				group.interactable = group.blocksRaycasts = false;
			}
			// The modals' background starts transparent.
			foreach (ModalView modals in root.GetComponentsInChildren<ModalView>(true))
				modals.transform.Find("background").gameObject.AddComponent<UnityEngine.UI.Image>().color = new Color(0, 0, 0, 0);
			// The chart scrolls: the content slides sideways, its charts 400 apart, centred on the view.
			foreach (CrystallballScroll scroll in root.GetComponentsInChildren<CrystallballScroll>(true))
			{
				var rect = scroll.GetComponent<UnityEngine.UI.ScrollRect>();
				rect.content = scroll.panel = (RectTransform)scroll.transform.Find("Viewport/Content");
				rect.vertical = false;
				scroll.m_distance = 400;
			}
			// The story's pages start hidden.
			foreach (StoryModal story in root.GetComponentsInChildren<StoryModal>(true))
				foreach (CanvasGroup page in story.transform.Find("pages").GetComponentsInChildren<CanvasGroup>(true))
					page.alpha = 0;
			// The camera's zoom and pan limits and the tap's count and delay, as the inspector held them.
			// No game code sets a tap's actions (they are not serialized): the start logs them.
			foreach (GameCamera camera in root.GetComponentsInChildren<GameCamera>(true))
			{
				camera.limitZoom = new GameCamera.Limit(5, 15);
				camera.limitMinArea = new GameCamera.Limit2(new Vector2(-5, -5), new Vector2(5, 5));
				camera.limitMaxArea = new GameCamera.Limit2(new Vector2(-20, -20), new Vector2(20, 20));
			}
			foreach (Gesture.Tap tap in root.GetComponentsInChildren<Gesture.Tap>(true))
			{
				tap.numberOfTap = 2;
				tap.delay = 0.3f;
				tap.OnSingleTapAction = () => Debug.Log("tap: single");
				tap.OnSetTapAction = () => Debug.Log("tap: set");
			}
			root.transform.Find("controller").gameObject.AddComponent<Commands.Printer>();
			foreach (string path in Containers)
			{
				string[] steps = path.Split('.');
				Transform t = root.transform;
				for (int i = 0; t != null && i < steps.Length - 1; i++)
					t = t.Cast<Transform>().FirstOrDefault(c => c.name == steps[i]);
				if (t != null)
					Host.Strict(t.Find(steps[steps.Length - 1]));
			}
			var database = root.GetComponentInChildren<GameDatabaseModel>(true);
			if (database)
			{
				Content.Load(database);
				// The level map's village nodes: a star's fill is off until a record lights it.
				LevelMapView map = root.GetComponentInChildren<LevelMapView>(true);
				if (map)
					foreach (VillageAsset village in database.assets.OfType<VillageAsset>())
						for (int i = 0; i < 3; i++)
							map.transform.Find(village.map + "/nodes/" + village.level + "/stars/" + i + "/fill").gameObject.AddComponent<UnityEngine.UI.Image>().enabled = false;
				// The segment prefab's root holds a CanvasGroup: spells dropped on a segment find it
				// as the parent whose sibling index names the segment (a blank prefab adds it asked).
				GameObject segment = Resources.Load<GameObject>("Prefab/Village_Battle/segment_new");
				segment.GetComponent<CanvasGroup>();
				// Its villager picture shows the segment's purchase history (hidden until then) while pressed.
				segment.transform.Find("icon").gameObject.AddComponent<SegmentView>();
				segment.transform.Find("detail").gameObject.AddComponent<CanvasGroup>().alpha = 0;
			}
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
				// A space in a name is written "_" (commands are split at spaces).
				t = t.Cast<Transform>().FirstOrDefault(c => c.name.Replace(' ', '_') == step) ?? t.Find(step);
				if (t == null)
					throw new ArgumentException("no object at " + p_path);
			}
			return t.gameObject;
		}
	}
}
