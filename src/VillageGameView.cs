using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using thelab.mvc;
using Crystalball;
using Utility;
using village.utility;

/// <summary>
/// The match screen: both sellers' stats under "content.player" and "content.opponent", the
/// player's product and spell buttons under "content.buttons", the versus message, the round
/// banner and the battle background.
/// </summary>
public class VillageGameView : VillageViewTemplate
{
	public VillageCustomerView customer { get { return Assert<VillageCustomerView>("customer"); } }
	public VillageAnimVIew tradeAnim { get { return Assert<VillageAnimVIew>("tradeAnim"); } }
	public CrystalBallView crystalball { get { return Assert<CrystalBallView>("crystalball"); } }

	private Dictionary<string, int> m_coinCount = new Dictionary<string, int>();
	private string m_playerDialogue;
	private string m_competitorDialogue;

	#region Seller stats
	/// <summary>
	/// Counts the shown coins from p_previous to p_value by p_rate every 0.1 s, at least one coin a
	/// step. A newer call for the same seller stops the older count.
	/// </summary>
	public void SetCoin(int p_value, int p_previous, float p_rate, string p_position)
	{
		TextMeshProUGUI field = StatField(p_position, "coin");
		if (!field)
			return;
		int count = m_coinCount.ContainsKey(p_position) ? m_coinCount[p_position] + 1 : 1;
		m_coinCount[p_position] = count;
		if (p_value == p_previous || !gameObject.activeInHierarchy)
		{
			field.text = p_value.ToString();
			return;
		}
		StartCoroutine(CountCoin(field, p_position, count, p_previous, p_value, p_rate));
	}

	IEnumerator CountCoin(TextMeshProUGUI p_field, string p_position, int p_count, float p_from, int p_to, float p_rate)
	{
		float step = p_to > p_from ? System.Math.Max(p_rate, 1f) : System.Math.Min(p_rate, -1f);
		float shown = p_from;
		p_field.text = ((int)shown).ToString();
		while (true)
		{
			yield return new WaitForSeconds(0.1f);
			if (m_coinCount[p_position] != p_count)
				yield break;
			shown += step;
			if ((step > 0 && shown >= p_to) || (step < 0 && shown <= p_to))
			{
				p_field.text = p_to.ToString();
				yield break;
			}
			p_field.text = ((int)shown).ToString();
		}
	}

	public void SetWorker(int p_value, string p_position)
	{
		SetStat(p_position, "worker", p_value.ToString());
	}

	public void SetMachine(int p_value, string p_position)
	{
		SetStat(p_position, "machine", p_value.ToString());
	}

	public void SetMana(int p_value, string p_position)
	{
		SetStat(p_position, "mana", p_value.ToString());
	}

	public void SetReputation(int p_value, string p_position)
	{
		SetStat(p_position, "reputation", p_value.ToString());
	}

	/// <summary>
	/// Names and hero avatars of both sellers; the opponent may still be unknown (null).
	/// </summary>
	public void SetPlayersInfo(PlayerModel p_player, OpponentModel p_opponent)
	{
		SetSeller("content", p_player);
		SetSeller("content", p_opponent);
	}

	void SetSeller(string p_path, SellerModel p_seller)
	{
		if (!p_seller || string.IsNullOrEmpty(p_seller.position))
			return;
		string path = p_path + "." + p_seller.position;
		Find<TextMeshProUGUI>(path + ".name").text = p_seller.playerName;
		Find<Image>(path + ".avatar").sprite = p_seller.icon;
	}

	/// <summary>
	/// Sellers without a position yet (before their setting) have no place on the screen.
	/// </summary>
	TextMeshProUGUI StatField(string p_position, string p_stat)
	{
		if (string.IsNullOrEmpty(p_position))
			return null;
		return Find<TextMeshProUGUI>("content." + p_position + "." + p_stat);
	}

	void SetStat(string p_position, string p_stat, string p_text)
	{
		TextMeshProUGUI field = StatField(p_position, p_stat);
		if (field)
			field.text = p_text;
	}
	#endregion

	#region Background and versus message
	/// <summary>
	/// Null shows the village's trading background; a duration fades the new one in.
	/// </summary>
	public void ChangeBackground(Sprite p_background, float p_duration = 0)
	{
		VillageAsset village = app.model.game.village.current;
		Sprite sprite = p_background;
		if (!sprite && village)
			sprite = village.tradingBG;
		Find<Image>("background").sprite = sprite;

		CanvasGroup g = Find<CanvasGroup>("background");
		if (p_duration > 0)
			g.alpha = 0;
		UIUtility.Fade(g, 1, p_duration);
	}

