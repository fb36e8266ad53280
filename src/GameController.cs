/*
 * Handles game-level notifications: scene startup, returning to the village map from the HUD,
 * picking a village node and clearing the scout panel. Scene load sets the state to GameStart, and
 * OnStateChange then schedules GameUpdate half a second later. In multiplayer mode, startup picks
 * a village straight from the database and raises "village.enter@click" itself. In single-player
 * mode, it loads the tutorial and shows the level map.
 */
using UnityEngine;
using thelab.mvc;
using SmartLocalization;
using Crystalball;

public class GameController : Controller< MagiTech >
{
	public GameController() :
		base()
	{
	}

	// Dependent controller
	public VillageController village { get { return Assert< VillageController >( "village" ); } }
	public ServerController server { get { return Assert<ServerController>("server"); } }
	
	public void Clear()
	{
		app.model.game.village.player.Clear();
	}

	public override void OnNotification( string p_event, Object p_target, params object[] p_data )
	{
		var v_m = app.model.game.village;
		var g_m = app.model.game.village.game;
		switch ( p_event )
		{
		case "scene.load":
			{
				// Starts the game music, then fades it in.
				app.view.audio.Play(GameAudioType.GameMusic, 0, 0);
				app.view.audio.Fade(GameAudioType.GameMusic, 1, 2);

				// The global listener volume comes from the saved sound setting.
				AudioListener.volume = app.model.game.save.soundVolume;

				app.model.game.state = GameState.GameStart;

				// The language is read from PlayerPrefs and falls back to "zh-TW" when none is
				// stored.
				app.model.lang.ChangeLanguage(PlayerPrefs.GetString("lang", "zh-TW"));

				app.view.game.singletonView.Load();

				// A new AttributeManager is created on every scene load, before the village UI and
				// the solver preferences load.
				app.model.game.village.game.data.attributeManager = new global::Utility.AttributeManager();
				app.view.ui.village.Load();
				app.model.game.village.game.solver.preferenceHandler.Load();

				if(ServerController.isMultiMode)
				{
					// Takes a fixed entry from the village-tagged assets, so the database must
					// hold at least five of them.
					app.model.game.village.current = app.model.game.database.FindAllByTags<VillageAsset>("village")[4];
					Notify("village.enter@click", this);
				}
				else
				{
					app.model.game.tutorial.Load();
					app.view.ui.village.levelMap.Show(0f);
					app.view.ui.village.levelMap.DisplayLevelMap();
					app.view.ui.tutorial.Set(TutorialStep.Page.LevelInfo);
				}
			}
			break;
		case "modal.close":
			OnModalClose( p_target as Modal );
			break;

		case "game-hud.village@click":
			app.view.ui.village.enter.Hide(0f);
			app.view.ui.hud.SetMode(HudView.Mode.Village);
			app.view.ui.village.levelMap.Show(0f);
			app.view.ui.village.levelMap.DisplayLevelMap();
			break;
			#region Station
		case "village.node@click":
			ButtonView v_BtnView = p_target as ButtonView;
			StringTag v_StrTag = v_BtnView.GetComponent<StringTag>();
			var v_AssetGuids = v_StrTag.tagList;
			// The node's first tag is the village GUID. A missing asset logs the GUID and leaves
			// the whole handler.
			string r_Guid = v_AssetGuids[0];
			VillageAsset v_VillageAsset = app.model.game.database.FindByGUID<VillageAsset>(r_Guid);

			if( !v_VillageAsset )
			{
				// Village not found!
				Log("Villaged guid[" + r_Guid + "] not found!");
				return;
			}
			else
				Log("Villaged guid[" + r_Guid + "] found!");

			// The current village and level are set before the name check, so they are in place
			// whichever panel opens next.
			v_VillageAsset.firstPlay = false;

			app.model.game.village.current = v_VillageAsset;

			app.model.game.level = v_VillageAsset.level;
			// Without a stored username, the name modal opens instead of the scout panel.
			if( !PlayerPrefs.HasKey("username") )
			{
				app.view.ui.modal.Open( ModalType.Name );
			}
			else
			{
				app.view.ui.village.scoutPanel.SetInformation();
			}
		break;
#endregion
	case "village.change@click":
		VillageView v_VillageView = app.view.ui.village;
		VillageAsset v_VAssetSelected = v_m.current;

		// The scout panel is hidden when no village is selected.
		if( !v_VAssetSelected )
		{
			v_VillageView.scoutPanel.Hide();
		}
		break;
	case "village.state@change":
		// The new state arrives as the second data item, boxed as an int.
		var v_state = (VillageGameState)(int)p_data[1];
		switch (v_state)
		{
		case VillageGameState.GameComplete:
			break;
		}
		break;
		}
	}

	public void OnStateChange( GameState p_from, GameState p_to )
	{
		switch ( p_to )
		{
		case GameState.GameStart:
			// Moves from GameStart to GameUpdate after 0.5 seconds.
			app.model.game.DelayState( 0.5f, GameState.GameUpdate );
			break;
		case GameState.GameUpdate:
			break;
		}
	}
	
	private void OnModalClose( Modal p_modal )
	{
	}
}
