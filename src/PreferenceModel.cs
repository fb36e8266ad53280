/*
 * Maps how a product matches a customer into price and reputation effects. Load reads satisfaction
 * rows from a CSV resource into preferenceList, and GetExtraReputation turns a quality difference
 * into a satisfaction level and returns that level's row. GetPrefPlus gives the magic-type price
 * multiplier the solver applies to each offer. Load must run before any lookup, since a lookup
 * reads from the loaded list.
 */
using UnityEngine;
using thelab.mvc;
using System.Collections.Generic;

public class PreferenceModel : Model<MagiTech> {

	public struct Preference
	{
        public int p_reputation;
        public int p_wtp;
        public string mood;
        public int stat;
	}
    
    thelab.core.CSVFile csvFile;

	private List<Preference> preferenceList = new List<Preference>();

    public static Dictionary<string, string> MagicTypeFilterDic = new Dictionary<string, string>
    {
        {"Human","ice"},
        {"Orc","fire"}
    };

	public PreferenceModel(){

	}
    

    public void Load(){
        TextAsset file = Resources.Load<TextAsset>("Database/magitech-db - reputation");
        csvFile = new thelab.core.CSVFile(file.text);
        for (int i=0; i< csvFile.length ;i++ ){
            Preference pre;
            pre = new Preference();
            pre.p_wtp = csvFile.Get<int>(i, "Extra WTP",0);
            pre.p_reputation = csvFile.Get<int>(i, "Extra Reputation",0);
            pre.mood = csvFile.Get<string>(i, "Customer satisfaction","Dislike");
            pre.stat = csvFile.Get<int>(i, "Satisfaction level",0);
            preferenceList.Add(pre);
        }
    }

    public Preference GetExtraReputation(MagitechAsset asset, int linkQuality){
        // Quality 5 against a link quality of 3 gives a difference of 2, which maps to level 3.
        return GetPreferneceByStat(GetStat(asset.quality - linkQuality));
    }

    
    private Preference GetPreferneceByStat(int stat){
        foreach (Preference pre in preferenceList){
            if(pre.stat == stat ){
                return pre;
            }
        }
        // A level with no matching row falls back to the first row.
        return preferenceList[0];
    }

    /// <summary>
    /// Any positive difference maps to 3, zero to 2 and any negative one to 1.
    /// </summary>
    public int GetStat (float dif){
        if (dif == 0)
            return 2;
        else if (dif > 0){
            return 3;
        }else{
            return 1;
        }
    }

    public float GetPrefPlus(string magicType, string preferType){
        // The match is tested first, so a classic product with a classic preference gets 1.5.
        if (magicType == preferType){
            return 1.5f;
        }else if (magicType == "classic"){
            return 1f;
        }else{
            return 0.75f;
        }
    }
}
