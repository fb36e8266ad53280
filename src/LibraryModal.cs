/*
 * Shows library reading pages for one topic and section in a web view, and swaps them with a quiz
 * panel built from rows of a CSV that Start loads. Start must run before the other methods,
 * because it creates the CSV reader and the WebContent wrapper they use. Opening the modal loads
 * section 1's content page. SetContent and SetCase load pages named from the topic and section,
 * while SetQuiz filters the CSV into questions and hands them to LibraryQuiz. OpenQuiz switches
 * between the two views: it hides one, shows the other and retargets the close button's
 * notification.
 */
using System.Collections.Generic;
using thelab.core;
using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;
using Utility;
using village.utility;

public class LibraryModal : Modal
{
	public UniWebView _webview;

	public Topic m_topic;

	public Tabs m_tab;

	public int m_section;

	public WebContent m_webcontent;

	public CSVFile quizCSV;

	public enum Topic
	{
		Demand,
		Supply,
		Monopoly,
		PerfectComp,
		Oligopoly,
	}

	public enum Tabs
	{
		Case,
		Quiz
	}

	public LibraryQuiz libraryQuiz
	{
		get
		{
			return GetComponentInChildren<LibraryQuiz>();
		}
	}

	private Transform actionPanel
	{
		get
		{
			return AssertFind<Transform>("actionPanel");
		}
	}

	public void Start()
	{
		// The CSV is parsed once here, and GetAvailQuiz rescans every row on each call.
		quizCSV = new CSVFile(Resources.Load<TextAsset>("Database/magitech-db - quiz") .text);
		m_webcontent = new WebContent(_webview);
	}

	public void SetTab()
	{
	}

	public void SetContent(int sectionNum)
	{
		// Format "g" gives the enum member's name, so Topic.Supply with section 2 loads
		// "Supply_content_2".
		string filename = m_topic.ToString("g") + "_content_" + sectionNum;
		m_section = sectionNum;
		m_webcontent.Load(filename);
		// Loading content also closes any open quiz and shows the web view again.
		OpenQuiz(false);
	}

	public void SetQuiz(int sectionNum)
	{
		m_section = sectionNum;
		List<LibraryQuiz.Quiz> quiz = GetAvailQuiz();
		// With no matching rows nothing changes: the quiz stays closed and the current page stays
		// up, though m_section already holds the new value.
		if (quiz.Count > 0)
		{
			libraryQuiz.quizList = quiz;
			OpenQuiz(true);
		}
	}

	public void SetCase()
	{
		// Uses the section last set by SetContent or SetQuiz, so for Demand after SetContent(3) it
		// loads "Demand_case_3".
		string filename = m_topic.ToString("g") + "_case_" + m_section;
		m_webcontent.Load(filename);
		OpenQuiz(false);
	}

	public List<LibraryQuiz.Quiz> GetAvailQuiz()
	{
		List<LibraryQuiz.Quiz> list = new List<LibraryQuiz.Quiz>();
		for (int i = 0; i < quizCSV.length; i++)
		{
			string chapter = quizCSV.Get<string>(i, "Chapter", string.Empty);
			int quiz = quizCSV.Get<int>(i, "Quiz", 0);
			// A row is kept only when its Chapter text equals the topic's enum name exactly and
			// its Quiz number equals the section; missing cells fall back to an empty string and
			// 0.
			if (chapter == m_topic.ToString("g") && quiz == m_section)
			{
				var quizAsset = new LibraryQuiz.Quiz();
				// All four choice cells are copied even when blank; LibraryQuiz skips the empty
				// ones when it builds buttons, but keeps their 1-based numbers.
				List<string> choices = new List<string> {		
					quizCSV.Get<string>(i, "Choice 1", string.Empty),
					quizCSV.Get<string>(i, "Choice 2", string.Empty),
					quizCSV.Get<string>(i, "Choice 3", string.Empty),
					quizCSV.Get<string>(i, "Choice 4", string.Empty)
				};

				quizAsset.choices = choices;
				// LibraryQuiz compares this value with the 1-based number of the picked choice.
				quizAsset.answer = quizCSV.Get<int>(i, "Answer", 0);
				quizAsset.question = quizCSV.Get<string>(i, "Question", string.Empty);
				list.Add(quizAsset);
			}
		}
		return list;
	}

	public void OpenQuiz(bool b)
	{
		if (b)
		{
			libraryQuiz.Open(m_section);
			// While the quiz is shown, the close button posts a quiz-end notification instead of
			// closing the modal.
			AssertFind<ButtonView>("actionPanel.close").notification = "library.quiz.end";
			m_webcontent.Close();
		}
		else
		{
			libraryQuiz.Close();
			AssertFind<ButtonView>("actionPanel.close").notification = "modal.close";
			m_webcontent.Show();
		}
	}

	public override void Open()
	{
		base.Open();
		RectTransform mainPanel = Find<RectTransform>("mainPanel");
		SetContent(1);
	}

	public override void Close()
	{
		base.Close();
		m_webcontent.Close();
	}

	public class WebContent
	{
		private UniWebView _webview;

		int space;

		bool closed;

		public WebContent(UniWebView p_webview)
		{
			_webview = p_webview;
			_webview.OnLoadComplete += OnLoadComplete;
			_webview.OnReceivedMessage += OnReceivedMessage;
			// Side insets are 11% of screen width, e.g. 118 pixels on a 1080-wide screen (1080 ×
			// 0.11 = 118.8, truncated by the cast).
			space = (int)(Screen.width * 0.11f);
			_webview.insets = new UniWebViewEdgeInsets(0, space, 0, space);
		}

		public void Load(string fileName)
		{
			// Pages are read from the Android asset folder, so fileName must match an HTML file
			// there, without its extension.
			_webview.url = "file:///android_asset/library/" + fileName + ".html";
			_webview.Load();
		}

        public void Close()
        {
            // The flag stops OnLoadComplete from showing again a page that finishes loading after
            // it was hidden.
            closed = true;
            _webview.Hide(false, UniWebViewTransitionEdge.None, 0f, () => { });
        }

        public void Show()
        {
            closed = false;
            _webview.Show(false, UniWebViewTransitionEdge.None, 0.4f);
        }
        
		/// <summary>
		/// The page is shown after it finishes loading, whether or not loading succeeded, unless
		/// it was closed (for the quiz, or with the modal) in the meantime.
		/// </summary>
		protected void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
		{
			if (!closed)
				_webview.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
		}

		protected void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
		{
		}
	}
}
