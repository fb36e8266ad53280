/*
 * Runs a multiple-choice quiz panel over quizList, which LibraryModal fills before it calls Open.
 * Open loads the mood sprites and shows question 0. SetQuestion rebuilds the choice buttons, and
 * each button records its 1-based number through ClickQuestion. Submit compares that number with
 * the answer. A correct answer on a question that is not the last rewires the submit button to
 * Continue, which moves to the next question. Reset, which runs in every SetQuestion, rewires the
 * button back to Submit.
 */
using System.Collections.Generic;
using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;
using Utility;

public class LibraryQuiz : View<MagiTech>
{
	public List<Quiz> quizList = new List<Quiz>();

	public class Quiz{
		public string question;
		public List<string> choices = new List<string>();

		private int m_answer;

		public int answer
		{
			get { return m_answer;}
			set { m_answer = value;}
		}
	}

	private int m_questionIndex;
	/// <summary>
	/// Holds the 1-based number of the clicked choice, or -1 after Reset.
	/// </summary>
	private int selectedChoice;

	private CanvasGroup group
	{
		get
		
		{
			return GetComponent<CanvasGroup>();
		}
	}

	private Transform answerGroup
	{
		get
		{
			return AssertFind<Transform>("content.answer");
		}
	}

	private Image avatarMood
	{
		get
		{
			return AssertFind<Image>("content.avatar");
		}
	}

	private Button submitButton
	{
		get
		{
			return AssertFind<Button>("content.submit");
		}
	}

	/// <summary>
	/// Loaded in Open; each mood change picks a sprite from this array by name.
	/// </summary>
	private Sprite[] moodSprite;

	public void SetQuestion(int questionIndex)
	{
		Reset();
		UtilityGroup.ClearChildObject(answerGroup);
		Find<Text>("content.question").text = quizList[questionIndex].question;

		GameObject choicePrefab = Resources.Load<GameObject>("Prefab/Library/choice");

		for (int i = 0; i < quizList[questionIndex].choices.Count; i++)
		{
			// Blank choices get no button, but later choices keep their original number, so with
			// choice 2 blank the buttons read 1, 3, 4.
			if (quizList[questionIndex].choices[i] == string.Empty)
				continue;
			
			Transform choice = UtilityGroup.CreateObjectToParent(answerGroup, choicePrefab).transform;
			Button button = choice.GetComponent<Button>();
			choice.FindChild("button/num").GetComponent<TMPro.TextMeshProUGUI>().text = (i + 1).ToString();
			choice.FindChild("field").GetComponent<Text>().text = quizList[questionIndex].choices[i];
			// The object name carries the choice number, which ClickQuestion parses back.
			choice.name = (i + 1).ToString();

			// Each listener captures its own button variable, because the variable is declared
			// inside the loop.
			button.onClick.AddListener(() => ClickQuestion(button));
		}
		m_questionIndex = questionIndex;
	}

	public void ClickQuestion(Button b)
	{
		selectedChoice = int.Parse(b.name);
		UtilityGroup.HightLight(b, answerGroup);
	}

	public void Submit()
	{
		//choices are numbered from 1, so -1 means nothing selected
		if (selectedChoice > 0 && selectedChoice == quizList[m_questionIndex].answer)
		{
			// Only a correct answer moves forward; a wrong one leaves the button as Submit, so the
			// player can try again.
			if (m_questionIndex + 1 < quizList.Count)
			{
				//noti next question
				avatarMood.sprite = UtilityGroup.LoadSpriteFromMulti(moodSprite, "Like");
				submitButton.GetComponentInChildren<Text>().text = "CONTINUE";
				submitButton.onClick.RemoveAllListeners();
				submitButton.onClick.AddListener(() => Continue());
			}
			else
			{
				//end of quiz
				avatarMood.sprite = UtilityGroup.LoadSpriteFromMulti(moodSprite, "Loyal");
				Debug.Log("Finish");
			}
		}
		else
		{
			Debug.Log("Fail");
			avatarMood.sprite = UtilityGroup.LoadSpriteFromMulti(moodSprite, "Doubt");
		}
	}

	public void Continue()
	{
		SetQuestion(m_questionIndex + 1);
	}

	public void Open(int level)
	{
		moodSprite = Resources.LoadAll<Sprite>("UI/segment/mood");
		Find<Text>("head.title").text = "Level " + level;
		SetQuestion(0);
		UIUtility.Fade(group, 1f, 0.8f);
		group.blocksRaycasts = true;
		group.interactable = true;
	}
	public void Close()
	{
		UIUtility.Fade(group, 0, 0.8f);
		group.blocksRaycasts = false;
		group.interactable = false;
	}

	public void Reset()
	{
		// Clears the selection, so Submit treats the answer as wrong until a choice is clicked
		// again.
		selectedChoice = -1;
		avatarMood.sprite = UtilityGroup.LoadSpriteFromMulti(moodSprite, "Indifferent");
		submitButton.GetComponentInChildren<Text>().text = "SUBMIT";
		// Listeners are removed before adding, so Submit is not registered twice across questions.
		submitButton.onClick.RemoveAllListeners();
		submitButton.onClick.AddListener(() => Submit());
	}
}