	/// <summary>
	/// True dims the battle background behind an open modal; false clears it.
	/// </summary>
	public void FadeBackground(bool p_flag = false)
	{
		UIUtility.Fade(Find<CanvasGroup>("background.mask"), p_flag ? 1 : 0, 0.3f);
	}

	/// <summary>
	/// The dialogues are kept for RevealDialogue; an opponent not yet found shows as "?".
	/// </summary>
	public void SetVillageBattleMessage(PlayerModel p_player, OpponentModel p_opponent, VillageAsset p_village)
	{
		Find<TextMeshProUGUI>("message.title").text = p_village.name;
		SetSeller("message", p_player);
		if (!p_opponent)
		{
			Find<TextMeshProUGUI>("message.opponent.name").text = "?";
			Find<Image>("message.opponent.avatar").sprite = null;
		}
		else
		{
			SetSeller("message", p_opponent);
		}

		m_playerDialogue = p_village.playerDialogue;
		m_competitorDialogue = p_village.competitorDialogue;
		Find<TextMeshProUGUI>("message.player.dialogue").text = string.Empty;
		Find<TextMeshProUGUI>("message.opponent.dialogue").text = string.Empty;
	}

	public void PlayBattleMessage(bool p_flag)
	{
		CanvasGroup g = Find<CanvasGroup>("message");
		UIUtility.Fade(g, p_flag ? 1 : 0, 0.3f);
		g.blocksRaycasts = p_flag;
		g.interactable = p_flag;
	}

	public void RevealDialogue()
	{
		Find<TextMeshProUGUI>("message.player.dialogue").text = m_playerDialogue;
		Find<TextMeshProUGUI>("message.opponent.dialogue").text = m_competitorDialogue;
	}
	#endregion

	#region Round
	/// <summary>
	/// The round is zero-based and shown one-based over the village's round count, e.g. "1 / 3".
	/// </summary>
	public void SetRound(int p_round)
	{
		Find<TextMeshProUGUI>("content.round").text = (p_round + 1) + " / " + app.model.game.village.game.roundMax;
	}

	/// <summary>
	/// While the player is ready the end-turn button takes no input and the ready mark shows.
	/// </summary>
	public void SetRoundReady(bool p_flag)
	{
		UIUtility.Fade(Find<CanvasGroup>("content.player.ready"), p_flag ? 1 : 0, 0.2f);
		CanvasGroup end = Find<CanvasGroup>("content.buttons.turn-end");
		end.interactable = !p_flag;
		end.blocksRaycasts = !p_flag;
	}

	/// <summary>
	/// 1 shows the competitor's ready mark, 0 hides it.
	/// </summary>
	public void SetCompetitorRoundReady(int p_state)
	{
		UIUtility.Fade(Find<CanvasGroup>("content.opponent.ready"), p_state > 0 ? 1 : 0, 0.2f);
	}

	/// <summary>
	/// The banner shows the text for 1.5 s, then fades out.
	/// </summary>
	public void PlayTurnState(string p_text)
	{
		CanvasGroup g = Find<CanvasGroup>("turn");
		Find<TextMeshProUGUI>("turn.field").text = p_text;
		UIUtility.Fade(g, 1, 0.3f);
		GameSingletonView.SimpleCoroutine(() => {
			if (g)
				UIUtility.Fade(g, 0, 0.3f);
		}, 1.5f);
	}

	public void ClearTitle()
	{
		Find<TextMeshProUGUI>("turn.field").text = string.Empty;
		Find<CanvasGroup>("turn").alpha = 0;
		Find<TextMeshProUGUI>("content.round").text = string.Empty;
	}
	#endregion

	#region Buttons
	/// <summary>
	/// Spells show only in villages that allow them, and so does the recruitment button.
	/// </summary>
	public void MainButtonPreSetting(VillageAsset p_village)
	{
		HandleButtonsAppearance("spells", p_village.allowSpell);
		HandleButtonsAppearance("recruitment", p_village.allowRecruitment);
	}

	/// <summary>
	/// Shows or hides the button group "content.buttons." + p_group.
	/// </summary>
	public void HandleButtonsAppearance(string p_group, bool p_flag)
	{
		CanvasGroup g = Find<CanvasGroup>("content.buttons." + p_group);
		UIUtility.Fade(g, p_flag ? 1 : 0, 0.2f);
		g.interactable = p_flag;
		g.blocksRaycasts = p_flag;
	}

