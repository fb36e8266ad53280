/*
 * Builds villager groups from per-dimension attribute pools and turns them into price rows for a
 * product. RetrieveCustomerFromAPI fills customerAttrList, keyed by dimension then variation, from
 * the simulations service or else from a bundled CSV, and must finish before
 * GetPrepareCustomerData draws from it. GetPrepareCustomerData picks one variation per dimension
 * from a segment's codes and draws one attribute per villager for each. Solve prices every
 * villager and folds the results into a cumulative demand table, while CSVSolve reads fixed rows
 * from a demo table instead.
 */
using System;
using System.Collections.Generic;

using System.Linq; // Linq

using UnityEngine;
using thelab.core;
using BestHTTP;

namespace Utility {
public class AttributeManager {
    /// <summary>
    /// One villager per index i across the four parallel lists; GetPrepareCustomerData fills every
    /// list with the same num entries, and GetNum counts only the species list.
    /// </summary>
    public class CustomerGroup {
        public string guid;
        public string name;
        public List<CustomerAttribute> speciesAttrList = new List<CustomerAttribute>();
        public List<CustomerAttribute> incomeAttrList = new List<CustomerAttribute>();
        public List<CustomerAttribute> genderAttrList = new List<CustomerAttribute>();
        public List<CustomerAttribute> ageAttrList = new List<CustomerAttribute>();

        public int GetNum() {
            return speciesAttrList.Count;
        }

        /// <summary>
        /// Mean of the villager's four design values, e.g. designs 2, 4, 6 and 8 give 5.
        /// </summary>
        public float GetQuality(int villager_index) {
			return (speciesAttrList[villager_index].design + incomeAttrList[villager_index].design + genderAttrList[villager_index].design + ageAttrList[villager_index].design) / 4f;
        }

		/// <summary>
		/// Integer average of the two truncated averages, so designAvg 5 and functionAvg 6 give 5.
		/// </summary>
		public int qualityAvg { get {return (designAvg + functionAvg) / 2; } }

		/// <summary>
		/// Average over villagers of each one's four-way mean design, truncated toward zero by the
		/// int cast; functionAvg does the same over function values.
		/// </summary>
		public int designAvg { get {
				
				float design_sum = 0;
				for (int i = 0; i < speciesAttrList.Count; i++) {
					design_sum += (speciesAttrList [i].design + incomeAttrList [i].design + genderAttrList [i].design + ageAttrList [i].design) / 4f;
				}
				return (int)(design_sum / speciesAttrList.Count);
			}
		}

		public int functionAvg { get {
				float function_sum = 0;
				for (int i = 0; i < speciesAttrList.Count; i++) {
					function_sum += (speciesAttrList [i].function + incomeAttrList [i].function + genderAttrList [i].function + ageAttrList [i].function) / 4f;
				}
				return (int)(function_sum / speciesAttrList.Count);
			}
		}
    }

    public class CustomerAttribute : Attribute {
        public string dimension;
    }

    public class Attribute {
        public string name;
        public float function;
        public float design;
        public float durability;
    }

    private Dictionary<string, Dictionary<string, List<CustomerAttribute>>> backUpCustomerAttrList = new Dictionary<string, Dictionary<string, List<CustomerAttribute>>>();
	/// <summary>
	/// Attribute pools keyed by dimension then variation name; StoreToCustomerList adds to them and
	/// GetCustomer draws from them.
	/// </summary>
	private Dictionary<string, Dictionary<string, List<CustomerAttribute>>> customerAttrList = new Dictionary<string, Dictionary<string, List<CustomerAttribute>>>();

    /// <summary>
    /// Maps each variation to its dimension; RetrieveCustomerFromAPI walks every pair to read
    /// simulation fields, and GetPrepareCustomerData reads the keys by position as attribute codes.
    /// </summary>
    public static Dictionary<string, string> filterDic = new Dictionary<string, string>()
    {
        {"Human", "Species"},
        {"Orc", "Species"},
        {"Elf", "Species"},
        {"Dwarf", "Species"},
        {"Goblin", "Species"},
        {"Low", "Income"},
        {"Medium", "Income"},
        {"High", "Income"},
        {"Male", "Gender"},
        {"Female", "Gender"},
        {"Young adult", "Age"},
        {"Mature adult", "Age"},
        {"Elderly", "Age"}
    };

