// Stand-in for Lean Touch's Lean.LeanTouch: the pinch scale of the current touches, 1 when there is
// no pinch. The host sets it when it simulates a pinch.
using UnityEngine;

namespace Lean
{
	public class LeanTouch : MonoBehaviour
	{
		public static float PinchScale { get; set; } = 1f;
	}
}
