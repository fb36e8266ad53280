/*
 * Plays the click sound for any ButtonView notification whose event name contains "@click", unless
 * that button has its click sound turned off; a getter exposes the game controller.
 */
using UnityEngine;
using thelab.mvc;
using thelab.toplist;
using proto;
using DG.Tweening;

public class MTController : Controller<MagiTech> {
   public MTController() {
   }

   public GameController game { get { return Assert<GameController>("game"); } }

   public override void OnNotification(string p_event, Object p_target, params object[] p_data) {
      if(p_target is ButtonView) {
         ButtonView btn = (ButtonView)p_target;
         if(p_event.IndexOf("@click") >= 0 && !btn.clickSoundOff) { app.view.audio.Play(GameAudioType.Click); }
      }
   }
}
