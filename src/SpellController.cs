/*
 * Handles spells and pricing in the village game. Spells can be dropped on a customer or a
 * product, cast on self by click, or opened for details, and a product's price can be set from the
 * store modal. Each cast path prepares crystal-ball charts, gives the spell modal a callback and
 * opens it. When confirmed, the callback spends one mana, removes the spell from the player,
 * builds a JSON action, applies it through spellHandler and sends it to ProductSpellDrop. Record
 * then queues it as a spell action for the round. Drag and press events only switch the highlight
 * of valid drop targets.
 */
using UnityEngine;
using UnityEngine.AI;
using thelab.mvc;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using Crystalball;

public class SpellController : Controller<MagiTech>
{
	/// <summary>
	/// Fetched on each access. Every Set call replaces the callback, so only the most recently
	/// prepared spell is cast.
	/// </summary>
	public VillageGameSpellModal mdl { get { return app.view.ui.modal.GetModal<VillageGameSpellModal>(); } }

	/// <summary>
	/// Must be assigned before any cast callback runs, because every cast calls it.
	/// </summary>
	public SpellHandler spellHandler;

	public override void OnNotification(string p_event, Object p_target, params object[] p_data)
	{
		var vm = app.model.game.village;
		var vc = app.controller.game.village;
		switch (p_event)
		{
		case "spell.customer@drop":
			var v_sp = (GameObject)p_data[1];
			var droped_customer = (DropView)p_target;
			// The villager index is the sibling position of the nearest CanvasGroup ancestor.
			// Customer panels must therefore be ordered like vm.game.segments.
			int villager_index = droped_customer.transform.GetComponentInParent<CanvasGroup>().transform.GetSiblingIndex();

			VillageGameModel.Segment segment = vm.game.segments[villager_index];

			// The dragged object's second tag holds the spell GUID.
			SpellAsset cur_spell = app.model.game.database.FindByGUID<SpellAsset>(v_sp.GetComponent<StringTag>().tagList[1]);
			var lang = app.model.lang;

			// Drops during TheaterTime are ignored, but only after the segment and spell have been
			// looked up.
			if (vm.game.state == VillageGameState.TheaterTime)
				return;

			// Loads the "Promotion" charts and pads the first one to as many entries as the spell
			// has actions.
			app.controller.game.village.crystalballCtrl.OnAction("Promotion", cur_spell.actions.Length);

			mdl.Set(cur_spell, (p_modal) =>
			{
				Log("SPELL CAST!!!!");
				// With no mana left, the spell is neither spent nor removed, and a dialog appears
				// after 0.2 seconds.
				if (vm.player.mana <= 0)
				{
					GameSingletonView.SimpleCoroutine(() => {
						app.view.ui.modal.Dialog("Sorry", lang.GetTextValue("qs.manaout"), null, "Ok");
					}, 0.2f);
				}
				else
				{
					vm.player.mana--;
					vm.player.spells.Remove(cur_spell);
					// The particle effect comes from a "spellEffect" sibling under the customer's
					// parent.
					droped_customer.transform.parent.FindChild("spellEffect").GetComponent<ParticleSystem>().Play();
					JSONObject activeSpellJson = new JSONObject();
					activeSpellJson.AddField("villager_index", villager_index);
					activeSpellJson.AddField("select_index", p_modal.selectIndex);
					activeSpellJson.AddField("seller_id", vm.player.guid);
					activeSpellJson.AddField("item_name", cur_spell.name);
					activeSpellJson.AddField("target", cur_spell.target);
					activeSpellJson.AddField("action_type", "Spell");
					spellHandler.ImmediateEffectSpell(vm.player, cur_spell, p_modal.selectIndex, vm, activeSpellJson);

					app.controller.game.village.vCtrlView.ProductSpellDrop(activeSpellJson);

					VillageGameModel.Segment.Spell segmentSpell = new VillageGameModel.Segment.Spell(cur_spell, p_modal.selectIndex, activeSpellJson);
					// Stored per seller, so the segment's spells dictionary must already hold an
					// entry for the player's GUID.
					segment.spells[vm.player.guid].Add(segmentSpell);
					app.view.audio.Play<GameAudioType>(GameAudioType.Spell, -1, -1);
					Record(cur_spell, vm.player, activeSpellJson);
				}
			});
			app.view.ui.modal.Open(mdl);
			break;
		case "spell.product@drop":
			var v_sp2 = (GameObject)p_data[1];
			var storeObj = (DropView)p_target;
			var tag2 = storeObj.GetComponent<StringTag>();
			// Reuses variables declared in the first case, since all cases share the switch scope.
			villager_index = storeObj.transform.GetComponentInParent<CanvasGroup>().transform.GetSiblingIndex();
			lang = app.model.lang;
			segment = vm.game.segments[villager_index];

			var spell = app.model.game.database.FindByGUID<SpellAsset>(v_sp2.GetComponent<StringTag>().tagList[1]);
			var product_asset = app.model.game.database.FindByGUID<MagitechAsset>(tag2.tagList[0]);
			// Product tag layout: product GUID, villager index, seller id and product type, in
			// that order.
			string storeAssetGuid = tag2.tagList[0];

			if (vm.game.state == VillageGameState.TheaterTime)
				return;
			// Pricing keeps a single chart entry. Other spells are padded to their action count,
			// for example three entries for a spell with three actions.
			var sc = spell.name == "Pricing" ? 1 : spell.actions.Length;

			app.controller.game.village.crystalballCtrl.OnAction(spell.name, sc);

			mdl.Set(spell, (p_modal) =>
			{
				Log("SPELL CAST!!!!");
				if (vm.player.mana <= 0)
				{
					GameSingletonView.SimpleCoroutine(() => {
						app.view.ui.modal.Dialog("Sorry", lang.GetTextValue("qs.manaout"), null, "Ok");
					}, 0.2f);
				}
				else
				{
					vm.player.mana--;
					vm.player.spells.Remove(spell);

					JSONObject json = new JSONObject();
					json.AddField("product_name", product_asset.name);
					json.AddField("villager_index", int.Parse(tag2.tagList[1]));
					json.AddField("seller_id", tag2.tagList[2]);
					json.AddField("product_type", tag2.tagList[3]);
					json.AddField("select_index", p_modal.selectIndex);
					json.AddField("item_name", spell.name);
					json.AddField("target", spell.target);
					json.AddField("action_type", "Spell");
					spellHandler.ImmediateEffectSpell(vm.player, spell, p_modal.selectIndex, vm, json);

					app.controller.game.village.vCtrlView.ProductSpellDrop(json);

					app.view.audio.Play<GameAudioType>(GameAudioType.Spell, -1, -1);
					Record(spell, vm.player, json);
					// The store is refreshed before the sale is read. First throws if the player
					// has no sale of this product in the segment.
					app.controller.game.village.UpdateStore();

					var cursale = segment.saleQueue.First(x => x.seller_id == vm.player.guid && x.product.asset.guid == storeAssetGuid );
					
					app.view.ui.village.game.customer.UpdateQuoteUp(villager_index, storeAssetGuid, cursale);
				}
			});
			app.view.ui.modal.Open(mdl);
			break;
		case "spell.cast@click":
			var v_btn = p_target as ButtonView;
			var cast_sp = v_btn.GetComponent<StringTag>();
			var current_spell = app.model.game.database.FindByGUID<SpellAsset>(cast_sp.tagList[1]);
			var lang2 = app.model.lang;
			// Only spells that target "self" can be cast by click; any other spell does nothing
			// here.
			if (current_spell.target != "self")
				return;


			mdl.currentSpell = current_spell;
			// Charts are loaded under the spell's name before the modal opens.
			app.controller.game.village.crystalballCtrl.OnAction(current_spell.name);

			mdl.Set(current_spell, (p_modal) =>
			{
				if (vm.player.mana <= 0)
				{
					GameSingletonView.SimpleCoroutine(() => {
						app.view.ui.modal.Dialog("Sorry", lang2.GetTextValue("qs.manaout"), null, "Ok");
					}, 0.2f);
					return;
				}
				vm.player.mana--;
				vm.player.spells.Remove(current_spell);

				JSONObject json = new JSONObject();
				json.AddField("seller_id", vm.player.guid);
				json.AddField("select_index", p_modal.selectIndex);
				json.AddField("duration", current_spell.duration);
				json.AddField("target", current_spell.target);
				// -1 marks a cast tied to no villager, and Record stores that same -1.
				json.AddField("villager_index", -1);
				json.AddField("item_name", current_spell.name);
				json.AddField("action_type", "Spell");

				// Adding it to activeSpells makes ShowSpellChart match it as "name-selectIndex" in
				// the "Spell" chart refresh further down.
				app.model.game.village.player.activeSpells.Add(json);

				spellHandler.ImmediateEffectSpell(vm.player, current_spell, p_modal.selectIndex, vm, json);
				app.controller.game.village.vCtrlView.ProductSpellDrop(json);

				// The worker is redrawn at the player's position because self spells can change
				// the player's own state.
				app.view.ui.village.game.SetWorker(vm.player.worker, vm.player.position);

				app.controller.game.village.crystalballCtrl.OnAction("Spell");
				Record(current_spell, vm.player, json);
			});
			app.view.ui.modal.Open(mdl);
			break;
		case "spell.product@click":
			var v_btn3 = p_target as ButtonView;
			villager_index = v_btn3.transform.GetComponentInParent<CanvasGroup>().transform.GetSiblingIndex();
			StringTag stTag = v_btn3.GetComponent<StringTag>();
			SellerModel player = vm.player;

			segment = vm.game.segments[villager_index];
			product_asset = app.model.game.database.FindByGUID<MagitechAsset>(v_btn3.GetComponent<StringTag>().tagList[0]);

			var v_storemodal = app.view.ui.modal.GetModal<VillageGameStoreModal>();

			v_storemodal.Set(product_asset, (obj) =>
			{
				// The new price becomes the player's setting for that product and is copied onto
				// every matching sale in this segment.
				player.assetSetting[product_asset.guid] = obj.price;

				var allsale = vm.game.segments[villager_index].saleQueue.Where(sale => sale.seller_id == player.guid && sale.product.asset.guid == product_asset.guid);
				// Iterates over a snapshot of the query rather than the live sale queue.
				foreach (var item in allsale.ToList())
				{
					item.price = obj.price;
				}
				JSONObject json = new JSONObject();
				json.AddField("villager_index", villager_index);
				json.AddField("seller_id", player.guid);
				json.AddField("item_name", product_asset.name);
				json.AddField("product_type", stTag.tagList[3]);
				json.AddField("action_type", "Product");
				json.AddField("price", obj.price);
				app.controller.game.village.vCtrlView.ProductSpellDrop(json);

				app.controller.game.village.UpdateStore();

				var cursale = segment.saleQueue.First(x => x.seller_id == vm.player.guid && x.product.asset.guid == product_asset.guid);

				app.view.ui.village.game.customer.UpdateQuoteUp(villager_index, product_asset.guid, cursale);
			});
			app.view.ui.modal.Open(v_storemodal);
			break;
		case "spell.moreInfo@click":
			var v_btn4 = p_target as ButtonView;
			// The spell tag sits on the button's parent, not on the button.
			var spell_Tag = v_btn4.transform.parent.GetComponent<StringTag>();
			var spell_Asset = app.model.game.database.FindByGUID<SpellAsset>(spell_Tag.tagList[1]);
			mdl.Set(spell_Asset);
			app.view.ui.modal.Open(mdl);
			break;
		case "spell.drag@drag-starts":
			var spelldrag_view = p_target as DragView;
			var dragTag = spelldrag_view.GetComponent<StringTag>();
			// The third tag names which drop views to highlight. Drag start and press turn the
			// highlight on, and drag end and release turn it off.
			app.view.ui.village.game.HighLightDropView(dragTag.tagList[2]);
			break;
		case "spell.drag@drag-end":
			var spelldrag_view2 = p_target as DragView;
			var dragTag2 = spelldrag_view2.GetComponent<StringTag>();
			app.view.ui.village.game.HighLightDropView(dragTag2.tagList[2], false);
			break;
		case "spell.cast@down":
			var castdown = p_target as ButtonView;
			var castdown_Tag = castdown.GetComponent<StringTag>();
			app.view.ui.village.game.HighLightDropView(castdown_Tag.tagList[2]);
			break;
		case "spell.cast@up":
			var castup = p_target as ButtonView;
			var castup_Tag = castup.GetComponent<StringTag>();
			app.view.ui.village.game.HighLightDropView(castup_Tag.tagList[2], false);
			break;
		}
	}

	public void Record(SpellAsset a, SellerModel seller, JSONObject json)
	{
		// Queues the cast as a spell action at zero price for the current round. The villager
		// index is read from the JSON's numeric field, so callers must always set
		// "villager_index".
		var qAction = new SellerModel.QueueAction(SellerModel.QueueAction.ActionType.Spell);
		qAction.spell = a;
		qAction.guid = a.guid;
		qAction.product.price = 0;
		qAction.player_id = seller.guid;
		qAction.round = app.model.game.village.game.round;
		qAction.color = seller.m_color;
		qAction.villager_index = (int)json.GetField("villager_index").n;
		qAction.jsonInfo = json;
		app.model.game.village.game.queueActionList.Add(qAction);
	}
}
