/*
 * Reads saved settings from PlayerPrefs: the game record, stored as Base64-encoded JSON text, and
 * the sound volume, which defaults to 1.
 */
using UnityEngine;
using thelab.mvc;
using Utility;

public class SaveModel : Model<MagiTech>
{

	public JSONObject gameRecord 
	{
		get
		{
			// Without a stored record an empty JSON object is returned, so callers can add fields
			// without a null check.
			if (PlayerPrefs.HasKey("gameRecord"))
				return new JSONObject(UtilityGroup.Base64Decode(PlayerPrefs.GetString("gameRecord")));
			else
				return new JSONObject("{}");
		}
	}

	public float	soundVolume {
		get {
			return PlayerPrefs.GetFloat ("SoundVolume", 1);
		}
	}
	
	public void Save () {
	}

}
