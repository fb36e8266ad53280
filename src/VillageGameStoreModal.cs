/*
 * Price-setting dialog for one product. Set loads the player's saved price for the asset guid,
 * AddPrice and RemovePrice step it by 10, and Refresh shows it. Apply passes the modal to the
 * callback so it can read price, clears the callback and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class VillageGameStoreModal : Modal
{
    public int price;
    private RectTransform buttonPanel
    {
        get
        {
            return Find<RectTransform>("content.right.price");
        }
    }

    private MagitechAsset m_asset;

    public Action<VillageGameStoreModal> OnClose;
    public void Set(MagitechAsset asset, Action<VillageGameStoreModal> p_callback)
    {
        string name = app.model.lang.GetTextValue("product." + asset.name + ".name");
        m_asset = asset;
        Find<Text>("content.product.title").text = name;
        Find<Image>("content.product.icon.image").sprite = asset.image;
        seller = app.model.game.village.player;
        // The starting price is the player's stored setting for this asset's guid.
        price = seller.assetSetting[m_asset.guid];
        OnClose = p_callback;
        Refresh();
    }

    public void Apply()
    {
        if (OnClose != null)
        {
            // The callback runs before it is cleared and the modal closes, so it still sees the
            // current price.
            OnClose.Invoke(this);
        }
        OnClose = null;
        app.view.ui.modal.Close();
    }

    private SellerModel seller;

    public void Refresh()
    {
        Find<Text>("content.product.total.field").text = price.ToString();
    }

    public void AddPrice(Button bt)
    {
        price += 10;
        Refresh();
    }

    public void RemovePrice(Button bt)
    {
        // Nothing clamps the price, so from 0 one step down gives -10.
        price -= 10;
        Refresh();
    }
    public override void Close()
    {
        base.Close();
    }
}