    /// <summary>
    /// Codes in asset.attributes are 1-based positions over all thirteen keys, not per dimension,
    /// so with the keys enumerated as listed species codes run 1 to 5, income 6 to 8, gender 9 to
    /// 10 and age 11 to 13. A code outside 1 to 13 makes ElementAt throw.
    /// </summary>
    public CustomerGroup GetPrepareCustomerData(VillageAsset.Segment asset) {
        var num = asset.people;

		string speciesName = filterDic.Keys.ElementAt(asset.attributes[0] - 1);
		string incomeName = filterDic.Keys.ElementAt(asset.attributes[1] - 1);
		string genderName = filterDic.Keys.ElementAt(asset.attributes[2] - 1);
		string ageName = filterDic.Keys.ElementAt(asset.attributes[3] - 1);
		
        var speciesAttrList = GetCustomer("Species" , speciesName, num);
        var incomeAttrList = GetCustomer("Income" , incomeName, num);
        var genderAttrList = GetCustomer("Gender" , genderName, num);
        var ageAttrList = GetCustomer("Age" , ageName, num);
        return new CustomerGroup() {
                    name = asset.name,
                    speciesAttrList = speciesAttrList,
                    incomeAttrList = incomeAttrList,
                    genderAttrList = genderAttrList,
                    ageAttrList = ageAttrList
                };

    }

    /// <summary>
    /// Prices each villager from its attributes plus willingToPay and merges equal prices into one
    /// row. It then orders the rows from highest to lowest price and makes each quantity
    /// cumulative, so the result reads as a demand table.
    /// </summary>
    public List<JSONObject> Solve(MagitechAsset asset, CustomerGroup customerGroup, int willingToPay, int round) {
        List<JSONObject> list = new List<JSONObject>();

		for (int i = 0; i < customerGroup.GetNum(); ++i){
            JSONObject json =  new JSONObject();

			float price = GetHedonicPrice(asset, customerGroup.speciesAttrList[i], 
				customerGroup.incomeAttrList[i],
				customerGroup.genderAttrList[i],
				customerGroup.ageAttrList[i]);

            price += willingToPay;
			// A villager whose price equals an existing row adds to that row's quantity instead of
			// making a new row.
			if (CheckPriceDublicate(list, price)) 
				continue;
			
			// This is the same four-way design mean as GetQuality(i); the price also comes from
			// average design, through GetHedonicPrice.
			float quality = (customerGroup.speciesAttrList [i].design + customerGroup.incomeAttrList [i].design + customerGroup.genderAttrList [i].design + customerGroup.ageAttrList [i].design) / 4f;
            
            json.AddField("Quality", quality);
            json.AddField("Cost", asset.cost);
            json.AddField("Product", asset.name);
            json.AddField("Villager", customerGroup.name);
            json.AddField("Quantity", 1f);
            json.AddField("Price", price);
            json.AddField("Revenue", price);
            json.AddField("Round", (round + 1).ToString());
            list.Add(json);
        }
		// Sorting ascending by Price and then reversing puts the highest price first, which
		// AddOnQuanity relies on.
		list.Sort ((JSONObject firstPair, JSONObject nextPair) => {return firstPair.GetField("Price").n.CompareTo(nextPair.GetField("Price").n);});
		list.Reverse ();
        list = AddOnQuanity(list);

        return list;
    }

    /// <summary>
    /// Each row's quantity becomes its own plus every earlier row's quantity, which is the number
    /// of villagers paying at least that price, and Revenue is set to Price times that sum. Walking
    /// i from the end means earlier rows are read before they change: quantities 1, 2, 1 at prices
    /// 30, 20, 10 become 1, 3, 4, with revenues 30, 60, 40.
    /// </summary>
    private List<JSONObject> AddOnQuanity(List<JSONObject> list) {
        for (int i = list.Count - 1; i >= 0; --i) {
            for (int j = i - 1; j >= 0; --j) {
                list[i]["Quantity"].n += list[j]["Quantity"].n;
            }
            list[i]["Revenue"].n = list[i]["Price"].n * list[i]["Quantity"].n;
        }
        return list;
    }

