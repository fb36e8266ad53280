/*
 * Pressing a villager segment pops up its sibling "detail" panel, filled with that villager's
 * latest queued actions; releasing or leaving hides it again. Start caches the village model, the
 * panel's rect, its starting position and its CanvasGroup. A press shows the panel, shifts it 200
 * units toward the middle of the row, moves it up the hierarchy and fills it. Leave fades it out
 * and returns it to the segment's parent at the cached position.
 */
using SmartLocalization;
using thelab.mvc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SegmentView : View<MagiTech>, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    VillageModel vm;
    Vector2 originalPos;
    RectTransform infoRect;
    CanvasGroup g;
    void Start()
    {
        vm = app.model.game.village;
        // Start must run before any pointer event, since every handler uses infoRect and g.
        infoRect = transform.parent.FindChild("detail").GetComponent<RectTransform>();
        originalPos = infoRect.GetComponent<RectTransform>().anchoredPosition;
        g = infoRect.GetComponent<CanvasGroup>();
    }

 

    void Clear()
    {
        foreach(Transform t in infoRect)
        {
            Destroy(t.gameObject);
        }
    }

    void SetSegmentInfo()
    {
        Clear();
        // The parent object's name must be the villager index as an integer; int.Parse throws on
        // any other name.
        var vill = int.Parse(transform.parent.name);
        var queueActionList = vm.game.GetQueueActionByVillagerIndex(vill);

        // Reversing puts the last queued action first, so the cap below keeps the latest ones.
        queueActionList.Reverse();

        for(int i = 0; i < queueActionList.Count; i++)
        {
            // i runs from 0 to 5 before the break, so at most six tags are shown.
            if (i > 5) break;
            var prefab = Resources.Load<GameObject>("Prefab/Village_Battle/Villager/villager_history_tag");
            var instance = Instantiate(prefab);
            instance.transform.SetParent(infoRect);
            instance.GetComponent<RectTransform>().localScale = Vector3.one;
            
            instance.GetComponent<Image>().color = queueActionList[i].color;

            // If the player, hero or asset lookup yields null, only the avatar or product sprite
            // stays unset and the tag is still filled.
            try
            {
            instance.transform.Find("avatar").GetComponent<Image>().sprite = vm.FindPlayerByGUID(queueActionList[i].player_id).hero.icon;
            instance.transform.Find("product").GetComponent<Image>().sprite = app.model.game.database.FindByGUID<GraphicAsset>(queueActionList[i].guid).icon;
            }
            catch (System.NullReferenceException)
            {

            }


            var coin = instance.transform.Find("coin/field").GetComponent<TMPro.TextMeshProUGUI>();
            var quantity = instance.transform.Find("quantity").GetComponent<TMPro.TextMeshProUGUI>();
            var price = instance.transform.Find("price").GetComponent<TMPro.TextMeshProUGUI>();

            // Only product actions get price, quantity and revenue text; other action types keep
            // the prefab's text.
            if(queueActionList[i].actionType == SellerModel.QueueAction.ActionType.Product)
            {
                price.text = "$"+queueActionList[i].product.price.ToString();
                quantity.text = "x"+queueActionList[i].product.quantity;
                coin.text = queueActionList[i].product.revenue.ToString();
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        int padding = 200;
        int index = transform.parent.GetSiblingIndex() + 1;
            g.alpha = 1;
        // With 8 rows, indices 5 to 8 are above 8 / 2 = 4 and shift left by padding; indices 1 to
        // 4 shift right.
        if (index > transform.parent.parent.childCount / 2)
        {
            infoRect.anchoredPosition = new Vector2(originalPos.x - padding, originalPos.y);
        }
        else
        {
            infoRect.anchoredPosition = new Vector2(originalPos.x + padding, originalPos.y);
        }
        infoRect.SetParent(transform.parent.parent.parent);
        SetSegmentInfo();

    }

    public void OnPointerExit(PointerEventData eventData)
    {
       Leave();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Leave();

    }

    /// <summary>
    /// Pointer-up and pointer-exit both land here, so a second call just sets the same alpha,
    /// parent and position again.
    /// </summary>
    void Leave()
    {
        g.alpha = 0;
        infoRect.SetParent(transform.parent);
        infoRect.GetComponent<RectTransform>().anchoredPosition = originalPos;
    }
}
