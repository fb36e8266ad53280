/*
 * Works out the quantity and cost of a production run from labour and machine counts.
 */
using UnityEngine;
using thelab.mvc;

namespace village.utility {
	public class FactoryModel {
		private SellerModel mSellerModel;

		public FactoryModel (SellerModel p_sellerModel) {
			mSellerModel = p_sellerModel;
		}

		/// <summary>
		/// Returns {quantity, cost}. Zero labour gives both as zero. Otherwise quantity is labour ×
		/// (machines + 1) × batch size and cost is quantity × unit cost, so 2 labour, 1 machine,
		/// batch 5 and unit cost 3 give 20 and 60.
		/// </summary>
		public int[] GetCostQuantity(MagitechAsset asset, int p_labour, int p_machine, SellerModel seller)
		{
			if (p_labour == 0)
			{
				return new int[2]{0, 0};
			}
			else
			{
				int quantity = p_labour * (p_machine + 1) * asset.batchSize;
				int cost = quantity * asset.cost;
				return new int[2]{quantity, cost};
			}
		}
	}
}
