/*
 * Sums up one village result: visits, failures, purchases, revenue and the products sold with
 * their price and cost. Share is purchases per visit, and profit adds up each product's price
 * minus cost.
 */
using System.Collections.Generic;
using JsonFx.Json;
using Utility;
using village.utility;
using UnityEngine;
using System;

[System.Serializable]
public class VillageGameOutput
{	
	public int visited;
	public int failed;
	public int purchased;

	public VillageAsset village;
	public List<Product> products;
	public int revenue;
	
	public float share
	{
		get
		{
			// The guard avoids dividing by zero; 3 purchases over 12 visits give 0.25.
			if (this.visited <= 0)
				return 0;
			
			return (float)this.purchased / (float)this.visited;
		}
	}
	
	public int profit
	{
		get
		{
			int result = 0;
			for (int n = 0 ; n < products.Count ; n++)
			{
				result += products[n].profit;
			}
			return result;
		}
	}
	
	public VillageGameOutput()
	{
		this.products = new List<Product>();
		this.failed = 0;
	}
	
	/*
	 * Sub Class
	 */
	
	[System.Serializable]
	public class Product
	{
		public MagitechAsset asset;
		public int price;						// Price in Storage
		public int cost;
		public Product(){}
		/// <summary>
		/// Price 8 and cost 5 give 3; the result is negative when a product sells below cost.
		/// </summary>
		public int profit
		{
			get
			{
				return this.price - this.cost;
			}
		}
	}
	
}
