/*
 * Reads mouse state each frame. A press stores the press position and the camera offset at that
 * moment; a release posts "input.click", and two presses within 0.3 s post "input.double-click".
 * The map properties turn screen positions into world points with y set to 0.
 */
using UnityEngine;
using System;
using thelab.mvc;
public class InputView : View<MagiTech>
{
	[Serializable]
	public class Mouse
	{
		public Vector3 downPosition;
		public bool down
		{
			get{ return Input.GetKey(KeyCode.Mouse0);}
		}
		public Vector3 position
		{
			get{ return Input.mousePosition;}
		}
		public Vector3 relative
		{
			get
			{
				Vector3 pos =  position;
				// At (960,540) on a 1920x1080 screen, this gives (0.5,0.5).
				return new Vector3(pos.x/Screen.width, pos.y/Screen.height, pos.z);
			}
		}
		public Vector3 drag
		{
			// Drag is zero whenever the button is not held.
			get{ return down ? position - downPosition : Vector3.zero;}
		}
		public bool isDrag
		{
			get
			{ 
				bool flag = false;
				if(Mathf.Abs(drag.x) > 0.001f)
					flag = true;
				if(Mathf.Abs(drag.y) > 0.001f)
					flag = true;
				return flag;
			}
		}
		public float wheel
		{
			get
			{
				return Input.GetAxis("Mouse ScrollWheel");
			}
		}
		public float wheelRelative
		{
			get
			{
				// Gives the wheel direction as -1, 0 or 1, with movement of 0.001 or less counted
				// as 0.
				float v = Mathf.Abs(wheel);
				if(v <= 0.001f)
					return 0;
				else if(wheel < 0)
					return -1;
				return 1;
			}
		}
		public bool isWheel
		{
			get{return Mathf.Abs(wheel) > 0.001f;}
		}
	}
	public Mouse mouse;
	/// <summary>
	/// Captured at press time so that later drags can be measured against where the camera was.
	/// </summary>
	public Vector3 cameraMouseDownOffset;
	public Vector3 mapMouseDownPosition
	{
		get
		{
			Vector3 pos = app.view.game.camera.camera.ScreenToWorldPoint(mouse.downPosition);
			// y is set to 0 to flatten the point onto the map plane.
			pos.y = 0;
			return pos;
		}
	}
	public Vector3 mapMousePosition
	{
		get
		{
			Vector3 pos = app.view.game.camera.camera.ScreenToWorldPoint(mouse.position);
			pos.y = 0;
			return pos;
		}
	}
	public Vector3 mapMouseDrag
	{
		get{ return mouse.down ? mapMousePosition - mapMouseDownPosition : Vector3.zero;}
	}
	void Awake()
	{
		m_down_count = 0;
		m_down_time = Time.time;
	}

	private float m_down_time;
	private int m_down_count;

	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Mouse0))
		{
			// This runs before the double-click counting below, so the press position is already
			// set for this frame.
			mouse.downPosition = Input.mousePosition;
			cameraMouseDownOffset = app.view.game.camera.offset;
		}
		if(Input.GetKeyUp(KeyCode.Mouse0))
		{
			Notify("input.click");
		}
		// Presses are counted in pairs. Presses at 1.00 and 1.25 s give a double-click; presses at
		// 1.00 and 1.40 s give none, and the slow second press starts the next pair.
		if(Input.GetKeyDown(KeyCode.Mouse0))
		{
			m_down_count++;
			if(m_down_count == 1)
			{
				m_down_time = Time.time;
			}
			else if(m_down_count >= 2)
			{
				float d = Time.time - m_down_time;
				if(d <= 0.3f)
				{
					Notify("input.double-click");
				}
				m_down_time = Time.time;
				// After a double-click the count restarts at 0. A slow second press counts as the
				// first press of the next pair.
				m_down_count = d <= 0.3f ? 0 : 1;
			}
		}
	}

	/// <summary>
	/// While playing, draws a red sphere at the press point while the button is held and a green
	/// one at the cursor.
	/// </summary>
	void OnDrawGizmos()
	{
		if(!Application.isPlaying)
			return;
		if(mouse.down)
		{
			Vector3 pos = mapMouseDownPosition;
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(pos, 0.05f);
		}
		Vector3 mousePos = mapMousePosition;
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(mousePos, 0.05f);
	}

}
