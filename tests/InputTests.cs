/*
 * Sends mouse, pinch, tap, camera and context input through Host and Game.Run, then checks the
 * notifications and values that result. Heard is a controller that records the name of every
 * notification it receives, and Listen attaches it to the app's controller object. DoubleClicks
 * times raw button presses with Host.Tick, so that the double-click window can be tested at exact
 * gaps.
 */
using System.Collections.Generic;
using System.Linq;
using thelab.mvc;
using UnityEngine;
using Xunit;

public class InputTests
{
	class Heard : Controller
	{
		public List<string> events = new List<string>();
		/// <summary>
		/// Keeps only the event name; the target and data are dropped.
		/// </summary>
		public override void OnNotification(string p_event, Object p_target, params object[] p_data) { events.Add(p_event); }
	}

	static Heard Listen(MagiTech p_app)
	{
		return p_app.controller.gameObject.AddComponent<Heard>();
	}

	[Fact]
	public void MouseAndPinchInTheGameSceneSendTheirNotifications()
	{
		var app = Game.Start("game_zh-tw");
		Heard heard = Listen(app);
		Game.Run("mouse 640 360 down", "mouse 640 360 up", "mouse 700 400 down", "mouse 700 400 up");
		// Two presses close in time give two clicks and one double-click; downPosition keeps the
		// last press.
		Assert.Equal(2, heard.events.Count(e => e == "input.click"));
		Assert.Equal(1, heard.events.Count(e => e == "input.double-click"));
		Assert.Equal(new Vector3(700, 400, 0), app.view.game.input.mouse.downPosition);

		Game.Run("pinch 1.3");
		// A pinch above 1 zooms in and here opens the Library modal; one below 1 zooms out and
		// closes it.
		Assert.Contains(N.Game.ZoomIn, heard.events);
		Assert.Equal(ModalType.Library, app.view.ui.modal.current.type);
		Game.Run("pinch 0.7");
		Assert.Contains(N.Game.ZoomOut, heard.events);
		Assert.Null(app.view.ui.modal.current);

		Game.Run("call view.game.camera GameCamera.Focus 100,0,-100 0");
		// Focusing at (100,0,-100) leaves the offset at (5,-5,0), not at the point itself.
		Assert.Equal(new Vector3(5, -5, 0), app.view.game.camera.offset);
	}

	/// <summary>Presses whose starts lie the given gaps apart; returns the double-clicks sent.</summary>
	static int DoubleClicks(params float[] p_gaps)
	{
		var app = Game.Start("game_zh-tw");
		Heard heard = Listen(app);
		// The appended gap of 1 adds a last press followed by a long pause; each press is down
		// 0.05 s and up for the rest of its gap, so the press starts lie exactly the gaps apart.
		foreach (float gap in p_gaps.Concat(new[] { 1f }))
		{
			Host.SetMouseButton(0, true);
			Host.Tick(0.05f);
			Host.SetMouseButton(0, false);
			Host.Tick(gap - 0.05f);
		}
		return heard.events.Count(e => e == "input.double-click");
	}

	/// <summary>
	/// Gaps {0.4,0.2} put presses at 0, 0.4, 0.6 and 1.6, pairing only 0.4 with 0.6; gaps {0.2,0.2}
	/// put them at 0, 0.2, 0.4 and 1.4, pairing 0 with 0.2 and leaving 0.4 alone.
	/// </summary>
	[Theory]
	[InlineData(new[] { 0.4f, 0.2f }, 1)]  // a slow second press starts the next pair
	[InlineData(new[] { 0.2f, 0.2f }, 1)]  // the press after a double-click starts a new pair
	public void DoubleClickNeedsTwoPressesWithinAThirdOfASecond(float[] p_gaps, int p_expected)
	{
		Assert.Equal(p_expected, DoubleClicks(p_gaps));
	}

	[Fact]
	public void CameraZoomAndOffsetStayWithinTheirLimits()
	{
		Host.Reset();
		var go = new GameObject("camera");
		Camera camera = go.AddComponent<Camera>();
		GameCamera game = go.AddComponent<GameCamera>();
		game.limitZoom = new GameCamera.Limit(5, 15);
		game.limitMinArea = new GameCamera.Limit2(new Vector2(-5, -5), new Vector2(5, 5));
		game.limitMaxArea = new GameCamera.Limit2(new Vector2(-20, -20), new Vector2(20, 20));

		game.zoom = 0.25f;
		// The sizes fit a linear run from 15 at zoom 0 to 5 at zoom 1: 15 − 0.25 × 10 = 12.5.
		Assert.Equal(12.5f, camera.orthographicSize);
		game.zoom = 2;
		// A zoom above 1 is clamped to 1.
		Assert.Equal(1, game.zoom);
		Assert.Equal(5, camera.orthographicSize);

		game.offset = new Vector3(100, -100, 0);
		// At zoom 1 the offset is clamped to the corner of the max area.
		Assert.Equal(new Vector3(20, -20, 0), game.offset);
		game.zoom = 0.5f;   // zooming out narrows the area and pulls the camera in
		// At zoom 0.5 the allowed area lies halfway between the min and max areas: 5 + 0.5 × 15 =
		// 12.5.
		Assert.Equal(new Vector3(12.5f, -12.5f, 0), game.offset);
	}

	[Fact]
	public void TapSetNeedsItsCountOfQuickTaps()
	{
		Host.Reset();
		var tap = new GameObject("tap").AddComponent<Gesture.Tap>();
		tap.numberOfTap = 3;
		tap.delay = 0.3f;
		string seen = "";
		tap.OnSingleTapAction = () => seen += "s";
		tap.OnSetTapAction = () => seen += "S";
		// Taps 1 to 3 come 0.1 apart and form a set, so the third fires S; taps 4 and 5 follow
		// 5-second pauses and fire s; taps 5 to 7 are quick again, so the seventh completes a new
		// set.
		foreach (float wait in new[] { 0.1f, 0.1f, 0.1f, 5f, 5f, 0.1f, 0.1f })
		{
			Host.Run(wait);
			tap.OnPointerClick(null);
		}
		// three quick taps make a set; a slow tap starts the count again
		Assert.Equal("ssSsssS", seen);
	}

	[Fact]
	public void ContextOpensAndItsCloseCullsUnlessReopened()
	{
		var app = Game.Start("game_zh-tw");
		Heard heard = Listen(app);
		ContextView view = app.view.ui.context;
		Context context = view.GetContext(ContextType.Extractor);
		context.Open(new Vector2(30, 40));
		Host.Tick();
		Assert.Same(context, view.current);
		Assert.Equal(new Vector2(30, 40), context.GetComponent<RectTransform>().anchoredPosition);
		Assert.Contains("context.open", heard.events);

		view.Close();
		Host.Tick();
		Assert.Null(view.current);
		Assert.Contains("context.close", heard.events);
		context.Open();   // reopened at the mouse before the close's cull
		Host.Run(0.5f);
		Assert.True(context.gameObject.activeSelf);
		// After a reopen the view stays at its open position.
		Assert.Equal(Vector2.zero, view.GetComponent<RectTransform>().anchoredPosition);

		view.Close();
		Host.Run(0.5f);
		Assert.False(context.gameObject.activeSelf);
		// Once the close has run its course, the context is deactivated and the view is moved to
		// (10000, 0).
		Assert.Equal(new Vector2(10000, 0), view.GetComponent<RectTransform>().anchoredPosition);
	}
}
