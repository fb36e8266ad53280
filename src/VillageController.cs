/*
 * Runs the village trading match. OnNotification turns button clicks and product drops into model
 * and view changes, and OnStateChange advances the match by assigning the next VillageGameState. A
 * match starts on "village-enter.start@click", which resets the player and segments and asks the
 * control view to start. The control view's callback runs PrepareAllGameData, which sets GameStart
 * after a 7-second delay. From there states chain through RoundPreStart, RoundStart and
 * GameUpdate, and RoundEnd either loops back or reaches GameComplete, where CloseGame shows
 * results and clears match data. UpdateStore refreshes the product and spell buttons after each
 * change.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using thelab.mvc;
using village;
using village.utility;
using Utility;
using Storage = village.utility.Storage;

public class VillageController:Controller<MagiTech> {
	/// <summary>
	/// Control view chosen at match start from ServerController.isMultiMode; every later call to it
	/// relies on that start having run.
	/// </summary>
	public VillageCtrlInterface vCtrlView;

	public VillageController() {
	}


	/// <summary>
	/// Sibling controllers looked up by name on each access.
	/// </summary>
	public CrystalBallController crystalballCtrl { get { return Find<CrystalBallController>("crystalball"); } }
	public SpellController spellCtrl { get { return Find<SpellController>("spell"); } }
	public override void OnNotification(string p_event, UnityEngine.Object p_target, params object[] p_data) {
		// Shorthands resolved on every notification, since the handlers below read and write both
		// model and view.
		VillageGameModel m_game = app.model.game.village.game;
		VillageGameView v_game = app.view.ui.village.game;
		VillageModel m_village = app.model.game.village;
		switch (p_event) {
		case "village-enter.start@click":
			//---- Music ---- //
			app.view.audio.Fade<GameAudioType>(GameAudioType.GameMusic, 0, 1);
			app.view.audio.Play<GameAudioType>(GameAudioType.Versus, -1);
			app.view.audio.Fade<GameAudioType>(GameAudioType.Versus, 1, 0.8f);
			app.view.ui.village.scoutPanel.Hide();
			app.view.ui.village.enter.Hide (0f);
			app.view.ui.village.levelMap.Hide (0f);
			// The player is reset from the chosen village before anything reads its values.
			// Results, trade animation and segments from a previous match are cleared here too.
			m_village.player.InitialSetting(m_village.current);
			app.view.ui.village.result.Clear ();
			v_game.tradeAnim.Exit();
			m_game.segments.Clear();
			v_game.customer.ClearSegment();
			// spells
			spellCtrl.spellHandler=new SpellHandler();
			// lab
			vCtrlView = app.view.game.villageCtrlView.GetVillageControl(ServerController.isMultiMode);
			// hud
			app.view.ui.hud.SetMode (HudView.Mode.VillageGame);
			v_game.Show (0);
			v_game.ChangeBackground (null, 0);
			m_game.round = 0;
			//---- VERSUS / BATTLE MESSAGE ---
			v_game.SetVillageBattleMessage(m_village.player, null, m_village.current);
			// The battle message was just set with no opponent; PrepareAllGameData sets it again
			// with the real opponent.
			v_game.PlayBattleMessage(true);
			// Match data is prepared only when the control view invokes this callback.
			vCtrlView.GameStart(()=>{
				PrepareAllGameData();
			});
			break;

		case "village.product_item@click":
		{
			// The clicked button's name is an asset GUID and its second tag is the magic type used
			// for the storage lookup.
			ButtonView from = (ButtonView)p_target;
			StringTag tag = from.GetComponent<StringTag>();
			MagitechAsset mgtk_item = app.model.game.database.FindByGUID(from.name);
			PlayerModel seller = m_village.player;
			Storage.Product prod_items = seller.storage.GetProductByGUID(mgtk_item.guid, tag.tagList[1]) [0];
			app.view.ui.tutorial.Set(TutorialStep.Page.Level2Trade3, m_village.current, 2);

			VillageGameStoreModal vmodal = app.view.ui.modal.GetModal<VillageGameStoreModal>();
			// The store modal's callback saves the chosen price in seller.assetSetting under the
			// asset GUID, where a later product drop reads it as the sale price. It then disables
			// the button and refreshes the store.
			vmodal.Set(mgtk_item, (VillageGameStoreModal obj) => {
				seller.assetSetting[mgtk_item.guid] = obj.price;
				from.enabled = false;
				UpdateStore();
			});
			app.view.ui.modal.Open(vmodal);
		}
			break;

		case "village.product@drop":
		{
			DropView to = (DropView)p_target;
			// The drop zone index is the sibling position of the drop view's parent and selects
			// the segment that gets the sale.
			int dropZone = to.transform.parent.GetSiblingIndex();
			// p_data[1] is the dragged product object, named by its asset GUID.
			GameObject from = (GameObject)p_data[1];

			StringTag tag = from.GetComponent<StringTag>();
			MagitechAsset mgtk_item = app.model.game.database.FindByGUID(from.name);
			PlayerModel seller = m_village.player;

			Log("Product Drop Zone id[" + dropZone + "]");
			VillageGameModel.Segment.Sale sale = new VillageGameModel.Segment.Sale();
			// Takes the first stored product matching the GUID and the magic type from the
			// object's second tag.
			Storage.Product prod_items = seller.storage.GetProductByGUID(mgtk_item.guid, tag.tagList[1]) [0];
			VillageAsset.Demand m_demand = m_game.data.GetDemandData(m_game.segments, m_game.round, mgtk_item.guid, dropZone, seller.guid);
			sale.product = prod_items;
			sale.seller_id = seller.guid;
			sale.village_index = dropZone;
			// In TheaterTime a drop is ignored; the check comes after the lookups above but before
			// any state changes.
			if (m_game.state == VillageGameState.TheaterTime) {
				return;
			}
			VillageGameStoreModal vmodal = app.view.ui.modal.GetModal<VillageGameStoreModal>();
			// A seller can quote an item only once per segment, so a repeated drop changes
			// nothing. A drop with no stock left also changes nothing.
			if (!m_game.segments [dropZone].CheckDuplicateSale(seller.guid, mgtk_item.guid)) {
				int itemSafeCount = seller.storage.GetStoredCount(mgtk_item.guid, prod_items.magicType);
				if(itemSafeCount <= 0){return;}
				// The sale price is the one saved by the store modal for this GUID, and quantity
				// starts at zero.
				sale.price = seller.assetSetting[mgtk_item.guid];
				sale.quantity = 0;
				m_game.segments[dropZone].saleQueue.Add(sale);
				// Marks the product as quoted in storage and shows the quote on the customer view.
				// The drop is then sent to the control view as JSON with zone, seller, item, magic
				// type and price.
				m_village.player.storage.SetProductStatus(mgtk_item.guid, prod_items.magicType, Storage.Product.Status.Quote);	
				v_game.customer.ProductQuoteUp(dropZone, prod_items, seller, sale.price); 

				JSONObject server_data = new JSONObject();
				server_data.AddField("villager_index", dropZone);
				server_data.AddField("seller_id", seller.guid);
				server_data.AddField("item_name", mgtk_item.name);
				server_data.AddField("product_type", prod_items.magicType);
				server_data.AddField("action_type","Product");
				server_data.AddField("price", sale.price);
				vCtrlView.ProductSpellDrop(server_data);

				// Segments and store buttons are refreshed after the queue changes.
				m_game.RefreshSegment();
				UpdateStore();
				app.view.audio.Play<GameAudioType>(GameAudioType.Hero_Click, -1);
				app.view.ui.tutorial.Set(TutorialStep.Page.MainUITrade4, m_village.current, 1);
			}
		}
			break;
		case "village.turn-end@click":
			if (m_game.state == VillageGameState.TheaterTime) {
				return;
			}
			// Adds the queue size once per own sale, so the total is positive exactly when the
			// player has at least one sale queued in any segment; only the > 0 test is used.
			int countSales = 0;
			foreach (VillageGameModel.Segment segment in m_game.segments) {
				foreach (VillageGameModel.Segment.Sale sale in segment.saleQueue) {
					if (sale.seller_id == m_village.player.guid) {
						countSales += segment.saleQueue.Count;
					}
				}
			}
			// With sales queued, the round end goes straight to the control view with the player's
			// coins and mana, and RoundReady is requested through DelayState.
			if (countSales > 0) {
				JSONObject server_data = new JSONObject();
				server_data.AddField("coin", m_village.player.coins);
				server_data.AddField("mana", m_village.player.mana);
				vCtrlView.EndRoundClick(server_data);

				v_game.SetRoundReady(true);
				m_game.DelayState(0.2f, VillageGameState.RoundReady);

			} else {
				// Popup a confirmation dialog
				app.view.ui.modal.Dialog(app.model.lang.GetTextValue("qs.warning"), app.model.lang.GetTextValue("qs.endround"), delegate(string opt) {
					// Without sales the player must confirm. The same end-round steps run only on
					// "Confirm" and only when the village level is not 0, so an empty round cannot
					// be ended on a level-0 village.
					if (opt == "Confirm" && m_village.current.level != 0) {
						JSONObject server_data = new JSONObject();
						server_data.AddField("coin", m_village.player.coins);
						server_data.AddField("mana", m_village.player.mana);
						vCtrlView.EndRoundClick(server_data);

						v_game.SetRoundReady(true);
						m_game.DelayState(0.2f, VillageGameState.RoundReady);
					}
				}, new string[]{"Confirm", "Cancel"});
			}

			break;
		case "village-game.pause@click":
			app.view.ui.modal.Open (ModalType.GamePause);
			VillageGamePauseModal modal = app.view.ui.modal.GetModal<VillageGamePauseModal>();
			// The pause modal shows the one-based round, so round index 2 shows as 3. It also
			// shows the remaining time less one frame, never below 1.
			modal.Set(m_game.round + 1, Mathf.Max(m_game.roundTime - Time.deltaTime, 1f));

			break;
		case "village.result.ok@click":
			// Returns from the result screen to the level map with the HUD in village mode.
			app.view.ui.village.result.Hide(0f);
			app.view.ui.village.game.Hide(0f);
			app.view.ui.village.scoutPanel.Hide();
			app.view.ui.hud.Hide(0f);
			app.view.ui.village.levelMap.Show(0f);
			app.view.ui.hud.SetMode(HudView.Mode.Village);
			// On victory (as the result showed it: the match's data is cleared by now) the next
			// village's mana is given to the player and the unlock index advances even past the last village.
			if (app.view.ui.village.result.victory) {
				Log("Victory!");
				int nextIndex = app.model.game.village.nextUnlocked;
				Log("Next Village id[" + app.model.game.village.nextUnlocked + "]");
				List<VillageAsset> villages = app.model.game.database.FindAllByTags<VillageAsset>("village");
				Log("Found " + villages.Count + " villages!");
				if (nextIndex < villages.Count) {
					VillageAsset next = villages[nextIndex];
					Log("Next Village [" + next.name + "] mana["+next.mana+"]");
					m_village.player.mana = next.mana;
				}
				app.model.game.village.nextUnlocked++;
			} else {
				Log("Defeat!");
			}
			break;
		}
	}

	/// <summary>
	/// Reacts to entering p_to; p_from is not read. Most cases end by assigning the next state,
	/// giving GameStart, RoundPreStart, RoundStart, GameUpdate, and later RoundEnd back to
	/// RoundPreStart or on to GameComplete and then Idle.
	/// </summary>
	public void OnStateChange(VillageGameState p_from, VillageGameState p_to) {
		VillageModel m_village = app.model.game.village;
		VillageGameModel m_game = app.model.game.village.game;
		VillageGameView v_game = app.view.ui.village.game;
		switch (p_to) {

		case VillageGameState.GameStart:
			app.view.ui.village.result.ClearResultText ();
			
			// Versus music fades out over half a second. Two seconds later, village music starts
			// at zero and rises to 0.25 over four seconds.
			app.view.audio.Fade<GameAudioType>(GameAudioType.Versus, 0, 0.5f);
			GameSingletonView.SimpleCoroutine(()=>{
				app.view.audio.Play<GameAudioType>(GameAudioType.VillageMusic, 0);
				app.view.audio.Fade<GameAudioType>(GameAudioType.VillageMusic, 0.25f, 4f);
			}, 2f);

			// Prepare products for trading
			app.view.ui.modal.GetModal<FactoryModal>().productFrame.GenerateProduct(m_village.current);

			// The player starts with the village's worker and coin values, and both sides' mana is
			// set to zero.
			v_game.FadeBackground();
			m_village.player.worker = m_village.current.worker;
			m_village.player.coins = m_village.current.coin;
			m_village.player.mana = 0;
			m_village.opponent.mana = 0;
			app.view.ui.tutorial.Set(TutorialStep.Page.MainUITrade1, m_village.current, 1);
			app.view.ui.tutorial.Set(TutorialStep.Page.Level2Trade, m_village.current, 2);
			app.view.ui.tutorial.Set(TutorialStep.Page.MainUIProduce,m_village.current,3);
			app.view.ui.tutorial.Set(TutorialStep.Page.MainUISpell1, m_village.current, 4);

			// Chains straight into the first round's pre-start.
			m_game.state = VillageGameState.RoundPreStart;

			break;

		case VillageGameState.RoundPreStart:
			// Finds the first scripted event whose round equals the current zero-based round.
			VillageAsset.Event events = m_village.current.eventSettings.Find(x =>  x.round == m_game.round);
			v_game.SetCompetitorRoundReady(0);
			// With an event, the modal opens and its effect is applied to the player at once. The
			// round then starts only from the modal's callback, after an optional background
			// change. Without an event the round starts immediately.
			if (events != null) {
				VillageEventModal modal = app.view.ui.modal.GetModal<VillageEventModal>();
				modal.Set(events, delegate(VillageEventModal p_modal) {
					if (events.background != null) {
						v_game.ChangeBackground(events.background);
					}
					m_game.state = VillageGameState.RoundStart;
				});
				app.view.ui.modal.Open(modal);
				EventsHandler.EventAffect(m_village.player, events, m_village);
			} else {
				m_game.state = VillageGameState.RoundStart;
			}
			break;

		case VillageGameState.RoundStart:
			// Each round restarts the timer at roundTimeMax and shows a one-based title, so round
			// 0 of 5 reads "ROUND 1 / 5".
			m_game.roundTime = m_game.roundTimeMax;

			v_game.SetRound(m_game.round);
			v_game.SetRoundReady(false);

			app.view.ui.village.game.PlayTurnState(("Round " + (m_game.round + 1).ToString() + " / " + m_game.roundMax).ToUpper());

			// Every seller starts its turn before segment spells are recast and the store buttons
			// refresh.
			foreach (SellerModel player in m_village.players) {
				player.StartTurn();
			}
			
			m_game.SegmentSpellRecast();
			UpdateStore();

			v_game.HandleButtonsAppearance("universal", false);
			v_game.SetWorker(m_village.player.worker, m_village.player.position);
			v_game.SetWorker(m_village.opponent.worker, m_village.opponent.position);

			// The crystal ball is sent the "Main Menu" action before the state moves to
			// GameUpdate.
			crystalballCtrl.OnAction("Main Menu");
			
			m_game.state = VillageGameState.GameUpdate;

			break;

		// RoundReady and TheaterTime need no action here.
		case VillageGameState.RoundReady:
			break;

		case VillageGameState.TheaterTime:
			break;

		case VillageGameState.RoundEnd:
			// The round index rises before the check, so with roundMax 3 the game completes when
			// round reaches 3 after the third round. Otherwise segments are refilled, refreshed
			// and closed for the round, both sellers end their turns, and the next round begins.
			m_game.round++;
			if (m_game.round >= m_game.roundMax) {
				m_game.state = VillageGameState.GameComplete;
				return;
			} 

			v_game.customer.PromotionDeactivate();
			m_game.RefulfillSegment (1);
			m_game.RefreshSegment ();
			m_game.SegmentRoundEnd ();
			m_village.player.EndTurn();
			m_village.opponent.EndTurn();
			m_game.state = VillageGameState.RoundPreStart;

			break;

		case VillageGameState.GameComplete:
			v_game.ClearTitle();
			VillageResultView result = app.view.ui.village.result;
			// Results come from queued revenue and total cost: revenue 300 and cost 120 give
			// profit 180, and a starting coin of 500 shows end cash 680. Both sides use the
			// village's starting coin.
			float p_revenue = m_game.GetRevenueFromQueue(m_village.player.guid);
			float c_revenue = m_game.GetRevenueFromQueue(m_village.opponent.guid);
			float p_cost = m_village.player.totalCost;
			float c_cost = m_village.opponent.totalCost;
			float p_profit = p_revenue - p_cost;
			float c_profit = c_revenue - c_cost;
			result.SetResult(p_revenue, c_revenue, "revenue");
			result.SetResult(p_cost, c_cost, "cost");
			result.SetResult(p_profit, c_profit, "profit");
			result.SetResult(m_village.current.coin, m_village.current.coin, "start_cash");
			result.SetResult(p_profit + m_village.current.coin, c_profit + m_village.current.coin, "end_cash");
			result.SetAvatar(m_village.player.icon, m_village.opponent.icon);
			// CloseGame clears segments and storage, so every value above must be read before it;
			// the state then returns to Idle.
			CloseGame();

			m_game.state = VillageGameState.Idle;
			break;

		// Abort funnels into GameComplete so the result screen still appears; the state stays
		// GameAbort meanwhile, so the aborted match earns no stars.
		case VillageGameState.GameAbort:
			vCtrlView.GameAbort();
			app.view.ui.modal.GetModal(ModalType.GamePause).Close();
			OnStateChange(p_to, VillageGameState.GameComplete);
			break;
		}
	}

	void Update() {
		VillageGameModel m_game = app.model.game.village.game;
		VillageGameView v_game = app.view.ui.village.game;
		
		switch (m_game.state) {
		case VillageGameState.Idle:
			return;
			
		case VillageGameState.GameUpdate:
			return;
		}
	}

	/// <summary>
	/// Ends the match. Village music fades over one second and is stopped at 1.2 seconds while menu
	/// music fades in. On victory the objective count is sent through the match data. Objectives
	/// are counted before segments, the action queue, attributes and storage are cleared, and the
	/// control view closes the match last.
	/// </summary>
	public void CloseGame() {
		VillageModel m_village = app.model.game.village;
		VillageGameModel m_game = app.model.game.village.game;

		app.view.audio.Fade<GameAudioType>(GameAudioType.VillageMusic, 0, 1);
		GameSingletonView.SimpleCoroutine(()=>{
			app.view.audio.Stop<GameAudioType>(GameAudioType.VillageMusic);
		}, 1.2f);
		app.view.audio.Play<GameAudioType>(GameAudioType.GameMusic, 0);
		app.view.audio.Fade<GameAudioType>(GameAudioType.GameMusic, 1, 1);

		int objectiveNumber = app.model.game.village.game.GetObjectives(m_village.player, m_village.opponent).Count;
		if (app.model.game.village.game.IsVictory()) {
			m_game.data.sendVillageDataToServer (objectiveNumber);
		}
		app.view.ui.hud.Hide(0);
		app.view.ui.village.result.Open();
		app.view.ui.village.game.customer.ClearSegment();
		m_game.segments.Clear ();
		m_game.queueActionList.Clear ();
		m_game.data.attributeManager.Clear ();
		app.view.ui.village.levelMap.DisplayLevelMap ();
		ClearStorage ();
		UpdateStore();
		vCtrlView.CloseMatch();
	}

	/// <summary>
	/// Fills the match UI with both players and reveals dialogue after 3 seconds. After 7 seconds
	/// it ends the battle message, gives any preset product, builds the segments and sets
	/// GameStart.
	/// </summary>
	public void PrepareAllGameData(){
		VillageGameModel m_game = app.model.game.village.game;
		VillageModel m_village = app.model.game.village;
		VillageGameView view = app.view.ui.village.game;

		app.view.ui.modal.GetModal<CrystalBallModal> ().crystallInfo.SetFilterItem (m_village.current.availableProduct);
		view.SetVillageBattleMessage (m_village.player, m_village.opponent, m_village.current);
		view.SetPlayersInfo (m_village.player, m_village.opponent);

		view.MainButtonPreSetting (m_village.current);
		GameSingletonView.SimpleCoroutine(()=>{
			view.RevealDialogue();
		}, 3f);

		// Runs on this controller's own coroutine, so it continues only while this component stays
		// active.
		StartCoroutine(AnimDelay(7f, ()=>{
			view.PlayBattleMessage (false);
			
			// allowPresetProduct holds a product name and a count as text, and an empty first
			// entry means no preset. Otherwise both sides get the same asset and count: a name
			// with "3" gives each side three.
			if (m_village.current.allowPresetProduct [0] != string.Empty) {
				MagitechAsset asset = app.model.game.database.FindByName (m_village.current.allowPresetProduct [0]);
				int count = int.Parse (m_village.current.allowPresetProduct [1]);
				m_village.player.SetInitialProduct(asset, count);
				m_village.opponent.SetInitialProduct(asset,count);
			}
			
			view.customer.CreateWholeSegment (m_village.current);
			m_game.RefreshSegment ();
			m_game.state = VillageGameState.GameStart;
		}));
	}

	public void UpdateStore() {
		VillageGameView view = app.view.ui.village.game;
		VillageModel model = app.model.game.village;

		// Buttons are active in every state except EnemyTurn.
		bool isMyTurn = (model.game.state == VillageGameState.EnemyTurn) ? false : true;
		view.SetProductIcon(view.Find<Transform>("content.buttons.products.items"), model.player, isMyTurn);
		view.SetSpells(view.Find<Transform>("content.buttons.spells.items"), model.player.spells, isMyTurn);
	}

	/// <summary>
	/// Clears both sellers' data at match end.
	/// </summary>
	public void ClearStorage() {
		VillageModel m_village = app.model.game.village;
		m_village.player.Clear ();
		m_village.opponent.Clear();
	}

	/// <summary>
	/// Waits waitTime seconds of scaled game time, then invokes the callback once.
	/// </summary>
	IEnumerator AnimDelay(float waitTime, System.Action callback) {
		yield return new WaitForSeconds(waitTime);
		callback();
	}

}
