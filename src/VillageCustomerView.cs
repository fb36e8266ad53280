/*
 * Builds and drives the villager (customer segment) panels that are children of this transform
 * during a village battle. Each panel is named by its segment index, and other methods reach it by
 * that index through GetChild or Find. PlayVillagerInfo is a coroutine that lists one villager's
 * sales two seconds apart, totals revenue per seller position and fires Win or Neutral animator
 * triggers. LinkLine draws lines from seller avatars to villagers in a shared line group.
 * ProductQuoteUp and UpdateQuoteUp build and refresh the per-seller price quote items, and the
 * Clear methods tear panels, quotes and lines down.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using System.Collections;
using UnityEngine.Rendering;
using thelab.mvc;
using Utility;
using village.utility;




public class VillageCustomerView : View<MagiTech>
{
    /// <summary>
    /// Instantiates the "segment_new" prefab and names it by index, so later lookups by index text,
    /// such as "3", find this panel. Race and gender come straight from the segment asset.
    /// </summary>
    public void CreateSingleSegment(VillageAsset.Segment segmentAsset, int index)
    {
        GameObject t = SetItemToList(segmentAsset, transform, "segment_new");
        t.GetComponent<StringTag>().name = index.ToString();
        t.name = index.ToString();
        t.transform.FindChild("stats/race").GetComponent<TextMeshProUGUI>().text = segmentAsset.race;
        t.transform.FindChild("stats/gender").GetComponent<TextMeshProUGUI>().text = segmentAsset.gender;
    }

    /// <summary>
    /// Panels are created in list order, so child i matches segment i only while this transform
    /// holds no other children.
    /// </summary>
    public void CreateWholeSegment(VillageAsset village)
    {

        for (int i = 0; i < village.segments.Count; i++)
        {
            VillageAsset.Segment segment = village.segments[i];
            CreateSingleSegment(segment, i);
        }
    }

    /// <summary>
    /// Turns off the promotion effect on every villager panel, and each panel needs a
    /// "promo_effect" child with an Image.
    /// </summary>
    public void PromotionDeactivate()
    {
        foreach (Transform villager in transform)
        {
            Image effect = villager.FindChild("promo_effect").GetComponent<Image>();
            effect.enabled = false;
        }
    }

    /// <summary>
    /// Uses sibling position, so p_id must equal the panel's current child index.
    /// </summary>
    public void PromotionActivate(int p_id)
    {
        Transform villager = transform.GetChild(p_id);
        Image effect = villager.FindChild("promo_effect").GetComponent<Image>();
        effect.enabled = true;
    }

    /// <summary>
    /// Shows how many villagers are left in the segment, the count of GetVillagerLeft, in the panel
    /// named by that index.
    /// </summary>
    public void SetVillagerStats(int villager_index)
    {
        VillageGameModel g = app.model.game.village.game;
        VillageModel v = app.model.game.village;
        Transform villagerPanel = Find<Transform>(villager_index + "");
        VillageAsset.Segment segmentAsset = g.segments[villager_index].asset;
        VillageGameModel.Segment segment = g.segments[villager_index];
        villagerPanel.FindChild("stats/people/field").GetComponent<TextMeshProUGUI>().text = g.segments[villager_index].GetVillagerLeft().Count + "";
    }

    #region 東西與人物互動
    /// <summary>
    /// Must be started as a coroutine. It shows one villager's sales in turn, with a two-second
    /// wait after each, then writes revenue totals, sets result triggers, plays the sell sound and
    /// coin particles, and schedules cleanup after delaySec.
    /// </summary>
    public IEnumerator PlayVillagerInfo(int p_id, List<SellerModel.QueueAction> sales, float delaySec)
    {
        Transform villagerPanel = transform.GetChild(p_id);
        // The panel is moved to the end so it draws above its siblings while the result is shown.
        // Until it is restored, GetChild indices of the panels after it are shifted by one.
        villagerPanel.SetAsLastSibling();
        CanvasGroup resultCGroup = villagerPanel.FindChild("result").GetComponent<CanvasGroup>();
        ParticleSystem coinParticle = villagerPanel.FindChild("coinEffect").GetComponent<ParticleSystem>();

        GameObject slotPrefab = Resources.Load<GameObject>("Prefab/Village_Battle/Villager/villager_anim_tag");
        Sprite[] sellerBackground = Resources.LoadAll<Sprite>("UI/segment/playerHistoryTag");

        UtilityGroup.ClearChildObject(resultCGroup.transform);

        List<TagInfo> tagInfo = new List<TagInfo>();

        UIUtility.Fade(resultCGroup, 1, 0);
        for (var i = 0; i < sales.Count; i++)
        {
            SellerModel.QueueAction sale = sales[i];
            SellerModel seller = app.model.game.village.FindPlayerByGUID(sale.player_id);
            GameObject slotItem = UtilityGroup.CreateObjectToParent(resultCGroup.transform, slotPrefab);
            // The background sprite is picked from the multi-sprite sheet by the seller's position
            // string.
            slotItem.transform.Find("background").GetComponent<Image>().sprite = UtilityGroup.LoadSpriteFromMulti(sellerBackground,seller.position);
            slotItem.transform.Find("background/product").GetComponent<Image>().sprite = sale.product.product.asset.GetIcon(sale.product.product.magicType);
            TextMeshProUGUI qty = slotItem.transform.Find("background/quantity").GetComponent<TextMeshProUGUI>();
            TextMeshProUGUI price = slotItem.transform.Find("background/coin/field").GetComponent<TextMeshProUGUI>();
            price.text = sale.product.price + "";
            qty.text = "x" + sale.product.quantity;

            // Sales are grouped by seller position. The first sale from a position records its
            // slot index as headIndex, and later sales from that position only add revenue. For
            // player 100, opponent 80, then player 50, the list is player 150 at head 0 and
            // opponent 80 at head 1.
            int tagIndex = tagInfo.FindIndex(x => x.position == seller.position);

            if (tagIndex != -1)
            {
                tagInfo[tagIndex].revenue += sale.product.revenue;
            }
            else
            {
                tagInfo.Add(new TagInfo(sale.product.revenue, i, seller.position));
            }

            // The pause adds up to 2 s per sale, so three sales take 6 s before totals appear.
            yield return new WaitForSeconds(2);


        }
        foreach (TagInfo tag in tagInfo)
        {
            // The revenue total is written only on each position's first slot.
            Transform t = resultCGroup.transform.GetChild(tag.headIndex);
            t.Find("background/revenue").GetComponent<TextMeshProUGUI>().text = tag.revenue + "";
        }

        // Only the first two positions are compared. In the example above, player 150 against
        // opponent 80 gets Win and the opponent gets Neutral. A tie gives both Neutral, and a
        // single seller always gets Win. With no sales no trigger fires, but the sound and
        // particles still play.
        if (tagInfo.Count == 1)
        {
            resultCGroup.transform.GetChild(tagInfo[0].headIndex).GetComponent<Animator>().SetTrigger("Win");
        }
        else if (tagInfo.Count > 1)
        {
            resultCGroup.transform.GetChild(tagInfo[0].headIndex).GetComponent<Animator>().SetTrigger(CompareRevenue(tagInfo[0].revenue, tagInfo[1].revenue));
            resultCGroup.transform.GetChild(tagInfo[1].headIndex).GetComponent<Animator>().SetTrigger(CompareRevenue(tagInfo[1].revenue, tagInfo[0].revenue));
        }
        app.view.audio.Play(GameAudioType.ProductSell);
        coinParticle.Play();


        // The callback, passed with delaySec, puts the panel back at index p_id and fades the
        // result group out.
        GameSingletonView.SimpleCoroutine(delegate ()
        {
            villagerPanel.SetSiblingIndex(p_id);
            UIUtility.Fade(resultCGroup, 0, 0);

        }, delaySec);
    }

    /// <summary>
    /// Only strictly greater revenue wins, so equal values return "Neutral".
    /// </summary>
    public string CompareRevenue(int a, int b)
    {
        return a > b ? "Win" : "Neutral";
    }
    public void ClearLine()
    {
        // Lines live in "component/lineGroup" two levels above this transform, the same parent
        // LinkLine adds to.
        UtilityGroup.ClearChildObject(transform.parent.parent.Find("component/lineGroup"));
    }
    /// <summary>
    /// Draws a line from the seller's avatar, found by position under the game view's content, to
    /// the villager panel at villagerId.
    /// </summary>
    public void LinkLine(SellerModel player, int villagerId)
    {
        VillageGameView c = app.view.ui.village.game;
        Transform villager = transform.GetChild(villagerId);

        Transform avatar = c.Find<Transform>("content." + player.position + ".avatar");

        GameObject linePrefab = Resources.Load<GameObject>("Prefab/Village_Battle/Villager/line");

        RectTransform line = UtilityGroup.CreateObjectToParent(transform.parent.parent.Find("component/lineGroup"), linePrefab).GetComponent<RectTransform>();
        Vector3 diff = villager.position - avatar.position;

        // The pivot is at the left middle and the line is placed on the avatar. Its width is the
        // distance and it is rotated by atan2 of the offset, so it ends at the villager. An offset
        // of (3, 4) gives length 5 at about 53.13 degrees, 2 units thick.
        line.sizeDelta = new Vector2(diff.magnitude, 2);
        line.pivot = new Vector2(0.0f, 0.5f);
        line.position = avatar.position;
        float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        line.localRotation = Quaternion.Euler(0, 0, angle);
    }
    #endregion


    public void ProductQuoteUp(int villager_index, Storage.Product product, SellerModel seller, int p_price)
    {
        // The list path joins the index and position, such as "2.player_list" or
        // "2.opponent_list".
        Transform panel = Find<Transform>(villager_index + "." + seller.position + "_list");
        GameObject item_prefab = Resources.Load<GameObject>("Prefab/Village_Battle/quote_item");

        GameObject item = UtilityGroup.CreateObjectToParent(panel, item_prefab);

        Image icon = item.transform.Find("icon").GetComponent<Image>();
        // Only player quotes get tags, always in this order: asset guid, villager index, seller
        // guid, magic type. UpdateQuoteUp reads entry 0 and overwrites entry 3.
        if (seller.position == "player")
        {
            StringTag tag = item.GetComponent<StringTag>();
            tag.tagList.Add(product.asset.guid);
            tag.tagList.Add(villager_index.ToString());
            tag.tagList.Add(seller.guid);
            tag.tagList.Add(product.magicType);
        }

        // The quantity shown is the seller's stored count of that product and magic type, not a
        // sale quantity.
        item.transform.FindChild("icon/quantity").GetComponent<TextMeshProUGUI>().text = "x" + seller.storage.GetStoredCount(product.asset.guid,product.magicType);
        item.transform.FindChild("icon/price").GetComponent<TextMeshProUGUI>().text = "$" + p_price;
        icon.sprite = product.asset.GetIcon(product.magicType);
    }

    /// <summary>
    /// Searches only the player list. Every quote whose first tag equals product_guid gets the
    /// sale's icon, price and magic type.
    /// </summary>
    public void UpdateQuoteUp(int villager_index, string product_guid, VillageGameModel.Segment.Sale p_sale)
    {
        Transform panel = Find<Transform>(villager_index + ".player_list");
        StringTag[] quote_list = panel.GetComponentsInChildren<StringTag>();

        for (int i = 0; i < quote_list.Length; i++)
        {
            StringTag quote_item = quote_list[i];
            if (quote_item.tagList[0] == product_guid)
            {
                MagitechAsset currentAsset = app.model.game.database.FindByGUID<MagitechAsset>(product_guid);
                quote_item.transform.FindChild("icon").GetComponent<Image>().sprite = currentAsset.GetIcon(p_sale.product.magicType);
                quote_item.transform.FindChild("icon/price").GetComponent<TextMeshProUGUI>().text = "$" + p_sale.price;
                quote_item.tagList[3] = p_sale.product.magicType;
            }
        }
        return;
    }


    /// <summary>
    /// Empties both quote lists on every villager panel, and each panel needs both lists.
    /// </summary>
    public void ClearQueueProduct()
    {
        foreach (Transform villager in transform)
        {
            Transform c = villager.FindChild("opponent_list");
            Transform p = villager.FindChild("player_list");
            UtilityGroup.ClearChildObject(p);
            UtilityGroup.ClearChildObject(c);
        }
    }

    /// <summary>
    /// Destroys every villager panel and, if the parent has more than one child, the parent's
    /// second child too. Unity Destroy takes effect at the end of the frame.
    /// </summary>
    public void ClearSegment()
    {

        foreach (Transform segment in transform)
        {
            Destroy(segment.gameObject);
        }

        if (transform.parent.childCount > 1)
        {
            Destroy(transform.parent.GetChild(1).gameObject);
        }

    }

    /// <summary>
    /// Loads the prefab from "Prefab/Village_Battle/&lt;prefab&gt;", parents it and resets local
    /// scale to 1. SetParent keeps the world transform by default, which can change the scale, so
    /// the reset is needed. It then sets the "icon" sprite from the segment asset.
    /// </summary>
    public GameObject SetItemToList(VillageAsset.Segment segmentAsset, Transform parent, string prefab)
    {

        GameObject prefabType = Resources.Load<GameObject>("Prefab/Village_Battle/" + prefab);
        GameObject t = Instantiate(prefabType);

        t.transform.SetParent(parent);
        t.GetComponent<RectTransform>().localScale = Vector3.one;

        t.transform.Find("icon").GetComponent<Image>().sprite = segmentAsset.image;


        return t;
    }

    /// <summary>
    /// One entry per seller position in PlayVillagerInfo, holding its total revenue and the child
    /// index of its first result slot.
    /// </summary>
    private class TagInfo
    {
        public int revenue;
        public int headIndex = -1;
        public string position;
        public TagInfo(int p_revenue, int p_headIndex, string pos)
        {
            revenue = p_revenue;
            position = pos;
            headIndex = p_headIndex;
        }
    }
}