	/// <summary>
	/// Price is 5 times the product quality times the mean design of the given attributes. For
	/// example, quality 2 with designs 2, 4, 6 and 8 gives 5 × 2 × 5 = 50. With no attributes the
	/// mean is 0/0, which is NaN for float.
	/// </summary>
	public float GetHedonicPrice(MagitechAsset product_attr, params CustomerAttribute[] c_attrs)
	{
		float function = 0;
        float design = 0;
        float durability = 0;
		foreach(CustomerAttribute attr in c_attrs ){
			function += attr.function;
			design += attr.design;
            durability += attr.durability;             
		}
        float[] c_attr_avg = new float[] { function / c_attrs.Length, design / c_attrs.Length, durability / c_attrs.Length };
        return 5 * product_attr.quality * c_attr_avg[1];
    }
    public float GetHedonicPrice(MagitechAsset product_attr, int wtp, params CustomerAttribute[] c_attrs) {
        float originalPrice = GetHedonicPrice(product_attr, c_attrs);
        return originalPrice + wtp;
	}

    public float GetHedonicPrice(MagitechAsset product_attr, int wtp, float quality, float customerPrice) {
        return 5 * product_attr.quality * quality + wtp + customerPrice;
    }

    /// <summary>
    /// Matches on exact float equality. The first row with the same price gains one unit of
    /// Quantity and has its Revenue recomputed, and true tells Solve to skip creating a row.
    /// </summary>
    private bool CheckPriceDublicate(List<JSONObject> list, float price) {
        foreach(JSONObject json in list) {
            if (json.GetField("Price").n == price) {
                json["Quantity"].n += 1; 
                json["Revenue"].n = price * json["Quantity"].n;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// With hasInternet set, each draw takes the last entry of the pool and removes it, so every
    /// downloaded row is used at most once and asking for more than remain throws. Otherwise
    /// entries are picked at random with replacement, since Random.Range excludes group.Count. An
    /// unknown dimension or variation throws KeyNotFoundException.
    /// </summary>
    private List<CustomerAttribute> GetCustomer(string dimension, string variation, int num) {
        List<CustomerAttribute> list = new List<CustomerAttribute>();
        for (var i = 0; i < num; ++i){
            CustomerAttribute customer = null;
            var group = customerAttrList[dimension][variation];
            if (hasInternet) {
                customer = group[group.Count - 1];
                group.RemoveAt(group.Count - 1);
            }
            else {
                customer = group[UnityEngine.Random.Range(0, group.Count)];
            }
            list.Add(customer);
        }
        return list;
    }

    public void Clear() {
        customerAttrList.Clear();
        backUpCustomerAttrList.Clear();
    }

    /// <summary>
    /// RetrieveCustomerFromAPI sets this to record whether the pools came from the service;
    /// GetCustomer uses it to choose between consuming draws and random draws.
    /// </summary>
    public bool hasInternet = false;

    string customer_url = "http://api.magitech.example:3333/v1/simulations/";
    /// <summary>
    /// Requests num simulations and fills the pools in the response handler, on top of whatever
    /// they already hold; callback runs after the pools are filled on either path.
    /// </summary>
    public void RetrieveCustomerFromAPI(int num, System.Action callback) {
        var customerRequest = new HTTPRequest(new Uri(customer_url + num), (request, response) =>
        {
            switch (request.State)
            {
                case HTTPRequestStates.Finished:
                    Debug.Log("Connected");

                    var json = new JSONObject(response.DataAsText);
                    // A reply without simulations (a server error) takes the bundled table as well.
                    if (!json.HasField("simulations"))
                        goto default;

                    // Each simulation yields one attribute per filterDic pair, thirteen in all,
                    // read from fields named by the variation plus :Function, :Design and
                    // :Durability.
                    List<JSONObject> simulationJSON = json.GetField("simulations").list;

                    // Get unique customer attribute
					foreach(JSONObject attr in simulationJSON) {
                        foreach(var filter in filterDic)
						    GetUniqueCustomerAttr(filter.Value, filter.Key, attr);
					}

                    hasInternet = true;

                    callback();
                    break;
                default:
                    Debug.Log("No Internet");

                    // Any state other than Finished, timeouts included, and a reply without
                    // simulations fall back to the bundled table so the callback always runs.
                    TextAsset customerCSVTextAsset = Resources.Load<TextAsset>("Database/magitech-db - customer");
                    LoadLocalCustomerList(new CSVFile(customerCSVTextAsset.ToString()));

                    hasInternet = false;

                    callback();
                    break;
		    }
        });

        customerRequest.Timeout = TimeSpan.FromSeconds(4);
        customerRequest.Send();
    }

    public void GetUniqueCustomerAttr(string dimension, string variation, JSONObject json) {
		CustomerAttribute attribute = new CustomerAttribute();
        attribute.function = json.GetField(variation + ":Function").n;
        attribute.design = json.GetField(variation + ":Design").n;
        attribute.durability = json.GetField(variation + ":Durability").n;
        attribute.name = variation;
        attribute.dimension = dimension;
        StoreToCustomerList(attribute);
    }

    /// <summary>
    /// Reads one attribute per CSV row; the table's Protection column supplies function, and
    /// missing values default to 0 or an empty string.
    /// </summary>
    private void LoadLocalCustomerList(CSVFile customerCSV) {
        for (int i = 0; i < customerCSV.length; ++i) {
			CustomerAttribute attribute = new CustomerAttribute();
            attribute.function = customerCSV.Get<float>(i, "Protection", 0);
			attribute.design = customerCSV.Get<float>(i, "Design", 0);
			attribute.durability = customerCSV.Get<float>(i, "Durability", 0);
			attribute.dimension = customerCSV.Get<string>(i, "Dimension", string.Empty);
			attribute.name = customerCSV.Get<string>(i, "Variation", string.Empty);
            StoreToCustomerList(attribute);
        }
    }

    /// <summary>
    /// Creates the dimension and variation entries on first use, so a new pair of keys starts a new
    /// list.
    /// </summary>
    private void StoreToCustomerList(CustomerAttribute attribute) {
        if (customerAttrList.ContainsKey(attribute.dimension)) {
            if (customerAttrList[attribute.dimension].ContainsKey(attribute.name)) {
                customerAttrList[attribute.dimension][attribute.name].Add(attribute);
            }
            else {
                customerAttrList[attribute.dimension].Add(attribute.name, new List<CustomerAttribute> {attribute} );
            }
        } else {
            customerAttrList.Add(attribute.dimension, new Dictionary<string, List<CustomerAttribute>> { { attribute.name, new List<CustomerAttribute> {attribute} } } );
        }
        backUpCustomerAttrList = new Dictionary<string, Dictionary<string, List<CustomerAttribute>>>(customerAttrList);
    }


    /// <summary>
    /// Each demo row whose Product matches the asset and whose Villager matches the segment's race
    /// yields two rows: Old at the table price and New at price plus willingToPay. For example,
    /// price 10, quantity 3, cost 4 and willingToPay 2 give Old revenue 30 and profit 18, and New
    /// price 12, revenue 36 and profit 24.
    /// </summary>
    public List<JSONObject> CSVSolve(MagitechAsset asset, VillageGameModel.Segment segment, int willingToPay) {
        TextAsset demoLevelCSVTextAsset = Resources.Load<TextAsset>("Database/magitech-db - demoLevel");
        CSVFile demoLevelCSV = new CSVFile(demoLevelCSVTextAsset.ToString());
        List<JSONObject> list = new List<JSONObject>();
        string[] effects = new string[]{"Old", "New"};

        for (int i = 0; i < demoLevelCSV.length; ++i) {
            float quantity = demoLevelCSV.Get<float>(i, "Quantity", 0);
            float price = demoLevelCSV.Get<float>(i, "Price", 0);
            float quality = demoLevelCSV.Get<float>(i, "Quality", 0);
            string product = demoLevelCSV.Get<string>(i, "Product", string.Empty);
            string villager = demoLevelCSV.Get<string>(i, "Villager", string.Empty);

            if (product == asset.name && villager == segment.asset.race) {
                for (int j = 0; j < effects.Length; ++j) { 
                    price += j == 0? 0: willingToPay;
                    JSONObject json =  new JSONObject();
                    json.AddField("Quality", asset.quality);
                    json.AddField("Cost", asset.cost);
                    json.AddField("Product", product);
                    json.AddField("Villager", segment.asset.name);
                    json.AddField("Quantity", quantity);
                    json.AddField("Price", price);
                    json.AddField("Revenue", price * quantity);
                    json.AddField("Profit", price * quantity - asset.cost*quantity);
                    json.AddField("Effect", effects[j]);
                    list.Add(json);
                }
            }
        }
        return list;
    }
}
}
