/*
 * Two end-of-battle views. VillageResultView.Open closes the factory modal, writes the three coin
 * targets and shows win or lose art, and plays a star for each objective met. OnButtonClick opens
 * ResultRewardView for a first-play unlock with a reward, or else sends "village.result.ok@click".
 * ResultRewardView.Exit sends the same notification, so both paths end in that event.
 */
using thelab.mvc;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;
using Utility;

public class ResultRewardView : View<MagiTech>
{
    /// <summary>
    /// The CanvasGroup is fetched on each access.
    /// </summary>
    CanvasGroup g
    {
        get
        {
            return GetComponent<CanvasGroup>();
        }
    }
    public void SetRewardAsset(GraphicAsset s_asset)
    {

        // The first StringTag entry is the text key prefix. A type "spell" with asset name "x"
        // reads "spell.x.name" and "spell.x.desc".
        string type = s_asset.GetComponent<StringTag>().tagList[0];
        string reward_label = app.model.lang.GetTextValue("bt.reward");
        string s_name = app.model.lang.GetTextValue(type + "." + s_asset.name + ".name");
        string s_desc = app.model.lang.GetTextValue(type + "." + s_asset.name + ".desc");
        Find<Image>("info.detail.card.icon").sprite = s_asset.icon;
        Find<Text>("info.title").text = reward_label + "\n" + s_name;
        Find<Text>("info.detail.desc").text = s_desc;

    }
    public void LevelUp()
    {

    }

    /// <summary>
    /// The front layer shows at once, its animator gets "Play" after 1.5 s, and after another 1.5 s
    /// it fades out over 0.2 s.
    /// </summary>
    IEnumerator Play()
    {
        Find<CanvasGroup>("front").alpha = 1;
        yield return new WaitForSeconds(1.5f);
        FrontCtrl(false);
        yield return new WaitForSeconds(1.5f);
        FrontCtrl(true);
    }


    public void FrontCtrl(bool isClose)
    {
        CanvasGroup cg = Find<CanvasGroup>("front");

        if (isClose)
        {
            cg.DOFade(0, 0.2f);
        }
        else
        {
            cg.GetComponentInChildren<Animator>().SetTrigger("Play");
        }
    }
    /// <summary>
    /// Each Open starts a new Play sequence.
    /// </summary>
    public void Open()
    {
        g.DOFade(1, 0.4f);
        g.blocksRaycasts = true;
        g.interactable = true;
        StartCoroutine(Play());
    }

    public void Exit()
    {
        this.Notify("village.result.ok@click");
        g.DOFade(0, 0.2f);
        g.blocksRaycasts = false;
        g.interactable = false;
    }
}

public class VillageResultView : VillageViewTemplate
{
    ResultRewardView rewardView
    {
        get
        {
            return GetComponentInChildren<ResultRewardView>();
        }
    }
    public void Open()
    {
        VillageModel v = app.model.game.village;
        // The objectives met come from the game model for the player against the opponent.
        List<VillageObjective> objectiveList = app.model.game.village.game.GetObjectives(app.model.game.village.player, app.model.game.village.opponent);
        CanvasGroup starGroup = Find<CanvasGroup>("stars");

        app.view.ui.modal.GetModal<FactoryModal>().Close();

        Find<Text>("stars.list.0.label").text = "$" + v.current.first_star_target + " Coins";
        Find<Text>("stars.list.1.label").text = "$" + v.current.second_star_target + " Coins";
        Find<Text>("stars.list.2.label").text = "$" + v.current.third_star_target + " Coins";

        bool isVictory = app.model.game.village.game.IsVictory();
        SetVictory(isVictory);

        // In multiplayer the stars are only made invisible, and the star animations below still
        // run.
        starGroup.alpha = ServerController.isMultiMode ? 0 : 1;

        for (int i = 0; i < objectiveList.Count; i++)
        {
            VillageObjective o = objectiveList[i];
            // The objective's integer value picks the star slot under "stars.list".
            int index = (int)o;
            SetStar(index, true);
        }

        Show(0f);
    }

