// Stand-in for UniWebView 2's web view: nothing is shown. Load() reads the page file of the url
// (file:///android_asset/library/X.html is Resources "library/X", src/Resources/library/X.html),
// keeps its text in `content` and raises OnLoadComplete on the next frame, with an error when the
// file is missing. Show/Hide keep a visible flag.
using System;
using UnityEngine;

public enum UniWebViewTransitionEdge { None }

public class UniWebViewEdgeInsets
{
	public int top, left, bottom, right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop; left = aLeft; bottom = aBottom; right = aRight;
	}
}

public struct UniWebViewMessage
{
}

public class UniWebView : MonoBehaviour
{
	const string AssetPrefix = "file:///android_asset/";

	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);

	public event LoadCompleteDelegate OnLoadComplete;
	public event Action<UniWebView, UniWebViewMessage> OnReceivedMessage;

	public string url { get; set; }
	public UniWebViewEdgeInsets insets { get; set; }
	/// <summary>The text of the last page loaded, null when it could not be read.</summary>
	public string content { get; private set; }
	public bool visible { get; private set; }

	public void Load()
	{
		string page = url ?? "";
		TextAsset asset = null;
		if (page.StartsWith(AssetPrefix))
		{
			string path = page.Substring(AssetPrefix.Length);
			int dot = path.LastIndexOf('.');
			if (dot > path.LastIndexOf('/')) path = path.Substring(0, dot);
			asset = Resources.Load<TextAsset>(path);
		}
		content = asset != null ? asset.text : null;
		bool success = asset != null;
		string error = success ? null : "Cannot load " + page;
		Host.Post(() => { if (OnLoadComplete != null) OnLoadComplete(this, success, error); });
	}

	public void Show(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
	{
		visible = true;
		if (finishAction != null) finishAction();
	}

	public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
	{
		visible = false;
		if (finishAction != null) finishAction();
	}
}
