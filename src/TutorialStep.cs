/*
 * Each tutorial step puts its localized message in its message bar when it starts. When continued,
 * it resumes normal time and either asks the parent tutorial view to show a following page or
 * hides that view.
 */
using UnityEngine;
using UnityEngine.UI;
using thelab.mvc;

public class TutorialStep : Model<MagiTech>
{

	/// <summary>
	/// Declaration order matters, because Continue moves forward by incrementing this enum.
	/// </summary>
	public enum Page
	{
		LevelInfo,HeroSelection,
		MainUITrade1,MainUITrade2,MainUITrade3,MainUITrade4,MainUITrade5,
		Level2Trade,Level2Trade2,Level2Trade3,Level2Chart,
		MainUIProduce,Production1,ProductionrRemind,ProductionChart,ProductionConfirm,
		MainUISpell1,MainUISpell2,SpellCast,
		ChartFilter,SpellDrag
	}

	public Page page;
	public bool isNextPage;
	public string tutorial_id;

	void Start()
	{
		// load language model
		string value = app.model.lang.GetTextValue(tutorial_id);
		// The localized text goes to the Text component found at the "message_bar.field" path.
		Find<Text>("message_bar.field").text = value;
	} 

	public void Continue()
	{
		// Sets game speed back to normal before the step is left.
		Time.timeScale = 1;
		TutorialView tv = transform.parent.GetComponent<TutorialView> ();
		if (isNextPage) {
			Debug.Log ((int)page++);
			tv.Set (page++);
		} else {
			tv.Hide ();
		}
	}

}
