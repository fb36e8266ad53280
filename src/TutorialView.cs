/*
 * Shows each tutorial page at most once per saved PlayerPrefs. Set first clears any page already
 * shown. After 0.2 s it instantiates the page's prefab under this view and records a "tutorial_"
 * key so the page is skipped next time. The three-argument overload goes ahead only when the given
 * village's level equals the level passed in.
 */
using UnityEngine;

public class TutorialView : ScreenView
{
    public bool isTutorial = true;
    public TutorialView() { }

    public CanvasGroup group { get { return AssertLocal<CanvasGroup>("group"); } }
    public CanvasGroup panel { get { return AssertFind<CanvasGroup>("panel.content"); } }

    void Start()
    {
        Cull(false, 0);
    }

    public void Set(TutorialStep.Page pageEnum,VillageAsset village, int level)
    {
        if (village == null || village.level != level)
        { 
            return;
        }
        Set(pageEnum);
    }

    public void Set(TutorialStep.Page pageEnum)
    {
        Clear();

        // Clear runs first, so a page already shown is removed even when tutorials are off.
        if (!isTutorial)
        {
            return;
        }

        GameSingletonView.SimpleCoroutine(() => 
        {
            if (!PlayerPrefs.HasKey("tutorial_" + pageEnum))
            {
                TutorialStep asset = app.model.game.tutorial.GetTutorial(pageEnum);

                GameObject p = Instantiate(asset.gameObject);
                p.gameObject.transform.SetParent(transform);
                p.transform.localScale = Vector3.one;
                Show();
                // The key is stored only after the page is created, so a page whose key exists is
                // never instantiated again.
                PlayerPrefs.SetInt("tutorial_" + pageEnum, 1);
            }
        }, 0.2f);
    }

    public void Clear()
    {
        foreach(Transform t in transform)
        {
            Destroy(t.gameObject);
        }
    }
}
