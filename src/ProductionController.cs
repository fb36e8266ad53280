/*
 * Produces or deletes a product repeatedly while its button is held, at most once per 0.2 units of
 * the button's hold value. Releasing the button resets the throttle and moves the tutorial to the
 * production chart page.
 */
using UnityEngine;
using thelab.mvc;

public class ProductionController : Controller< MagiTech >
{
	public override void OnNotification( string p_event, Object p_target, params object[] p_data )
	{
		VillageModel vm = app.model.game.village;
		switch (p_event)
		{
		case "production.product@hold":
			var v_btn = p_target as ButtonView;
			var sTag = v_btn.GetComponent<StringTag>();
			var asset = app.model.game.database.FindByGUID(sTag.tagList[0]);
			var productionView = app.view.ui.modal.GetModal<FactoryModal>().productFrame;
			ActionHold(() =>
				{
					// Only a tag named "demo" produces; any other tag deletes.
					if (sTag.name == "demo")
					{
						productionView.Produce(asset, "classic", vm.game.round);
					}
					else
					{
						productionView.Delete(asset, "classic");
					}
				}, v_btn);
			break;
		case "production.product@up":
			// Resetting the threshold lets the next press act at once.
			lastHoldTime = 0;
			app.view.ui.tutorial.Set(TutorialStep.Page.ProductionChart, vm.current, 1);
			break;
		}
	}

	float lastHoldTime = 0;
	void ActionHold(System.Action productionAct, ButtonView holdButton)
	{
		var delta = .2f;

		var time = holdButton.hold;
		// For example, hold 0 acts and sets the threshold to 0.2. Hold 0.1 is skipped, and hold
		// 0.25 acts and moves the threshold to 0.45.
		if (time >= lastHoldTime)
		{
			lastHoldTime = time + delta;
	
			productionAct.Invoke();
		}
	}
}
