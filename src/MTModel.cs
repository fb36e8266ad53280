/*
 * Root model that looks up the game model and language manager by name.
 */
using UnityEngine;
using SmartLocalization;
using thelab.mvc;

public class MTModel : Model<MagiTech> {
	public MTModel() {
	}

	public GameModel game {
		get { return Assert<GameModel>("game"); }
	}
	public LanguageManager lang {
		get { return Assert<LanguageManager>("lang"); }
	}
		
}
