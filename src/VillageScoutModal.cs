/*
 * Tabbed modal that shows the Information tab on open. Awake collects tab CanvasGroups and toggles
 * in child order, so tabs[i] pairs with toggles[i] and a Tab value indexes both. SetTab first
 * closes every tab, then fades the chosen one in and turns its toggle on. OnToggleClick uses
 * m_lock so that calls arriving while a switch is running return early.
 */
using UnityEngine;
using UnityEngine.UI;
using Utility;

public class VillageScoutModal : Modal
{
    public enum Tab
    {
        None = -1,
        Information,
        Event,
        Competitor
    }

    public CanvasGroup[] tabs;

    public Toggle[] toggles;

    bool m_lock;

    public VillageScoutView scout
    {
        get
        {
            return app.view.ui.scout;
        }

    }

    private void Awake()
    {
        // GetComponentsInChildren returns children in hierarchy order and skips inactive objects,
        // so the counts and order must match the Tab values.
        tabs = Find<Transform>("tabs.content").GetComponentsInChildren<CanvasGroup>();
        toggles = Find<Transform>("tabs.toggles").GetComponentsInChildren<Toggle>();

        m_lock = false;
    }

    public void SetTab(Tab p_tab)
    {
        CloseTabs();

        // None leaves every tab closed.
        if (p_tab == Tab.None)
        {
            return;
        }
        int target_index = (int)p_tab;
        CanvasGroup tab = tabs[target_index];

        UIUtility.Fade(tab, 1f, 0.8f);
        tab.blocksRaycasts = true;
        tab.interactable = true;
        toggles[target_index].isOn = true;
    }

    public void CloseTabs()
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            UIUtility.Fade(tabs[i], 0f, 0.8f);
            tabs[i].blocksRaycasts = false;
            tabs[i].interactable = false;
            toggles[i].isOn = false;
        }
    }

    public void SetInformation(VillageAsset p_village)
    {
    }

    protected override float OnModalOpen()
    {
        SetTab(Tab.Information);
        SetInformation(app.model.game.village.current);

        return base.OnModalOpen();
    }

    public void OnToggleClick(Toggle p_target)
    {
        if (m_lock)
        {
            return;
        }
        m_lock = true;
        // Only a toggle named "info" changes the tab, and other names do nothing.
        switch (p_target.name)
        {
            case "info":
                SetTab(Tab.Information);
                break;
        }

        m_lock = false;
    }
}
