/*
 * Routes overlay notifications: HUD and village buttons open the matching modal, while background
 * and close clicks close it. Pinch gestures close the modal or open the library. Opening and
 * closing a modal flagged hideHud hides and then restores the HUD. Closing the village-enter
 * screen during play holds the match behind a confirmation dialog.
 */
using UnityEngine;
using System;
using SmartLocalization;
using thelab.mvc;
using Utility;
using village;
using Storage = village.utility.Storage;
using UnityEngine.EventSystems;

/**
 * Class for this controll is responsible for all the overlay based UI
 */
public class ModalController:Controller<MagiTech> {
	public ModalController() {
	}

	public override void OnNotification(string p_event, UnityEngine.Object p_target, params object[] p_data) {
		switch (p_event) {
		case "modal.background@click":
			app.view.ui.modal.Close ();
			break;
		case "game-hud.build@click":
			app.view.ui.modal.Open(ModalType.Build);
			break;
		case "game-hud.settings@click":
			app.view.ui.modal.Open(ModalType.Settings);
			break;
		case "game-hud.crystal-ball@click":
			app.view.ui.modal.Open(ModalType.CrystalBall);
			break;

		case "modal.story@click":
			app.view.ui.modal.Open(ModalType.Story);
			break;
		case "village.scout@click":
			app.view.ui.modal.Open(ModalType.VillageScout);
			break;

		// Entering a village fills the hero UI, shows the enter panel and hides the scout panel
		// and level map.
		case "village.enter@click":
			app.view.ui.village.enter.AssignHeroToUI();
			app.view.ui.village.enter.Show(0);
			app.view.ui.scout.Hide();
			app.view.ui.village.levelMap.Hide (0f);
			break;
		case "village-enter.close@click":
			// When idle the panel just hides. In GameUpdate the state drops to Idle while the
			// dialog is open; "Yes" then sets GameAbort and any other answer restores the saved
			// GameUpdate state. Other states do nothing.
			switch (app.model.game.village.game.state) {
			case VillageGameState.Idle:
				app.view.ui.village.enter.Hide(0f);
				break;
			case VillageGameState.GameUpdate:
				// Add a blocker to the game
				VillageGameState last = app.model.game.village.game.state;
				app.model.game.village.game.state = VillageGameState.Idle;

				app.view.ui.modal.Dialog("Exit", "Are you sure you want to leave?", delegate(string opt) {
					if (opt == "Yes") {
						app.model.game.village.game.state = VillageGameState.GameAbort;
					} else {
						app.model.game.village.game.state = last;
					}
				}, new string[]{"Yes", "No"});
			break;
			}
			break;
		case "game-hud.trade@click":
			break;
		case "modal.factory@click":
			// The factory modal opens only while the match is in GameUpdate.
			if (app.model.game.village.game.state != VillageGameState.GameUpdate){
				return;
			}
			app.view.ui.modal.Open(ModalType.Factory);
			break;
		case "modal.library@click":
			app.view.ui.modal.Open(ModalType.Library);
			break;

		case "modal.crystalball-query@drop":
			// p_data[0] is the pointer event. A dragged object without a StringTag is logged and
			// ignored.
			PointerEventData pointer = (PointerEventData)p_data[0];
			DropView drop = (DropView)p_target;

			CrystalBallModal cb_modal = (CrystalBallModal)app.view.ui.modal.GetModal(ModalType.CrystalBall);
			string itemName = drop.name;
			
			StringTag tag = pointer.pointerDrag.GetComponent<StringTag>();
			if (!tag) {
				Log("Error no Query Found!");
				return;
			}

			GameSingletonView.SimpleCoroutine(()=>{
			}, 1f / 60f);

		break;

		case "game.zoom.out@pinch":
			app.view.ui.modal.Close();
			break;
		case "game.zoom.in@pinch":
			app.view.ui.modal.Open(ModalType.Library);
			break;
		case "modal.close@click":
			Log("Close");
			app.view.ui.modal.Close();
			break;
		case "modal.open":
		{
			Modal modal = (Modal)p_target;
			// Modal open and close events hide and restore the HUD only for modals with hideHud
			// set.
			if (modal.hideHud) {
				app.view.ui.hud.Hide(0);
			}
		}
			break;
		case "modal.close":
		{
			Modal modal = (Modal)p_target;
			if (modal.hideHud) {
				app.view.ui.hud.Show(0);
			}
		}
			break;
		}
	}

}