    public bool victory;

    /// <summary>
    /// Stores the result, plays the success or failure sound, and swaps the win and lose background
    /// and title alpha.
    /// </summary>
    public void SetVictory(bool p_flag)
    {
        victory = p_flag;
        float win_alpha = p_flag ? 1 : 0;
        float lose_alpha = p_flag ? 0 : 1;
        app.view.audio.Play(p_flag ? GameAudioType.Success : GameAudioType.Failure);

        CanvasGroup middle = Find<CanvasGroup>("background.win");
        middle.alpha = win_alpha;
        middle = Find<CanvasGroup>("background.lose");
        middle.alpha = lose_alpha;
        middle = Find<CanvasGroup>("title.win");
        middle.alpha = win_alpha;
        middle = Find<CanvasGroup>("title.lose");
        middle.alpha = lose_alpha;
    }

    /// <summary>
    /// name picks a row under "content.mid", such as "revenue". Both values are written with
    /// default float formatting.
    /// </summary>
    public void SetResult(float player, float opponent, string name)
    {
        Transform content = Find<Transform>("content.mid");
        Transform target = content.Find(name);

        target.Find("player").GetComponent<Text>().text = player + "";
        target.Find("opponent").GetComponent<Text>().text = opponent + "";
    }

    public void SetAvatar(Sprite player_icon, Sprite opponent_icon)
    {

        Find<Transform>("content.player_avatar").GetComponent<Image>().sprite = player_icon;
        Find<Transform>("content.opponent_avatar").GetComponent<Image>().sprite = opponent_icon;
    }

    /// <summary>
    /// Empties the player and opponent text on all five rows and sets both avatars to the empty
    /// icon.
    /// </summary>
    public void ClearResultText()
    {
        string[] names = new string[] { "revenue", "cost", "profit", "start_cash", "end_cash" };

        Transform content = Find<Transform>("content.mid");
        foreach (string aName in names)
        {
            Transform targets = content.Find(aName);

            targets.Find("opponent").GetComponent<Text>().text = string.Empty;
            targets.Find("player").GetComponent<Text>().text = string.Empty;
        }
        Find<Image>("content.player_avatar").sprite = Resources.Load<Sprite>("UI/segment/emptyIcon");
        Find<Image>("content.opponent_avatar").sprite = Resources.Load<Sprite>("UI/segment/emptyIcon");
    }

    /// <summary>
    /// Sends "Close" to every star under "stars.list".
    /// </summary>
    public void Clear()
    {
        int count = Find<Transform>("stars.list").childCount;
        for (int i = 0; i < count; i++)
        {
            SetStar(i, false);
        }
    }

    public void SetStar(int p_id, bool p_flag)
    {
        Image star_image = Find<Image>("stars.list." + p_id + ".icon");
        Animator starAnimator = Find<Animator>("stars.list."+p_id );
        if (p_flag) {
            // Each star is delayed 0.2 s times its index: star 0 shows at once, star 1 at 0.2 s
            // and star 2 at 0.4 s.
            float delayTime = 0.2f;
            StartCoroutine(UtilityGroup.AnimDelay(delayTime * p_id, () =>
            {
                starAnimator.SetTrigger("Show");
                

            }));
        }
        else
        {
            starAnimator.SetTrigger("Close");
        }

    }

    public void OnButtonClick(Button p_target)
    {
        VillageAsset currentVillageAsset = app.model.game.village.current;
        // The reward view opens only on first play, with a non-empty unlock asset, outside level
        // 1. In every other case the OK notification is sent at once.
        if (currentVillageAsset.firstPlay && currentVillageAsset.unlockAsset != string.Empty && app.model.game.village.current.level != 1)
        {
            GraphicAsset reward_asset = app.model.game.database.FindByName<GraphicAsset>(currentVillageAsset.unlockAsset);
            rewardView.Open();
            rewardView.SetRewardAsset(reward_asset);
        }
        else
        {
            this.Notify("village.result.ok@click");
        }
    }


}
