/*
 * Drives an orthographic camera from a normalized zoom and a local offset, keeping the offset
 * inside a rectangle whose bounds are interpolated by that zoom. The zoom and offset setters both
 * end in Validate, so every change made through them is clamped to the area for the current zoom.
 */
using UnityEngine;
using thelab.mvc;

public class GameCamera : MonoBehaviour {

	[System.Serializable]
	public struct Limit {
		public float min;
		public float max;
		public Limit(float p_min = 0, float p_max = 0) {
			min = p_min;
			max = p_max;
		}
		public static Limit Lerp(Limit a, Limit b, float r) {
			return new Limit() {
				min = Mathf.Lerp(a.min, b.min, r),
				max = Mathf.Lerp(a.max, b.max, r)
			};
		}
	}

	[System.Serializable]
	public struct Limit2 {
		public Vector2 min;
		public Vector2 max;
		public Limit2(Vector2 p_min, Vector2 p_max) {
			min = p_min;
			max = p_max;
		}
		public static Limit2 Lerp(Limit2 a, Limit2 b, float r) {
			return new Limit2() {
				min = Vector2.Lerp(a.min, b.min, r),
				max = Vector2.Lerp(a.max, b.max, r)
			};
		}		
	}

	public Limit limitZoom;
	public Limit2 limitMinArea;
	public Limit2 limitMaxArea;

	private float m_zoom;
	public float zoom {
		get {
			return m_zoom;
		}
		set {
			m_zoom = Mathf.Clamp01(value);
			// Zoom is inverted, so zoom 1 gives the smallest size, which is the closest view. For
			// example, with limits 5 and 20, zoom 0.25 gives Lerp(5, 20, 0.75) = 16.25.
			camera.orthographicSize = Mathf.Lerp(limitZoom.min, limitZoom.max, 1.0f - m_zoom);
			Validate();
		}
	}

	public Vector3 offset {
		get {
			return camera.transform.localPosition;
		}
		set {
			camera.transform.localPosition = value;
			Validate();
		}
	}
	
	private Camera m_camera;
	public new Camera camera {
		get {
			return m_camera ? m_camera : m_camera = GetComponent<Camera>();
		}
	}

	public void Focus(Vector3 p_target, float p_zoom) {
		var t_offset = offset;
		t_offset.x = p_target.x;
		t_offset.y = p_target.z;
		// Zoom is set before the offset so that the final clamp uses the area for the new zoom.
		// The target's world z becomes the camera's local y.
		zoom = p_zoom;
		offset = t_offset;
	}

	private void Validate() {
		var t_limit = Limit2.Lerp(limitMinArea, limitMaxArea, zoom);
		var t_offset = offset;
		t_offset.x = Mathf.Clamp(t_offset.x, t_limit.min.x, t_limit.max.x);
		t_offset.y = Mathf.Clamp(t_offset.y, t_limit.min.y, t_limit.max.y);
		camera.transform.localPosition = t_offset;
	}
}
