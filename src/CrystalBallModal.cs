/*
 * Opening rebuilds the crystal-ball data list from the village's game data, has the village's
 * crystal-ball controller draw the chart and shows the "crystal_chart" tab. It then registers
 * tutorial steps and, after a short delay, filters the info panel on the village's first available
 * product. Closing returns the info panel to its info tab and sets a tutorial step only while a
 * factory modal is also open. Tabs are sibling canvas groups under "layer": SetFrame hides every
 * sibling, then shows the chosen one. Screens come from a serialized list, looked up by enum type
 * or by class.
 */
using UnityEngine;

using System.Collections.Generic;
using thelab.mvc;
using Crystalball;
using System;

public class CrystalBallModal :Modal {

	public CrystalBallInfo crystallInfo { get { return AssertFind<CrystalBallInfo> ("layer.crystal_chart.side"); } }
	public CrystalballLibrary crystallibrary { get { return AssertFind<CrystalballLibrary> ("layer.library"); } }

	public List<CrystalBallScreen> screens;

	public override void Open ()
	{

		var village = app.model.game.village;

		//load chart
		app.model.game.village.game.data.crystalballData = new List<JSONObject> (village.game.data.GetCrystalBallData (village.game.segments, village.game.round, village.current));
		app.controller.game.village.crystalballCtrl.DisplayChart ();
		ChangeTab ("crystal_chart");

		//tutorial
		app.view.ui.tutorial.Set (TutorialStep.Page.Level2Chart, village.current, 2);		
		app.view.ui.tutorial.Set (TutorialStep.Page.ProductionChart, village.current, 3);				
		app.view.ui.tutorial.Set (TutorialStep.Page.ChartFilter, village.current, 5);				
		// Filter finds the filter item by product name under the filter grid, so that item must
		// exist 0.1 seconds after opening, and availableProduct must hold at least one entry.
		GameSingletonView.SimpleCoroutine (() => {
			crystallInfo.Filter (village.current.availableProduct [0].name);
		}, 0.1f);
	
		base.Open ();
	}

	public override void Close ()
	{
		var village = app.model.game.village;

		var m_crystalballInfo = GetComponentInChildren<CrystalBallInfo> ();
		m_crystalballInfo.CloseFilterFrame ();

		var m_factoryModal = app.view.ui.modal.GetModal<FactoryModal> ();
		//tutorial
		if (app.view.ui.modal.opened.Contains (m_factoryModal)) {
			app.view.ui.tutorial.Set (TutorialStep.Page.ProductionConfirm, village.current, 3);		
		}
		
		base.Close ();
	}

	public void ChangeTab (string selectTabName)
	{
		// The path is relative to this modal, for example "layer/library"; a missing tab makes
		// Find return null and GetComponent throw. The click sound plays on every call, including
		// the one made from Open.
		var selectCanvas = this.transform.Find ("layer/" + selectTabName).GetComponent<CanvasGroup> ();
		this.SetFrame (selectCanvas);
		app.view.audio.Play (GameAudioType.Click2);			
	}

	public void SetFrame (CanvasGroup selectCanvas)
	{
		// Every child of the parent is hidden, the selected one included, and each child needs a
		// CanvasGroup or the loop throws.
		foreach (Transform tran in selectCanvas.transform.parent) {
			CanvasGroup canvasGroup = tran.GetComponent<CanvasGroup> ();
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
			canvasGroup.alpha = 0;
		}
			
		selectCanvas.interactable = true;
		selectCanvas.blocksRaycasts = true;
		selectCanvas.alpha = 1;
	
	}

	public CrystalBallScreen GetScreen (CrystalBallScreen.Type p_type)
	{
		// Returns null when no screen matches; with duplicate types the first in list order wins.
		return screens.Find (it => it.type == p_type);
	}

	public T GetScreen<T> () where T : CrystalBallScreen
	{
		// A missing T gives null, since casting a null result does not throw.
		return (T)screens.Find (it => it is T);
	}
}
