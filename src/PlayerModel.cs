/*
 * Sets up the local player as a seller: an identity from the stored username plus the device
 * identifier, a fixed colour, and a starting price for each product the village offers. Each turn
 * start also refills spells for the current village.
 */
using UnityEngine;

public class PlayerModel : SellerModel
{
	public void InitialSetting (VillageAsset village)
	{
		playerName = PlayerPrefs.GetString("username", string.Empty);
		guid = SystemInfo.deviceUniqueIdentifier + playerName;
		position = "player";
		m_color = new Color32(52, 152, 219, 255);

		// Clearing first means a repeated setup starts from an empty price table, not one holding
		// an earlier village's products.
		this.assetSetting.Clear();
		foreach (MagitechAsset product in village.availableProduct)
		{
			assetSetting.Add(product.guid, product.price);
		}
	}

	public override void StartTurn ()
	{
		base.StartTurn ();
		ReplenishSpell (app.model.game.village.current, this.hero);
	}
}
