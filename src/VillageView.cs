/*
 * Controls the village screen and a reusable base for its panels. VillageView moves its subpanels
 * offscreen on Load, and shows or hides itself with an instant fade and raycast toggles.
 * VillageViewTemplate does the same with a 0.1 s fade, and on Hide moves itself offscreen 0.55 s
 * later. To cull is to move the RectTransform to x 10000, or back to zero.
 */
using DG.Tweening;
using SmartLocalization;
using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;
using static VillageAsset;
using static VillageGameModel;
using static VillageModel;

public class VillageView : View<MagiTech>
{
    public VillageView() { }
    public VillageGameView game { get { return Assert<VillageGameView>("game"); } }
    public VillageResultView result { get { return Assert<VillageResultView>("result"); } }
    /// <summary>
    /// scoutPanel comes from the app-wide UI view, not from this view's children.
    /// </summary>
    public VillageScoutView scoutPanel { get { return app.view.ui.scout; } }
    public LevelMapView levelMap { get { return Assert<LevelMapView>("level_map"); } }
    public VillageEnterView enter { get { return Assert<VillageEnterView>("enter"); } }
    public CanvasGroup group { get { return AssertLocal<CanvasGroup>("group"); } }

    public void Load()
    {
        game.Cull(true,0);
        result.Cull(true, 0);
        levelMap.Cull(true, 0);
        enter.Cull(true, 0);
        scoutPanel.Cull(true, 0);
    }

    public void Show(float p_delay = 0)
    {
        Utility.UIUtility.Fade(group, 1, 0);
        group.blocksRaycasts = true;
        group.interactable = true;

        Cull(false);
    }

    /// <summary>
    /// Unlike Show, this leaves the view in place and only fades it and makes it non-interactive.
    /// </summary>
    public void Hide(float p_delay = 0)
    {
        Utility.UIUtility.Fade(group, 0, 0);
        group.blocksRaycasts = false;
        group.interactable = false;
    }

    public void BackToMenu()
    {
        app.SceneLoad("menu", new string[0]);
    }
    
    public void Cull(bool p_flag, float d = 0)
    {
        if (d <= 0)
        {
            GetComponent<RectTransform>().anchoredPosition = p_flag ? new Vector2(10000, 0) : Vector2.zero;
        }
        else
        {
            // With a positive delay the method calls itself again later with d at 0, which takes
            // the immediate branch.
            GameSingletonView.SimpleCoroutine(() => { Cull(p_flag); }, d);
        }
    }
}

public class VillageViewTemplate : View<MagiTech>
{
    public VillageViewTemplate() { }
    public CanvasGroup group { get { return AssertLocal<CanvasGroup>("group"); } }

    public virtual void Show(float delay = 0)
    {
        Utility.UIUtility.Fade(group, 1, 0.1f);
        group.blocksRaycasts = true;
        group.interactable = true;

        Cull(false);
    }

    public virtual void Hide(float p_delay = 0)
    {
        Utility.UIUtility.Fade(group, 0, 0.1f);
        group.blocksRaycasts = false;
        group.interactable = false;

        // The 0.55 s delay lets the 0.1 s fade finish before the panel moves away.
        Cull(true,0.55f);
    }

    public virtual void Cull(bool p_flag, float d = 0)
    {
        if (d <= 0)
        {
            GetComponent<RectTransform>().anchoredPosition = p_flag ? new Vector2(10000, 0) : Vector2.zero;
        }
        else
        {
            GameSingletonView.SimpleCoroutine(() => { Cull(p_flag); }, d);
        }
    }
}
