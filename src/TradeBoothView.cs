/*
 * Plays one seller's booth in a round's trade animation. Preset binds the seller. Setup splits the
 * round's queued actions by type into product tags and a stored spell list, and brings in the
 * segment's customer. SetSpell then attaches spell icons to their targets, and ShowRevenue counts
 * up sold units and coins and adds the revenue to the seller. Clear undoes all of this and should
 * run before the next Setup; otherwise customerBought and the spell tags carry over.
 */
using System.Collections.Generic;
using System.Linq;
using thelab.mvc;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Utility;
using static SellerModel;
using static Utility.UIUtility;
using static VillageGameModel;

public class TradeBoothView : View<MagiTech>
{
    /// <summary>
    /// Sum of product revenue for the current round; ShowRevenue adds it to seller.coins.
    /// </summary>
    public int revenue;
    public SellerModel seller;
    Segment m_segment;
    /// <summary>
    /// Units sold this round; Setup does not reset it, only Clear does.
    /// </summary>
    int customerBought;

    /// <summary>
    /// Looked up on each access, so the booth must sit under a VillageAnimVIew for the player's
    /// sales to be counted.
    /// </summary>
    VillageAnimVIew animView
    {
        get
        {
            return GetComponentInParent<VillageAnimVIew>();
        }
    }

    List<QueueAction> spellQueueList = new List<QueueAction>();

    TextMeshProUGUI revenueTag
    {
        get
        {
            return Find<TextMeshProUGUI>("revenue/field");
        }
    }
    
    public void Preset(SellerModel p_seller)
    {
        seller = p_seller;
        Find<Text>("header.name.field").text = seller.playerName + "'s Shop";
        
    }

    public void Setup(List<QueueAction> queueList, Segment p_segment)
    {
        // Groups by action type, giving one list per type present; with products and spells this
        // gives two lists.
        var final = queueList.GroupBy(a => a.actionType).Select(grp => grp.ToList()).ToList();
        m_segment = p_segment;
        revenue = 0;
        if (seller.position != "player")
            Find<Text>("header.name.field").color = seller.m_color;
        // This is written before SetProduct adds this round's units, so it shows the earlier
        // value, which is 0 after Clear.
        Find<TextMeshProUGUI>("customer.quantity.field").text = "x" + customerBought;
        foreach (var list in final)
        {
            if (list.First().actionType == QueueAction.ActionType.Product)
            {
                SetProduct(list);
            }
            else
            {
                // A non-product group replaces the stored spell list, so if there are several
                // non-product types only the last one is kept.
                spellQueueList = list;
            }
        }

        SetCustomer();
    }
       
    public void SetProduct(List<QueueAction> p_productList)
    {
        
        Transform spawnPoint = Find<Transform>("products");
        GameObject prefab = Resources.Load<GameObject>("Prefab/Village_Battle/trade_anim/product");

        foreach (QueueAction q in p_productList)
        {
            
            Transform instance = UtilityGroup.CreateObjectToParent(spawnPoint, prefab).transform;
            MagitechAsset asset = q.product.product.asset;
            // The tag is named after the asset so that SetSpell can find it through product_name.
            instance.name = asset.name;
            revenue += q.product.revenue;
            instance.FindChild("icon/price").GetComponent<TextMeshProUGUI>().text = "$" + q.product.price;
            instance.FindChild("icon/quantity").GetComponent<TextMeshProUGUI>().text = "x" + q.product.originQuantity;
            instance.FindChild("icon").GetComponent<Image>().sprite = asset.GetIcon(q.product.product.magicType);
            customerBought += q.product.quantity;
            // Only the player's booth adds to the HUD's sold total.
            if (seller.position == "player")
            {
                animView.sold += q.product.quantity;
            }
        }
    }

    public void SetSpell()
    {
        Transform instancePoint = Find<Transform>("spellSpawnPoint");
        Transform productsParent = Find<Transform>("products");
        Transform customer = Find<Transform>("customer");
        Transform merchantSpell = Find<Transform>("header.spells");

        GameObject prefab = Resources.Load<GameObject>("Prefab/Village_Battle/trade_anim/spell");
        foreach (var q in spellQueueList)
        {
            GameObject instance = UtilityGroup.CreateObjectToParent(instancePoint, prefab);
            Transform spawn = instancePoint;

            Debug.Log(q.jsonInfo.GetField("target").str);
            // The target field in the spell's JSON decides where the icon goes; any other value
            // leaves it at spellSpawnPoint.
            switch (q.jsonInfo.GetField("target").str)
            {
                case "customer":
                    {
                        spawn = customer.FindChild("spell");
                        Find<CanvasGroup>("customer/spell").alpha = 1;
                        customer.FindChild("effect/image").GetComponent<Image>().enabled = true;
                        break;
                    }
                case "product":
                    {
                        // product_name must match an asset name set in SetProduct; otherwise
                        // FindChild returns null and the next line throws.
                        var product = productsParent.FindChild(q.jsonInfo.GetField("product_name").str);
                        spawn = product.FindChild("spells");
                        product.FindChild("effect/image").GetComponent<Image>().enabled = true;
                        break;
                    }
                case "self":
                    {
                        spawn = merchantSpell;
                        break;
                    }
            }
            instance.GetComponentInChildren<Image>().sprite = q.spell.icon;
            instance.transform.SetParent(spawn);
        }

    }

    /// <summary>
    /// Needs m_segment from Setup, so it runs only after a segment is bound.
    /// </summary>
    public void SetCustomer()
    {
        Image customerIcon = Find<Image>("customer/icon");
        Animator customer = Find<Animator>("customer");
        customerIcon.sprite = m_segment.asset.image;
        Find<CanvasGroup>("customer").alpha = 1;
        customer.SetTrigger("Enter");
    }

    public void ShowRevenue()
    {
        TextMeshProUGUI revenueTagField = Find<TextMeshProUGUI>("revenue/field");
        Transform parent = Find<Transform>("products");


        foreach (Transform product in parent)
        {
            product.FindChild("icon/quantity").GetComponent<TextMeshProUGUI>().color = Color.white;
        }
        // Counting takes 0.05 seconds per unit, a step of 2 every 0.1 s, so 20 items count up over 1 second.
        float increaseStep = 0.1f / 0.05f;
        // Skipped when nothing was sold, so the customer field keeps the text Setup wrote.
        if (customerBought != 0)
            PlayCoinAnimation(customerBought, 0, increaseStep, Find<TextMeshProUGUI>("customer.quantity.field"), "x");
        // Coins count the same way; for example, 40 revenue animates for 2 seconds.
        PlayCoinAnimation(seller.coins + revenue, seller.coins, increaseStep, revenueTagField, string.Empty);
        // Revenue is added on each call, so calling this twice in one round counts it twice.
        this.seller.coins += revenue;
    }

    public void Clear()
    {  
        Find<Transform>("products").ClearChildObject();
        Find<Transform>("customer.spell").ClearChildObject();
        Find<Transform>("header.spells").ClearChildObject();
        spellQueueList.Clear();
        this.revenue = 0;
        this.customerBought = 0;
        // After the reset the tag shows the seller's current coins, which the next count-up starts
        // from.
        revenueTag.text = seller.coins.ToString();
        Find<Image>("customer/effect/image").enabled = false;
        Find<CanvasGroup>("customer/spell").alpha = 0;
        Find<CanvasGroup>("customer").alpha = 0;
        Find<CanvasGroup>("customer/dialogue").alpha = 0;
    }
}
