/*
 * Holds a seller's goods in two lists of Product. inventory is the stock on hand, which ages and
 * can be sold. productOrderQueue holds the products ordered in a turn, whose asset cost is summed
 * as that turn's spending. Products are matched by asset guid together with magic type, so the
 * same asset in two magic types counts as two kinds. PerishHanlder is called once per turn to age
 * the stock and drop expired items.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace village.utility
{
    public class Storage
    {
        public class Product
        {
            public enum Status
            {
                Idle,
                Queue,
                Quote
            }

            public Product(MagitechAsset a, Status p_status)
            {
                asset = a;
                status = p_status;
                // Shelf life starts at the asset's durability truncated to an int: a durability of
                // 2.9 gives 2 turns.
                m_perishability = (int)a.durability;
            }

            public MagitechAsset asset;

            public int m_perishability;

            public string owner_id;

            public string magicType;

            public Status status;

            /// <summary>
            /// The round the product was added in, used by GetProductByRound.
            /// </summary>
            public int round;
        }

        public List<Product> productOrderQueue = new List<Product>();
        public List<Product> inventory = new List<Product>();

        public void PerishHanlder()
        {
            // Every item loses one turn, and anything at zero or below is then removed. An item
            // with perishability 1 disappears on the first call.
            foreach(var item in inventory)
            {
                item.m_perishability--;
            }

            inventory.RemoveAll((x)=>{return x.m_perishability <= 0; });
        }

        public int GetStoredCount(string p_guid, string magicType)
        {
            return inventory.FindAll((it)=> { return it.asset.guid == p_guid && it.magicType == magicType; }).Count;
        }

        public int GetQueueCount(string p_guid, string magicType)
        {
            return productOrderQueue.FindAll((it) => { return it.asset.guid == p_guid && it.magicType == magicType; }).Count;
        }

        public int GetFreeStatusCount(string p_guid = "")
        {
            // An empty guid, the default, counts idle items of every asset. Magic type is not
            // checked here.
            return inventory.FindAll((it) => { return (p_guid == string.Empty || it.asset.guid == p_guid) && it.status == Product.Status.Idle; }).Count;
        }

        public List<Product> GetUniqueProducts(List<Product> productList)
        {
            // Keeps one product per guid and magic-type pair: the first one seen, in the order of
            // first appearance.
            return productList.GroupBy(g => new { guid = g.asset.guid, type = g.magicType })
                  .Select(g => g.First())
                  .ToList();
        }

        public void SetProductStatus(string p_guid, string magicType, Product.Status p_status)
        {
            foreach (var product in inventory)
            {
                if (p_guid == product.asset.guid && product.magicType == magicType)
                {
                    product.status = p_status;
                }
            }
        }

        public void SetProductStatus(Product.Status p_status)
        {
            // Applies to the whole inventory, whatever the asset or type.
            foreach (var product in inventory)
            {
                product.status = p_status;
            }
        }

        public void SetProductType(string p_guid, string magicType, string originalType)
        {
            foreach (var product in inventory)
            {
                // Only items currently of originalType are retyped. Items of other types for the
                // same asset stay as they are.
                if (p_guid == product.asset.guid && product.magicType == originalType)
                {
                    product.magicType = magicType;
                }
            }
        }

        public List<Product> GetProductByGUID(string p_guid)
        {
            // Returns items of every magic type for this asset.
            return inventory.FindAll((it) => { return it.asset.guid == p_guid; });
        }

        public List<Product> GetProductByGUID(string p_guid, string magicType)
        {
            return inventory.FindAll((it) => { return it.asset.guid == p_guid && it.magicType == magicType; });
        }

        public List<Product> GetProductByRound(int round)
        {
            return inventory.FindAll((it) => { return it.round == round; });
        }

        public int GetAllProductCost()
        {
            int cost = 0;
            // Sums only the order queue, not the inventory: three orders costing 5 each give 15.
            foreach(var product in productOrderQueue)
            {
                cost += product.asset.cost;
            }
            return cost;
        }

        public void Remove(MagitechAsset asset, string magicType, List<Product> p_inventory)
        {
            // Removes only the first match. The break is needed because the foreach would throw on
            // its next step once the list has changed.
            foreach (var product in p_inventory)
            {
                if ( product.asset.guid == asset.guid && product.magicType == magicType )
                {
                    p_inventory.Remove(product);
                    break;
                }
            }
        }

        public void Remove(MagitechAsset asset, string magicType, int quantity, List<Product> p_inventory)
        {
            // Calls the single removal quantity times. Asking for more than the list holds just
            // removes every match there is.
            for(int i=0; i < quantity; i++)
            {
                Remove(asset, magicType, p_inventory);
            }
        }

        /// <summary>
        /// Same as Add, except the product goes into the order queue and is returned to the caller.
        /// </summary>
        public Product Order(MagitechAsset asset, string p_ownerId, string magicType, int round)
        {
            var tmp = new Product(asset, Product.Status.Idle);
            tmp.owner_id = p_ownerId;
            tmp.round = round;
            tmp.magicType = magicType;
            productOrderQueue.Add(tmp);

            return tmp;
        }

        /// <summary>
        /// Puts a new idle product into the inventory without returning it.
        /// </summary>
        public void Add(MagitechAsset asset, string p_ownerId, string magicType, int round)
        {
            var tmp = new Product(asset, Product.Status.Idle);
            tmp.owner_id = p_ownerId;
            tmp.round = round;
            tmp.magicType = magicType;

            inventory.Add(tmp);
        }
    }
}
