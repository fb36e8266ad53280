/*
 * Runs the factory modal, whose production and recruitment tabs are frames under container/frame.
 * Open proceeds only during the GameUpdate state: it refreshes both frames, switches to the
 * produce tab, sets the production tutorial step, reports the Produce action and fades the
 * background before opening. Close refreshes, updates the store, reports a return to the main menu
 * and removes the fade. Start must run before Open, since the village model used there is read in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using Utility.Story;
using thelab.mvc;
using village.utility;
using SRF;

public class FactoryModal : Modal
{

    private VillageModel m;

    public village.utility.FactoryModel factoryModel;

    public RecruitmentFrame recruitmentFrame
    {
        get { return AssertFind<RecruitmentFrame>("container.frame.recruitment"); }
    }

    public ProductionFrame productFrame
    {
        get { return AssertFind<ProductionFrame>("container.frame.produce"); }
    }

    void Start()
    {
        m = app.model.game.village;
        factoryModel = new village.utility.FactoryModel(m.player);
    }

    public override void Open()
    {
        // Outside GameUpdate the method returns without calling base.Open, so the modal stays
        // shut.
        if (app.model.game.village.game.state == VillageGameState.GameUpdate){
            Refresh();
            ChangeTab("produce");
            app.view.ui.tutorial.Set(TutorialStep.Page.Production1, m.current, 3);

            app.controller.game.village.crystalballCtrl.OnAction("Produce");
            app.view.ui.village.game.FadeBackground(true);
            base.Open();
        }
    }

    public override void Close()
    {
        Refresh();
        app.controller.game.village.UpdateStore();
        app.controller.game.village.crystalballCtrl.OnAction("Main Menu");
        app.view.ui.village.game.FadeBackground(false);
        base.Close();
    }

	/// <summary>
	/// Greys every child that has an Image, resets all texts under the parent to white, then marks
	/// the target yellow with black text. The text reset runs once per imaged child, and each run
	/// covers all texts.
	/// </summary>
	public void SetHighLight(Transform parentObject, GameObject targetObject){
		foreach (Transform child in parentObject.transform){			
			var image = child.GetComponent<Image>();
			if (image){
				image.color = Color.grey;
				var texts = parentObject.GetComponentsInChildren<Text>();
				foreach (var text in texts){
					text.color = Color.white;
				}
			}
		}
		var targetImage = targetObject.GetComponent<Image> ();
		targetImage.color = Color.yellow;
		var targetTexts = targetObject.GetComponentsInChildren<Text> ();
		foreach (var text in targetTexts) {
			text.color = Color.black;
		}			
	}

    /// <summary>
    /// The tab name must match a child of container/frame and a "factory." language key. A click
    /// sound plays on every switch, including the one done by Open.
    /// </summary>
    public void ChangeTab(string selectTabName){
        string str = "container/frame/" + selectTabName;
        CanvasGroup selectTab = transform.Find(str).GetComponent<CanvasGroup>();
        SetFrame(selectTab);
        UpdateHeaderHUD(selectTabName);
        app.view.audio.Play(GameAudioType.Click2);
    }

    /// <summary>
    /// Every child of the frame's parent must carry a CanvasGroup. All are hidden and made
    /// non-interactive before the chosen one is shown.
    /// </summary>
    public void SetFrame(CanvasGroup selectCanvas){
        foreach (Transform t in selectCanvas.transform.parent){
            CanvasGroup cg = t.GetComponent<CanvasGroup>();
            cg.interactable = false;
            cg.blocksRaycasts = false;
            cg.alpha = 0;
        }
        selectCanvas.interactable = true;
        selectCanvas.blocksRaycasts = true;
        selectCanvas.alpha = 1;
        Refresh();
    }

    public void UpdateHeaderHUD(string header){
        header = app.model.lang.GetTextValue("factory." + header);
        Find<Text>("container.header.title").text = header;
    }

    /// <summary>
    /// Refreshing the recruitment frame resets staged worker and machine counts to the seller's
    /// values, so unconfirmed changes are dropped on each tab switch and on close.
    /// </summary>
    public void Refresh(){
        productFrame.Refresh();
        recruitmentFrame.Refresh();
    }
}
