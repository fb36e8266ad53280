/*
 * Spell dialog that works in two frames. Set with a callback fills the "main" frame and builds one
 * action button per label, with the first one selected. Set without a callback fills the "info"
 * frame only. selectIndex tracks the chosen action. Apply hands the modal to the stored callback
 * once, closes the modal, sets the SpellCast tutorial page and updates the store. ChangeTab and
 * SetFrame show one frame and hide its siblings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Utility;

public class VillageGameSpellModal : Modal
{
    public int selectIndex;
    public SpellAsset currentSpell;
    public Action<VillageGameSpellModal> OnClose;
    /// <summary>
    /// The button panel is looked up again on each access.
    /// </summary>
    private RectTransform buttonPanel
    {
        get
        {
            return Find<RectTransform>("content.frame.main.info.buttons");
        }
    }

    public void GenerateButton(string[] labels)
    {
        // Old buttons are cleared first, so each call gives exactly one button per label.
        UtilityGroup.ClearChildObject(buttonPanel);
        GameObject buttonTemplate = Resources.Load<GameObject>("Prefab/Modal/VillageGameSpell/button");
        for (int i = 0; i < labels.Length; i++)
        {
            GameObject tempButton = UtilityGroup.CreateObjectToParent(buttonPanel, buttonTemplate);
            Button tempButtonScript = tempButton.GetComponent<Button>();
            tempButton.name = labels[i];
            tempButtonScript.transform.FindChild("field").GetComponent<Text>().text = labels[i];
            // The copy gives each listener its own index. A lambda that captured i directly would
            // share one loop variable and see labels.Length.
            int tempInt = i;
            tempButtonScript.onClick.AddListener(delegate ()
            {
                SelectAction(tempInt);
            });
            // The first button starts highlighted and selectIndex starts at 0. With an empty label
            // array, selectIndex keeps its previous value.
            if (i == 0)
            {
                tempButtonScript.transform.FindChild("background").GetComponent<Image>().enabled = true;
                selectIndex = 0;
            }

        }

    }

    public void SelectAction(int index)
    {
        selectIndex = index;
        UtilityGroup.HightLight(buttonPanel.GetChild(index).GetComponent<Button>(), buttonPanel.transform);


    }

    public void Set(SpellAsset asset, Action<VillageGameSpellModal> p_callback)
    {
        currentSpell = asset;
        // Text keys take the form "spell.<asset name>.name" and "spell.<asset name>.desc".
        string name = app.model.lang.GetTextValue("spell." + asset.name + ".name");
        string desc = app.model.lang.GetTextValue("spell." + asset.name + ".desc");
        Find<Text>("content.frame.main.info.title.title_text").text = name;
        Find<Image>("content.frame.main.info.title.icon.target").sprite = asset.icon;
        Find<Text>("content.frame.main.description").text = desc;
        GenerateButton(asset.actions);
        OnClose = p_callback;
        ChangeTab("main");
    }

    public void Set(SpellAsset asset)
    {
        currentSpell = asset;
        string name = app.model.lang.GetTextValue("spell."+ asset.name+".name");
        string desc = app.model.lang.GetTextValue("spell." + asset.name + ".desc");
        Find<Text>("content.frame.info.title.title_text").text = name;
        Find<Image>("content.frame.info.title.icon.target").sprite = asset.icon;
        Find<Text>("content.frame.info.description").text = desc;
        ChangeTab("info");
    }

    public void Apply()
    {
        // The callback is cleared before it runs, so a second Apply cannot run it again. It gets
        // this modal to read selectIndex and currentSpell.
        Action<VillageGameSpellModal> onClose = OnClose;
        OnClose = null;

        if (onClose != null)
            onClose.Invoke(this);

        app.view.ui.modal.Close();

        // The tutorial step and store update run after the modal closes, whether or not a callback
        // was set.
        app.view.ui.tutorial.Set(TutorialStep.Page.SpellCast, app.model.game.village.current, 4);
        app.controller.game.village.UpdateStore();
    }

    public void ChangeTab(string selectTabName) {
        string route = "content/frame/" + selectTabName;
        CanvasGroup g = transform.Find(route).GetComponent<CanvasGroup>();
        SetFrame(g);

    }

    /// <summary>
    /// Every sibling frame is hidden first, including the selected one, and then the selected frame
    /// is shown. Each sibling needs a CanvasGroup.
    /// </summary>
    public void SetFrame(CanvasGroup selectCanvas)
    {
        foreach (Transform canvasTransform in selectCanvas.transform.parent)
        {
            CanvasGroup currentCanvas = canvasTransform.GetComponent<CanvasGroup>();
            currentCanvas.interactable = false;
            currentCanvas.blocksRaycasts = false;
            currentCanvas.alpha = 0;

        }
        selectCanvas.interactable = true;
        selectCanvas.blocksRaycasts = true;
        selectCanvas.alpha = 1;
    }
}
