// Stand-in for Unity's engine API (headless): Input, Screen, Camera, Debug, Gizmos, Application,
// AudioListener, Animator, CanvasGroup, ParticleSystem, Sprite, SystemInfo and the scene manager.
using System;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325 }

	/// <summary>Mouse and keys as the start's input commands set them (Host.mousePosition, SetMouseButton, scroll).</summary>
	public static class Input
	{
		internal static Vector3 s_mouse;
		internal static float s_scroll;
		static readonly bool[] s_held = new bool[3], s_down = new bool[3], s_up = new bool[3], s_nextDown = new bool[3], s_nextUp = new bool[3];

		public static Vector3 mousePosition { get { return s_mouse; } }
		public static bool simulateMouseWithTouches { get; set; }
		public static bool GetMouseButtonDown(int button) { return s_down[button]; }
		public static bool GetKey(KeyCode key) { int b = Button(key); return b >= 0 && s_held[b]; }
		public static bool GetKeyDown(KeyCode key) { int b = Button(key); return b >= 0 && s_down[b]; }
		public static bool GetKeyUp(KeyCode key) { int b = Button(key); return b >= 0 && s_up[b]; }
		public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? s_scroll : 0f; }

		static int Button(KeyCode key) { int b = key - KeyCode.Mouse0; return b >= 0 && b < 3 ? b : -1; }

		internal static void Set(int button, bool down)
		{
			if (s_held[button] == down) return;
			s_held[button] = down;
			if (down) s_nextDown[button] = true; else s_nextUp[button] = true;
		}

		/// <summary>Presses and releases show during the one frame after they were set (frame start), and no more after it (frame end).</summary>
		internal static void NextFrame(bool start)
		{
			for (int i = 0; i < 3; i++)
			{
				s_down[i] = start && s_nextDown[i]; s_up[i] = start && s_nextUp[i];
				if (start) s_nextDown[i] = s_nextUp[i] = false;
			}
		}

		internal static void Reset()
		{
			NextFrame(true); NextFrame(false);
			Array.Clear(s_held, 0, 3);
			s_mouse = Vector3.zero; s_scroll = 0;
		}
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	/// <summary>An orthographic camera: screen pixels map to world units around the camera's position.</summary>
	public class Camera : Behaviour
	{
		[SerializeField] float m_size = 5f;
		public float orthographicSize { get { return m_size; } set { m_size = value; } }

		public static Camera main
		{
			get
			{
				foreach (GameObject g in Host.Objects())
					foreach (Component c in g.m_components)
						if (c is Camera && ((Camera)c).isActiveAndEnabled) return (Camera)c;
				return null;
			}
		}

		float Scale { get { return 2f * m_size / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * Scale, c.y + (p.y - Screen.height / 2f) * Scale, p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / Scale + Screen.width / 2f, (p.y - c.y) / Scale + Screen.height / 2f, p.z);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class Animator : Behaviour
	{
		public void SetTrigger(string name) { }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool blocksRaycasts = true, interactable = true;
	}

	public class ParticleSystem : Component
	{
		public void Play() { }
	}

	public class Sprite : Object { }

	public static class SystemInfo
	{
		/// <summary>Derived from the machine and user name, so it stays the same across runs.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>At the end of the frame: the root objects not kept are destroyed and Host.sceneBuilder builds the scene.</summary>
		public static void LoadScene(string sceneName) { Host.s_pendingScene = sceneName; }
	}
}

namespace UnityEngine.AI { }
namespace UnityEngine.Analytics { }
namespace UnityEngine.Rendering { }
