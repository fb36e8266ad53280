/*
 * Drives the chart's side panel. It sets the description text and builds one filter button per
 * asset from a prefab, naming each button after its asset. Choosing a filter turns every item's
 * text white, highlights the chosen item in black and sends "village.crystalball-filter@click"
 * with the product name. It also shows that name on the config button. SetFrame switches between
 * the tabs under "tabs", sliding the hidden ones down and the chosen one up.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using Utility;
using DG.Tweening;
using thelab.mvc;

namespace Crystalball
{
	public class CrystalBallInfo :View<MagiTech>
	{
		RectTransform filterGrid { get { return Find<RectTransform> ("tabs.filter.grid"); } }
		RectTransform infoPanel { get { return Find<RectTransform> ("tabs.info"); } }
		TextMeshProUGUI configButton { get { return infoPanel.transform.FindChild ("next/field").GetComponent<TextMeshProUGUI> (); } }
		string c_filter_product = string.Empty;

		public void SetDescription (string p_desc)
		{
			var text = infoPanel.FindChild ("description").GetComponent<Text> ();
			// Descriptions hold literal backslash-n pairs, which become real line breaks here.
			text.text = p_desc.Replace ("\\n", "\n");					
		}

		public void SetFilterItem (List<MagitechAsset> uniqueAsset)
		{
			filterGrid.transform.ClearChildObject ();
			var prefab = Resources.Load<GameObject> ("Prefab/CrystalBall/filter_item");

			foreach (var m_asset in uniqueAsset) {
				var tmp = filterGrid.CreateObjectToParent (prefab);
				tmp.name = m_asset.name;
				tmp.GetComponentInChildren<TextMeshProUGUI> ().text = m_asset.name;
				var name = m_asset.name; 
				// Each listener passes its asset's name, which is also the child object's name
				// that Filter looks up.
				tmp.GetComponent<Button> ().onClick.AddListener (() => 
					Filter (name));
			}
		}

		public void Filter (string product_name)
		{
			for (int i = 0; i < filterGrid.childCount; i++) {
				filterGrid.GetChild (i).GetComponentInChildren<TextMeshProUGUI> ().color = Color.white;
				filterGrid.FindChild (product_name + "/background").GetComponent<Image> ().enabled = false;
			}

			c_filter_product = product_name;
            // product_name must equal a child name set by SetFilterItem, or FindChild returns null
            // and the call throws.
            filterGrid.FindChild (product_name).GetComponent<Button> ().HightLight (filterGrid.transform);
			filterGrid.FindChild (product_name).GetComponentInChildren<TextMeshProUGUI> ().color = Color.black;
			this.Notify ("village.crystalball-filter@click", new object[] { product_name });
		
			configButton.text = product_name;
		}

		public void CloseFilterFrame ()
		{
			this.SetFrame	(Find<CanvasGroup> ("tabs/info"));
		}

		public void SetFrame (CanvasGroup selectCanvas)
		{
			foreach (Transform tran in selectCanvas.transform.parent) {
				CanvasGroup canvasGroup = tran.GetComponent<CanvasGroup> ();
				canvasGroup.interactable = false;
				canvasGroup.blocksRaycasts = false;
				canvasGroup.alpha = 0;
				// Every sibling, the selected one included, starts a 0.2-second slide to y = -200.
				tran.GetComponent<RectTransform> ().DOAnchorPosY (-200, 0.2f);
			}
		
			// DOKill stops the slide-down just started on the selected tab, so only the move back
			// to y = 0 runs.
			selectCanvas.GetComponent<RectTransform> ().DOKill ();
			selectCanvas.GetComponent<RectTransform> ().DOAnchorPosY (0, 0.2f);
			selectCanvas.interactable = true;
			selectCanvas.blocksRaycasts = true;
			selectCanvas.alpha = 1;
		
		}
	}
}
