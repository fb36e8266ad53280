/*
 * Holds the tutorial step prefabs loaded from resources. It finds the step for a page and
 * remembers that step as the current one.
 */
using UnityEngine;
using thelab.mvc;

public class TutorialModel : Model<MagiTech>
{

	public TutorialStep[] steps;
	public TutorialStep current;

	public void Load()
	{
		steps = Resources.LoadAll<TutorialStep> ("Prefab/Tutorial");
	}

	/// <summary>
	/// Load must run first. Returns the first step whose page matches, or null with current left
	/// unchanged when none does.
	/// </summary>
	public TutorialStep GetTutorial (TutorialStep.Page page)
	{
		foreach (TutorialStep step in steps) {
			if(step.page == page)
			{
				current = step;
				return step;
			}
		}
		return null;
	}

}
