/*
 * Handles the menu scene: on load it fades in the game music, loads the singleton view and
 * restores volume and language. The campaign and multiplayer buttons set
 * ServerController.isMultiMode and call EnterGame. EnterGame fades the menu and music and loads
 * the game scene one second later. The other cases open and close the library and setting modals
 * and frames.
 */
using UnityEngine;
using System;

using thelab.mvc;
using SmartLocalization;
using Utility;

public class MenuController:Controller<MagiTech> {

	public int page;

	public float timeout;

	public MenuController() {
	}

	public override void OnNotification(string p_event, UnityEngine.Object p_target, params object[] p_data) {
		switch (p_event) {
		case "scene.load":
			Log ("scene loaded!");
			app.view.audio.Play<GameAudioType>(GameAudioType.GameMusic, 0);
			app.view.audio.Fade<GameAudioType>(GameAudioType.GameMusic, 1, 2);
			app.view.game.singletonView.Load();
			// Saved preferences are used when present; otherwise volume is 1 and language "zh-TW".
			AudioListener.volume = PlayerPrefs.GetFloat("SoundVolume", 1);
			app.model.lang.ChangeLanguage(PlayerPrefs.GetString("lang", "zh-TW"));
			break;

		case "menu.campaign@click":
			app.view.ui.modal.Close ();
			// Single or multiplayer mode is fixed here, before the game scene loads.
			ServerController.isMultiMode = false;
			EnterGame();

			break;

		case "menu.multiplayer@click":
			app.view.ui.modal.Close ();
			ServerController.isMultiMode = true;
			EnterGame();
			break;

		///---- Modal -----
		case "modal.library@click":
			app.view.ui.modal.Open(ModalType.Library);
			break;
		case "library.quiz.end@click":
			Log("Close");
			app.view.ui.modal.GetModal<LibraryModal>().OpenQuiz(false);
			break;
		case "modal.close@click":
			Log("Close");
			app.view.ui.modal.Close();
			break;

		///---- Frames ---
		case "frame.setting@click":
			app.view.ui.frame.Open(FrameType.Setting);
			break;
		case "frame.library@click":
			app.view.ui.frame.Open(FrameType.Library);
			break;
		case "frame.close@click":
			app.view.ui.frame.Close();
			break;
		}
	}

	public void EnterGame() {
		CanvasGroup canvas = app.view.ui.Find<CanvasGroup>("menu");
		UIUtility.Fade(canvas, 0, 1);
		app.view.audio.Fade<GameAudioType>(GameAudioType.GameMusic, 0, 1);
		// The one-second delay lets the music fade to zero before the scene changes.
		StartCoroutine(UtilityGroup.AnimDelay(1, ()=>{
			app.SceneLoad("game_zh-tw");
		}));
	}
}
