/*
 * Turns a two-finger pinch into zoom notifications on every frame, with a five percent dead zone
 * around an unchanged scale.
 */
using UnityEngine;

public class InputPinch : thelab.mvc.View<MagiTech>
{

	// Use this for initialization
  void Start()
  {
    Input.simulateMouseWithTouches = true;
  }

	// Update is called once per frame
  void Update()
  {

    // A scale of 0.9 notifies ZoomOut, while 1.02 sends nothing. A notification goes out on each
    // frame the scale stays outside the band.
    if (Lean.LeanTouch.PinchScale < 0.95)
    {
      Notify(N.Game.ZoomOut);
    }
    else if (Lean.LeanTouch.PinchScale > 1.05)
    {
      Notify(N.Game.ZoomIn);
    }
    

  }
}
