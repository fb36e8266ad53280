/*
 * Turns clicks into callbacks: a click within delay of the last single tap adds to the count, and
 * reaching numberOfTap fires OnSetTapAction; any other click fires OnSingleTapAction.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Gesture {
	public class Tap : MonoBehaviour, IPointerClickHandler
	{
		public int numberOfTap;
		public float delay;
		private float time;
		private int currentTap;

		public delegate void TapEvent();

		public TapEvent OnSetTapAction;
		public TapEvent OnSingleTapAction;

		public void OnPointerClick(PointerEventData eventData)
		{
			// A slow tap starts the count again.
			if (Time.time - time >= delay)
				currentTap = 0;
			currentTap++;

			if (Time.time - time < delay && currentTap >= numberOfTap) {

				currentTap = 0;
		        OnSetTapAction ();

			}
		    else
		    {
		        // Only single taps move the timing base.
		        time = Time.time;

		        OnSingleTapAction();
		    }
		}
	}
}
