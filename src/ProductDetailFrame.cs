/*
 * Fills a product detail card from the asset with the given GUID. The name and description come
 * from the "product.<name>.name" and ".desc" language keys, and an info block lists market price,
 * material cost per unit and shelf life in rounds.
 */
using UnityEngine;
using UnityEngine.UI;
using thelab.mvc;

public class ProductDetailFrame : View<MagiTech>
{
    private Transform cardpack
    {
        get
        {
            return Find<Transform>("icon.card");
        }
    }

    public void LoadAsset(string asset_guid, int quantity)
    {
        MagitechAsset asset = app.model.game.database.FindByGUID(asset_guid);

        var productName = app.model.lang.GetTextValue("product." + asset.name + ".name");
        var productDesc = app.model.lang.GetTextValue("product." + asset.name + ".desc");
        var marketpriceLang = app.model.lang.GetTextValue("factory.marketPrice");
        var materialcostLang = app.model.lang.GetTextValue("factory.materialCost");
        var shelfLifeLang = app.model.lang.GetTextValue("factory.shelfLife");

        cardpack.Find("icon").GetComponent<Image>().sprite = asset.GetIcon("classic");
        cardpack.Find("product_name").GetComponent<Text>().text = productName;
        // For price 20, cost 5 and durability 3, the three lines end in "$20", "5/UNIT" and "3
        // ROUNDS" after the localized labels.
        Find<Text>("detail.info").text = marketpriceLang + " : $" + asset.price + "\n" + materialcostLang + " : " + asset.cost + "/UNIT\n"+shelfLifeLang+" : "+asset.durability+" ROUNDS";
        Find<Text>("detail.description").text = productDesc;
    }
}
