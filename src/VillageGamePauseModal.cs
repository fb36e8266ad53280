/*
 * Fills the pause modal's info text with the round number.
 */
using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;

public class VillageGamePauseModal : Modal
{
	public void Set(int round, float time)
	{
		Find<Text>("content.info").text = "Round " + (round) + "\n";
	}
}
