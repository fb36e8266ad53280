/*
 * Drives the splash scene: loading it shows the splash and sends "splash.load.complete", whose
 * handler hides the splash and loads the menu.
 */
using UnityEngine;
using System;

using thelab.mvc;
using SmartLocalization;
using Utility;

public class SplashController:Controller<MagiTech> {
	public SplashController() {
	}

	public override void OnNotification(string p_event, UnityEngine.Object p_target, params object[] p_data) {
		switch (p_event) {
		case "scene.load":
			Log ("scene loaded!");
			app.view.game.singletonView.Load();
			app.view.ui.splash.Show(1);
			app.Notify(5, "splash.load.complete");
			break;

		case "splash.load.complete":
			// Hide returns a duration, and the menu loads one second after it: 0.5 gives 1.5
			// seconds.
			float timeout = app.view.ui.splash.Hide(0);
			GameSingletonView.SimpleCoroutine(()=>{
				app.SceneLoad("menu");
			}, timeout+1);
			break;
		}
	}
}
