/*
 * Drives a factory production panel: a grid of product boxes, a queue of ordered products and a
 * side display of cost and capacity, all read from the player's SellerModel. Produce and Delete
 * add or remove one batch of units in the storage order queue, after checks on coins and capacity,
 * and then patch the count text of the matching queue item. Confirm turns the whole queue into
 * inventory: it charges the cost, raises occupied capacity, sends a JSON summary to the village
 * controller, copies the queue into the current round's record and clears it. Refresh redraws the
 * cost and capacity texts and, when asked, rebuilds the queue list from storage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;
using Utility;
using village.utility;

public class ProductionFrame : View<MagiTech>
{
	public CanvasGroup group
	{
		get
		{
			return GetComponent<CanvasGroup>();
		}
	}

	public RectTransform rect
	{
		get
		{
			return GetComponent<RectTransform>();
		}
	}

	public RectTransform productPanel
	{
		get
		{
			return AssertFind<RectTransform>("products");
		}
	}

	public RectTransform queuePanel
	{
		get
		{
			return AssertFind<RectTransform>("product_queue");
		}
	}

	public ProductDetailFrame productDetailFrame
	{
		get
		{
			return transform.parent.GetComponentInChildren<ProductDetailFrame>();
		}
	}
	public FactoryModal factoryModal
	{
		get
		{
			return transform.parent.GetComponentInParent<FactoryModal>();
		}
	}

	private SellerModel seller
	{
		get
		{
			return app.model.game.village.player;
		}
	}

	private int total_capacity
	{
		get
		{
			// Capacity is workers × laborCapacity × (machines + 1); e.g. 3 workers with a
			// laborCapacity of 10 and 1 machine give 3 × 10 × 2 = 60.
			return seller.worker * VillageModel.laborCapacity * (seller.machine + 1);
		}
	}

	private int temp_capacity
	{
		get
		{
			// Counts the units already confirmed plus the units waiting in the order queue.
			return seller.occupiedCapacity + seller.storage.productOrderQueue.Count;
		}
	}

	public void Produce(MagitechAsset asset, string magicType, int round)
	{
		int cost = asset.cost * asset.batchSize;

		// Checks only this batch's cost against coins; Confirm later checks the cost of the whole
		// queue.
		if (seller.coins - cost < 0)
		{
		    app.view.ui.modal.Dialog("Sorry", app.model.lang.GetTextValue("qs.coinout"), null, "Ok");
			return;
		}
		else if (total_capacity <= temp_capacity)
		{
		    app.view.ui.modal.Dialog("Sorry", app.model.lang.GetTextValue("qs.capacityout"), null, "Ok");
			return;
		}

		// One Order call adds one unit, so a batch takes batchSize calls; the first result
		// supplies the data for a new queue item.
		village.utility.Storage.Product P = seller.storage.Order(asset, seller.guid,magicType,round);
		for (int i = 0; i < asset.batchSize - 1; i++)
			seller.storage.Order(asset, seller.guid,magicType,round);

		//Queue update
		Transform queue = queuePanel.FindChild(asset.name);
		// The queue item is found by the asset's name; if it exists, its count text grows by the
		// batch size instead of a new item being created.
		if (queue)
		{
			int count = int.Parse(queue.FindChild("count").GetComponent<TMPro.TextMeshProUGUI>().text);
			queue.FindChild("count").GetComponent<TMPro.TextMeshProUGUI>().text = (count + asset.batchSize).ToString();
		}
		else
			CreateQueueItem(P, queuePanel.transform, Resources.Load<GameObject>("Prefab/Factory/product_queue_item"));

		app.view.audio.Play(GameAudioType.Click2);
		Refresh(false);
	}

	public void Delete(MagitechAsset asset, string magicType)
	{
		for (int i = 0; i < asset.batchSize; i++)
			seller.storage.Remove(asset, magicType, seller.storage.productOrderQueue);


		Transform queue = queuePanel.FindChild(asset.name);
		// Once no units of this asset and magic type remain, the item is destroyed; otherwise its
		// shown count drops by one batch.
		if (seller.storage.GetQueueCount(asset.guid, magicType) > 0)
		{
			int count = int.Parse(queue.FindChild("count").GetComponent<TMPro.TextMeshProUGUI>().text);
			queue.FindChild("count").GetComponent<TMPro.TextMeshProUGUI>().text = (count - asset.batchSize).ToString();
		}
		else
			Destroy(queue.gameObject);

		app.view.audio.Play(GameAudioType.Click2);
		Refresh(false);
	}

	public void Confirm()
	{
		var game = app.model.game.village.game;

		// Checks the total cost of every queued unit before anything changes, so a refusal leaves
		// the queue as it was.
		if (seller.coins - seller.storage.GetAllProductCost() < 0)
		{
			app.view.ui.modal.Dialog("Sorry", "No Enough Coin to purchased", null, "Ok");
			return;
		}

		// Order matters here: the JSON is built and the queue is copied into inventory and the
		// round record before Clear empties it.
		seller.occupiedCapacity += seller.storage.productOrderQueue.Count;
		app.controller.game.village.vCtrlView.InventoryUpdate(FormJSONData(seller.storage.productOrderQueue));

		seller.coins -= seller.storage.GetAllProductCost();
		seller.storage.inventory.AddRange(seller.storage.productOrderQueue);

		// The record for game.round must already exist in seller.records.
		seller.records[game.round].storage.productOrderQueue.AddRange(seller.storage.productOrderQueue);
		seller.storage.productOrderQueue.Clear();

		app.controller.game.village.UpdateStore();
		app.view.audio.Play(GameAudioType.Click);
		Refresh(true);
	}

	public JSONObject FormJSONData(List<village.utility.Storage.Product> productOrderQueue)
	{
		// EXAMPLE
		//{
		//   “product”: [ { “name”:”Magipen”, “quantity”:1  },
		//               { “name”: “Magitablet”, “quantity”:2  }
		//               ],
		//  “cost”: 123,
		//  “itemType”:”Product”
		//}

		List<List<village.utility.Storage.Product>> productByGuid = productOrderQueue.GroupBy(a=>a.asset.guid).Select(grp => grp.ToList()).ToList();

		JSONObject Obj = new JSONObject();
	
		JSONObject products = new JSONObject(JSONObject.Type.ARRAY);
		int p_cost = 0;
		foreach( List<village.utility.Storage.Product> list in productByGuid) { 
			JSONObject product = new JSONObject();
			product.AddField("quantity", list.Count);
			product.AddField("name",list.First().asset.name);
			products.Add(product);
			p_cost += (list.First().asset.cost * list.Count);
		}
	
		Obj.SetField("product", products);
		Obj.SetField("cost", p_cost);
		Obj.SetField("itemType", "Product");
		return Obj;
	}

	public void DisplayQueue()
	{
		// Rebuilds the queue panel from scratch, with one item per unique product as chosen by
		// GetUniqueProducts.
		List<village.utility.Storage.Product> products = seller.storage.GetUniqueProducts(seller.storage.productOrderQueue);

		GameObject prefab = Resources.Load<GameObject>("Prefab/Factory/product_queue_item");
		UtilityGroup.ClearChildObject(queuePanel.transform);

		for (int i = 0; i < products.Count; i++)
		{
			CreateQueueItem(products[i], queuePanel.transform, prefab);
		}
	}

	public void CreateQueueItem(village.utility.Storage.Product p_product, Transform parent, GameObject prefab)
	{
		// The count shown is read from storage, not from the product passed in.
		int count = seller.storage.GetQueueCount(p_product.asset.guid, p_product.magicType);
		int quality =(int) p_product.asset.quality;

		Transform queueItem = UtilityGroup.CreateObjectToParent(parent, prefab).transform;
		StringTag tags = queueItem.GetComponent<StringTag>();
		// The tags hold the guid and magic type of the queued product on the item object.
		tags.name = "queue";
		tags.tagList.Add(p_product.asset.guid);
		tags.tagList.Add(p_product.magicType);
		queueItem.name = p_product.asset.name;

		queueItem.FindChild("count").GetComponent<TMPro.TextMeshProUGUI>().text = count.ToString();
		queueItem.FindChild("icon").GetComponent<Image>().sprite = p_product.asset.icon;
	}

	public void GenerateProduct(VillageAsset village)
	{
		List<MagitechAsset> assetList = app.model.game.database.FindAllByTags<MagitechAsset>("product");

		GameObject prefab = Resources.Load<GameObject>("Prefab/Factory/product_box");

		UtilityGroup.ClearChildObject(productPanel);

		for (int i = 0; i < assetList.Count; i++)
		{
			MagitechAsset asset = assetList[i];
            Transform item = UtilityGroup.CreateObjectToParent(productPanel.transform, prefab).transform;
			Image icon = item.transform.FindChild("icon").GetComponent<Image>();
			icon.sprite = asset.icon;

			StringTag tags = item.GetComponent<StringTag>();
			// Every box starts locked with its button view off, and is unlocked below only when
			// the village offers the asset.
			item.transform.FindChild("lock").GetComponent<Image>().enabled = true;
			item.GetComponent<ButtonView>().enabled = false;
			item.transform.FindChild("cost/field").GetComponent<TMPro.TextMeshProUGUI>().text = "-$" + asset.cost;
			item.name = asset.name;

			tags.tagList.Add(asset.guid);
			tags.name = "demo";
			//setting button event
			Button button = item.transform.FindChild("bt-detailInfo").GetComponent<Button>();
			button.onClick.AddListener (() => 
			{
				// The detail frame is given the stored count for the "classic" magic type.
				productDetailFrame.LoadAsset(asset.guid, seller.storage.GetStoredCount(asset.guid, "classic"));
				factoryModal.ChangeTab("product");
			});

			//setting available
			if (village.availableProduct.Contains(asset))
			{
				item.GetComponent<Button>().enabled = true;
				item.GetComponent<ButtonView>().enabled = true;
				item.transform.FindChild("lock").GetComponent<Image>().enabled = false;
			}
			else
				item.transform.FindChild("cost/field").GetComponent<TMPro.TextMeshProUGUI>().text = "LOCK";
		}
	}

	public void Refresh(bool all = true)
	{
		string capacity = app.model.lang.GetTextValue("factory.capacity");
		Find<TMPro.TextMeshProUGUI>("side_info.cost.box.field").text = "$" + seller.storage.GetAllProductCost();
		Find<Text>("side_info.capacity.field").text = capacity + "\n" + temp_capacity + " / " + total_capacity;

		// Produce and Delete pass false because they patch the queue item themselves; Confirm
		// passes true to rebuild the emptied queue.
		if (all)
			DisplayQueue();
	}
}
