/*
 * Runs the round-result animation across every trade booth among its children. PreSet binds booths
 * to the village players by index and stores visit counts per villager. Load resets everything,
 * groups the round's queued actions by the red channel of their color, and gives each group, with
 * that seller's spells added, to the booth whose seller owns it. Play, run as a coroutine, fades
 * in, shows spells, then revenue and HUD totals, and then waits until Next is pressed.
 */
using DG.Tweening;
using SmartLocalization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using thelab.mvc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SellerModel;
using static VillageGameModel;

public class VillageAnimVIew : View<MagiTech>
{
    public Button nextBT;
    bool isNextBt;
    public int sold;
    public int villager_index;
    Dictionary<int,int> m_customerVisit = new Dictionary<int, int>();
    /// <summary>
    /// Fetched on each access; PreSet needs at least as many booths as players, in matching order.
    /// </summary>
    TradeBoothView[] booths
    {
        get
        {
            return GetComponentsInChildren<TradeBoothView>();
        }
    }
    
    CanvasGroup g
    {
        get
        {
            return GetComponent<CanvasGroup>();
        }
    }

    TextMeshProUGUI hudSold
    {
        get
        {
            return Find<TextMeshProUGUI>("hud.product_sold.field");
        }
    }

    TextMeshProUGUI customerVisit
    {
        get
        {
            return Find<TextMeshProUGUI>("hud.customer_visit.field");
        }
    }

    public void PreSet(Dictionary<int,int> totalVisit)
    {
        var sellerList = app.model.game.village.players;
        for (int i = 0; i < sellerList.Count; i++)
        {
            booths[i].Preset(sellerList[i]);
        }
        m_customerVisit = totalVisit;
    }

    public void Load(List<QueueAction> p_resultList, Segment p_segment,int villagerIndex)
    {
        var village = app.model.game.village;
        // The grouping key is color.r, so sellers need distinct red values or their actions merge
        // into one group.
        var final = p_resultList.GroupBy(a => a.color.r).Select(grp => grp.ToList()).ToList();
        villager_index = villagerIndex;
        // Reset here; player booths add to it in SetProduct during Setup.
        sold = 0;
        Clear();
        for (int i = 0; i < final.Count; i++)
        {
            foreach (var booth in booths)
            {
                if (booth.seller.guid == final[i].First().player_id)
                {
                    final[i].AddRange(village.game.GetSpellQueueFromRound(booth.seller.guid, village.game.round,-1));
                    booth.Setup(final[i], p_segment);
                }
            }
        }
    }
    
    public void SetToBooth()
    {
        
    }


    public IEnumerator Play()
    {
        yield return new WaitForSeconds(0.1f);
        Open();
        yield return new WaitForSeconds(1);
        foreach (var booth in booths)
        {
            booth.SetSpell();
        }
        yield return new WaitForSeconds(1);
        foreach (var booth in booths)
        {
            booth.ShowRevenue();
        }

        hudSold.text = sold.ToString();
        // A side that replays the other's sales (multiplayer) counted no visits: it shows 0.
        int visits;
        m_customerVisit.TryGetValue(villager_index, out visits);
        customerVisit.text = visits.ToString();
        nextBT.gameObject.SetActive(true);
        // Polls once per frame until Next sets isNextBt; the flag is then reset so the next Play
        // waits again.
        while (true)
        {
            if (isNextBt)
                break;
            yield return null;
        }
        isNextBt = false;
    }
    public void Next()
    {
        isNextBt = true;
        nextBT.gameObject.SetActive(false);
    }

    public void Clear()
    {
        foreach (var booth in booths)
        {
            booth.Clear();
        }
        
        hudSold.text = 0.ToString();
        customerVisit.text = 0.ToString();

    }
    /// <summary>
    /// The fade takes 0.2 s, but raycasts and interaction switch at once, both here and in Exit.
    /// </summary>
    public void Open()
    {
        g.DOFade(1, 0.2f);
        this.g.blocksRaycasts = true;
        this.g.interactable = true;
    }

    public void Exit()
    {
        g.DOFade(0, 0.2f);
        this.g.blocksRaycasts = false;
        this.g.interactable = false;
    }
}