	/// <summary>
	/// One button per stored product and magic type, named by the asset GUID and tagged
	/// [guid, magic type]: a click prices it ("village.product_item"), a drag quotes it on a
	/// segment. Quoted products have left the store; a product button disabled once priced stays so.
	/// </summary>
	public void SetProductIcon(Transform p_parent, PlayerModel p_player, bool p_interactable)
	{
		List<string> priced = new List<string>();
		foreach (Transform old in p_parent)
			if (!old.GetComponent<ButtonView>().enabled && old.GetComponent<Button>().interactable)
				priced.Add(old.name + old.GetComponent<StringTag>().tagList[1]);
		UtilityGroup.ClearChildObject(p_parent);
		Storage storage = p_player.storage;
		foreach (Storage.Product product in storage.GetUniqueProducts(storage.inventory))
		{
			if (product.status == Storage.Product.Status.Quote)
				continue;
			MagitechAsset asset = product.asset;
			GameObject item = CreateButton(p_parent, asset.guid, asset.GetIcon(product.magicType), p_interactable, asset.guid, product.magicType);
			AddNotification<ButtonView>(item, "village.product_item", p_interactable && !priced.Contains(asset.guid + product.magicType));
			AddNotification<DragView>(item, "village.product", p_interactable);
			AddField(item, "quantity", "x" + storage.GetStoredCount(asset.guid, product.magicType));
			int price;
			p_player.assetSetting.TryGetValue(asset.guid, out price);
			AddField(item, "price", "$" + price);
		}
	}

	/// <summary>
	/// One button per distinct spell with its count, named by the spell GUID and tagged
	/// [name, guid, target]: a click casts a "self" spell, a drag drops the others on their
	/// target, and its "moreInfo" child opens the description.
	/// </summary>
	public void SetSpells(Transform p_parent, List<SpellAsset> p_spells, bool p_interactable)
	{
		UtilityGroup.ClearChildObject(p_parent);
		List<SpellAsset> shown = new List<SpellAsset>();
		foreach (SpellAsset spell in p_spells)
		{
			if (shown.Exists((SpellAsset it) => { return it.guid == spell.guid; }))
				continue;
			shown.Add(spell);

			GameObject item = CreateButton(p_parent, spell.guid, spell.icon, p_interactable, spell.name, spell.guid, spell.target);
			AddNotification<ButtonView>(item, "spell.cast", p_interactable);
			AddNotification<DragView>(item, "spell.drag", p_interactable);
			AddField(item, "count", "x" + p_spells.FindAll((SpellAsset it) => { return it.guid == spell.guid; }).Count);

			GameObject info = CreateButton(item.transform, "moreInfo", null, true);
			AddNotification<ButtonView>(info, "spell.moreInfo", true);
		}
	}

	/// <summary>
	/// Lights the drop zones of a spell target: every segment for "customer", the player's quoted
	/// products for "product". Other targets have no drop zone.
	/// </summary>
	public void HighLightDropView(string p_target, bool p_flag = true)
	{
		foreach (Transform segment in customer.transform)
		{
			switch (p_target)
			{
			case "customer":
				SetHighLight(segment, p_flag);
				break;
			case "product":
				Transform quotes = segment.Find("player_list");
				foreach (Transform quote in quotes)
				{
					SetHighLight(quote, p_flag);
				}
				break;
			}
		}
	}

	void SetHighLight(Transform p_zone, bool p_flag)
	{
		p_zone.Find("highlight").GetComponent<Image>().enabled = p_flag;
	}

	GameObject CreateButton(Transform p_parent, string p_name, Sprite p_icon, bool p_interactable, params string[] p_tags)
	{
		GameObject item = new GameObject(p_name);
		item.transform.SetParent(p_parent);
		item.transform.localScale = Vector3.one;
		item.AddComponent<Image>().sprite = p_icon;
		item.AddComponent<Button>().interactable = p_interactable;
		if (p_tags.Length > 0)
			item.AddComponent<StringTag>().tagList = new List<string>(p_tags);
		return item;
	}

	void AddNotification<T>(GameObject p_item, string p_notification, bool p_enabled) where T : NotificationView
	{
		T view = p_item.AddComponent<T>();
		view.notification = p_notification;
		view.enabled = p_enabled;
	}

	void AddField(GameObject p_item, string p_name, string p_text)
	{
		GameObject field = new GameObject(p_name);
		field.transform.SetParent(p_item.transform);
		field.transform.localScale = Vector3.one;
		field.AddComponent<TextMeshProUGUI>().text = p_text;
	}
	#endregion
}
