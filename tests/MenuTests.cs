// Settings, library and quiz, story; then the rules they rest on.
using Boot;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Resolves the settings frame from its scene path each time it is read.
	/// </summary>
	static SettingsFrame Settings { get { return Scenes.Resolve("view.ui.frame.setting").GetComponent<SettingsFrame>(); } }
	/// <summary>
	/// Label text of the sound button, which reads On or Off.
	/// </summary>
	static string SoundLabel { get { return Settings.soundButton.GetComponentInChildren<Text>().text; } }
	/// <summary>
	/// Toggles sound by calling the frame's handler with the button itself as argument.
	/// </summary>
	const string Sound = "call view.ui.frame.setting SettingsFrame.SoundHandler view.ui.frame.setting.soundButton";
	/// <summary>
	/// Prefix for calls on LibraryQuiz; tests append the method name and its argument.
	/// </summary>
	const string Quiz = "call view.ui.modal.library.quiz LibraryQuiz.";

	/// <summary>
	/// The quiz's mood is read from the name of the avatar sprite.
	/// </summary>
	static string Mood(LibraryQuiz p_quiz) { return p_quiz.Find<Image>("content.avatar").sprite.name; }

	[Fact]
	public void SettingsSoundAndLanguageAreKeptAcrossARestart()
	{
		var app = Game.Start("menu");
		// Opens settings, turns sound off and switches the language to English.
		Game.Run("wait 1", "click view.ui.frame frame.setting", Sound, "call view.ui.frame.setting SettingsFrame.ChangeLanguage en");
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal("Off", SoundLabel);
		Assert.Equal("Confirm", app.model.lang.GetTextValue("bt.confirm"));

		// A new start on the same saved data.
		string prefs = Host.PrefsPath;
		// Volume is set back to 1 first, so a 0 read after the restart can only come from the
		// saved preferences.
		AudioListener.volume = 1;
		// Reset clears the host, so the prefs path is kept and restored to load the same saved
		// data into the new menu scene.
		Host.Reset();
		Host.PrefsPath = prefs;
		Scenes.Install();
		Host.BuildScene("menu");
		Host.Tick();
		app = Game.Run("wait 1");
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal("Off", SoundLabel);
		Assert.Equal("Confirm", app.model.lang.GetTextValue("bt.confirm"));
		Game.Run(Sound);
		Assert.Equal(1f, AudioListener.volume);
		Assert.Equal("On", SoundLabel);
		// The -1 default shows that the key was actually written rather than missing.
		Assert.Equal(1f, PlayerPrefs.GetFloat("SoundVolume", -1));
	}

	[Fact]
	public void LibraryReadsATopicsPagesAndAnswersItsQuiz()
	{
		var app = Game.Start("menu");
		Game.Run("wait 1", "click view.ui.frame frame.library",
			"call view.ui.frame.library LibraryFrame.OpenLibModal view.ui.frame.library.topics.Supply", "wait 1");
		var library = app.view.ui.modal.GetModal<LibraryModal>();
		Assert.Same(library, app.view.ui.modal.current);
		// The Supply topic opens on its first content page.
		Assert.EndsWith("/library/Supply_content_1.html", library._webview.url);
		Assert.Contains("sellers offer", library._webview.content);
		// SetCase swaps the page for the topic's first case and keeps the web view shown.
		Game.Run("call view.ui.modal.library LibraryModal.SetCase", "wait 1");
		Assert.EndsWith("/library/Supply_case_1.html", library._webview.url);
		Assert.NotNull(library._webview.content);
		Assert.True(library._webview.visible);

		// Opens quiz 1, picks answer 2 and submits; the mood becomes Loyal and the web view is
		// hidden behind the quiz.
		Game.Run("call view.ui.modal.library LibraryModal.SetQuiz 1", Quiz + "ClickQuestion view.ui.modal.library.quiz.content.answer.2", Quiz + "Submit");
		Assert.Equal("A higher price usually makes sellers offer", library.libraryQuiz.Find<Text>("content.question").text);
		Assert.Equal("Loyal", Mood(library.libraryQuiz));
		Assert.False(library._webview.visible);

		// The close button first leaves the quiz, then closes the modal.
		Game.Run("click view.ui.modal.library.actionPanel.close", "wait 1");
		Assert.Equal(0f, library.libraryQuiz.GetComponent<CanvasGroup>().alpha);
		Assert.True(library._webview.visible);
		// The second press closes the modal and hides the web view as well.
		Game.Run("click view.ui.modal.library.actionPanel.close", "wait 1");
		Assert.Null(app.view.ui.modal.current);
		Assert.False(library._webview.visible);
	}

	[Fact]
	public void StoryFadesInFourPagesClosesAfterTheLastAndStartsOverOnReopen()
	{
		var app = Game.Start("game_zh-tw");
		var story = app.view.ui.modal.GetModal<StoryModal>();
		// Reads a page's CanvasGroup alpha by its index under pages.
		System.Func<int, float> alpha = p => story.Find<CanvasGroup>("pages." + p).alpha;
		Game.Run("wait 1", "click view.ui.hud.story modal.story", "wait 1.5");
		Assert.Same(story, app.view.ui.modal.current);
		// Right after opening, only page 0 has faded in.
		Assert.Equal(new[] { 1f, 0f, 0f, 0f }, new[] { alpha(0), alpha(1), alpha(2), alpha(3) });
		for (int i = 0; i < 3; i++)
			Game.Run("call view.ui.modal.story StoryModal.Next", "wait 1.5");
		Assert.Equal(new[] { 1f, 1f, 1f, 1f }, new[] { alpha(0), alpha(1), alpha(2), alpha(3) });
		// A fourth Next, past the last page, closes the modal and fades its group out.
		Game.Run("call view.ui.modal.story StoryModal.Next", "wait 1");
		Assert.DoesNotContain(story, app.view.ui.modal.opened);
		Assert.Equal(0f, story.group.alpha);

		Game.Run("click view.ui.hud.story modal.story", "wait 1.5");
		// Reopening starts again from page 0 alone.
		Assert.Equal(new[] { 1f, 0f, 0f, 0f }, new[] { alpha(0), alpha(1), alpha(2), alpha(3) });
	}

	/// <summary>
	/// The Supply topic has no quiz rows for section 2.
	/// </summary>
	[Theory]
	[InlineData("Supply", 2, 0)]
	public void QuizRowsAreThoseOfTheTopicAndSection(string p_topic, int p_section, int p_rows)
	{
		var app = Game.Start("menu");
		Game.Run("wait 1", "call view.ui.frame.library LibraryFrame.OpenLibModal view.ui.frame.library.topics." + p_topic,
			"call view.ui.modal.library LibraryModal.SetQuiz " + p_section);
		var library = app.view.ui.modal.GetModal<LibraryModal>();
		// The rows that GetAvailQuiz returns for the open topic and section.
		var rows = library.GetAvailQuiz();
		Assert.Equal(p_rows, rows.Count);
		// A section without rows leaves the pages shown.
		Assert.Equal(p_rows > 0, !library._webview.visible);
	}

	[Fact]
	public void SubmitChecksTheChosenAnswerAndContinuesOnlyAfterARightOne()
	{
		var app = Game.Start("menu");
		Game.Run("wait 1", "call view.ui.frame.library LibraryFrame.OpenLibModal view.ui.frame.library.topics.Demand",
			"call view.ui.modal.library LibraryModal.SetQuiz 1");
		var quiz = app.view.ui.modal.GetModal<LibraryModal>().libraryQuiz;
		var submit = quiz.Find<Button>("content.submit");
		// A fresh quiz shows Indifferent.
		Assert.Equal("Indifferent", Mood(quiz));
		// Submitting with no answer chosen gives Doubt.
		submit.onClick.Invoke();
		Assert.Equal("Doubt", Mood(quiz));
		Game.Run(Quiz + "ClickQuestion view.ui.modal.library.quiz.content.answer.1", Quiz + "Submit");
		// Answer 1 is wrong: the mood stays Doubt and the button still reads SUBMIT.
		Assert.Equal("Doubt", Mood(quiz));
		Assert.Equal("SUBMIT", submit.GetComponentInChildren<Text>().text);

		Game.Run(Quiz + "ClickQuestion view.ui.modal.library.quiz.content.answer.2", Quiz + "Submit");
		Assert.Equal("Like", Mood(quiz));
		// A right answer turns the button into CONTINUE, and the next press loads the next
		// question instead of submitting.
		Assert.Equal("CONTINUE", submit.GetComponentInChildren<Text>().text);
		submit.onClick.Invoke();
		Assert.Equal("Which of these shifts the whole demand curve?", quiz.Find<Text>("content.question").text);
		Assert.Equal("SUBMIT", submit.GetComponentInChildren<Text>().text);

		// The last question: a right answer ends the quiz; Reset clears the choice.
		Game.Run(Quiz + "ClickQuestion view.ui.modal.library.quiz.content.answer.2", Quiz + "Submit");
		Assert.Equal("Loyal", Mood(quiz));
		// On the last question a right answer offers no CONTINUE.
		Assert.Equal("SUBMIT", submit.GetComponentInChildren<Text>().text);
		Game.Run(Quiz + "Reset");
		Assert.Equal("Indifferent", Mood(quiz));
		submit.onClick.Invoke();
		// Reset also cleared the chosen answer, so submitting now counts as no answer.
		Assert.Equal("Doubt", Mood(quiz));
	}

	[Fact]
	public void AFrameOpenedAgainClosesAndAnotherTakesItsPlace()
	{
		var app = Game.Start("menu");
		var frames = app.view.ui.frame;
		Game.Run("wait 1", "click view.ui.frame frame.setting", "wait 1");
		Assert.Equal(FrameType.Setting, frames.current.type);
		// An open settings frame sits at x 50.
		Assert.Equal(50f, Settings.rec.anchoredPosition.x);
		Game.Run("click view.ui.frame frame.setting", "wait 1");
		Assert.Null(frames.current);
		// Clicking the open frame's button again closes it and moves it to x 2000.
		Assert.Equal(2000f, Settings.rec.anchoredPosition.x);

		// Opening Library while Settings is open hides Settings and makes Library current.
		Game.Run("click view.ui.frame frame.setting", "click view.ui.frame frame.library", "wait 1");
		Assert.Equal(FrameType.Library, frames.current.type);
		Assert.Equal(0f, Settings.group.alpha);
		// The close button hides whichever frame is current.
		Game.Run("click view.ui.frame frame.close", "wait 1");
		Assert.Null(frames.current);
		Assert.Equal(0f, frames.GetFrame(FrameType.Library).group.alpha);
	}

	[Fact]
	public void ResetWipesTheSavedDataOnlyOnConfirm()
	{
		Game.Start("menu");
		// Toggles sound and sets the language so both keys exist, then asks for a reset.
		Game.Run("wait 1", Sound, "call view.ui.frame.setting SettingsFrame.ChangeLanguage zh-TW", "call view.ui.frame.setting SettingsFrame.Reset");
		// The second button declines, and the keys survive.
		Game.Run("call view.ui.modal.dialog DialogModal.OnButtonClick view.ui.modal.dialog.content.buttons.1");
		Assert.True(PlayerPrefs.HasKey("SoundVolume"));
		Assert.Equal("zh-TW", PlayerPrefs.GetString("lang"));

		Game.Run("call view.ui.frame.setting SettingsFrame.Reset",
			"call view.ui.modal.dialog DialogModal.OnButtonClick view.ui.modal.dialog.content.buttons.0");
		Assert.False(PlayerPrefs.HasKey("SoundVolume"));
		Assert.False(PlayerPrefs.HasKey("lang"));
	}
}
