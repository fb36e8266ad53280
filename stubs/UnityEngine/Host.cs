// Stand-in for Unity's engine API (headless): the player loop. Host is the stand-in's own class (Unity has
// none): it runs frames on a simulated clock, holds the objects, and takes the start's input commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class Host
	{
		static string s_prefsPath;
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_routines = new List<Coroutine>();
		static readonly List<Object> s_doomed = new List<Object>();
		static readonly Queue<Action> s_posted = new Queue<Action>();
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
		internal static string s_pendingScene;
		internal static int building, frame;
		internal static double s_time, s_unscaled;
		internal static float s_delta, s_timeScale = 1f;

		public static string ResourcesRoot
		{
			get { return System.IO.Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		public static string PrefsPath
		{
			get { return s_prefsPath ?? Environment.GetEnvironmentVariable("MAGITECH_PREFS") ?? "magitech.prefs.json"; }
			set { s_prefsPath = value; PlayerPrefs.s_data = null; }
		}

		public static Action<string> sceneBuilder;

		/// <summary>The last exception that Guard caught (tests).</summary>
		public static Exception caught;

		/// <summary>Builds a scene with the sceneBuilder: objects made meanwhile are scene-held, and Awake runs once all are built.</summary>
		public static void BuildScene(string name)
		{
			building++;
			try { if (sceneBuilder != null) sceneBuilder(name); }
			finally { building--; }
			foreach (GameObject g in s_objects.ToArray())
				if ((object)g.m_transform.m_parent == null && g.activeInHierarchy) AwakeTree(g);
		}

		/// <summary>Marks a scene-held container whose children the code fills itself: no placeholders among them.</summary>
		public static void Strict(Transform t) { t.m_strict = true; }

		public static void Post(Action a) { lock (s_posted) s_posted.Enqueue(a); }

		public static Coroutine StartRoutine(IEnumerator r) { return Start(r, null); }

		public static void Run(float seconds, float dt = 0.1f)
		{
			double end = s_unscaled + seconds;
			while (s_unscaled < end - 1e-5) Tick((float)Math.Min(dt, end - s_unscaled));
		}

		public static void Tick(float dt = 0.1f)
		{
			frame++;
			s_unscaled += dt;
			s_delta = dt * s_timeScale;
			s_time += s_delta;
			Input.NextFrame(true);
			for (;;)
			{
				Action a;
				lock (s_posted) { if (s_posted.Count == 0) break; a = s_posted.Dequeue(); }
				Guard(a);
			}
			MonoBehaviour[] all = s_behaviours.ToArray();
			foreach (MonoBehaviour b in all)
				if (Live(b) && !b.m_started) { b.m_started = true; Call(b, "Start"); }
			foreach (MonoBehaviour b in all)
				if (Live(b) && b.m_started) Call(b, "Update");
			foreach (Coroutine c in s_routines.ToArray())
				if (!c.m_done && c.Ready) Guard(() => c.Step());
			s_routines.RemoveAll(c => c.m_done);
			EndFrame();
			Input.NextFrame(false);
			if (s_pendingScene != null)
			{
				string scene = s_pendingScene;
				s_pendingScene = null;
				foreach (GameObject g in s_objects.ToArray())
					if ((object)g.m_transform.m_parent == null && !g.m_keep && !g.m_prefab) Kill(g);
				StopDead();
				BuildScene(scene);
			}
		}

		/// <summary>Destroys every object and clears the clock (tests).</summary>
		public static void Reset()
		{
			foreach (GameObject g in s_objects.ToArray()) Kill(g);
			s_objects.Clear(); s_behaviours.Clear(); s_routines.Clear(); s_doomed.Clear();
			lock (s_posted) s_posted.Clear();
			s_pendingScene = null;
			Resources.s_loaded.Clear();
			frame = 0; s_time = s_unscaled = s_delta = 0; s_timeScale = 1f;
			Input.Reset();
		}

		// ---- input commands ----
		public static Vector3 mousePosition { get { return Input.s_mouse; } set { Input.s_mouse = value; } }
		public static float scroll { get { return Input.s_scroll; } set { Input.s_scroll = value; } }
		public static void SetMouseButton(int button, bool down) { Input.Set(button, down); }

		public static void PointerDown(GameObject g) { Send<IPointerDownHandler>(g, h => h.OnPointerDown(Event(null))); }
		public static void PointerUp(GameObject g) { Send<IPointerUpHandler>(g, h => h.OnPointerUp(Event(null))); }

		public static void PointerClick(GameObject g) { Send<IPointerClickHandler>(g, h => h.OnPointerClick(Event(null))); }

		public static void BeginDrag(GameObject g) { Send<IBeginDragHandler>(g, h => h.OnBeginDrag(Event(g))); }
		public static void EndDrag(GameObject g) { Send<IEndDragHandler>(g, h => h.OnEndDrag(Event(g))); }

		public static void Drag(GameObject g, Vector2 delta)
		{
			Input.s_mouse += (Vector3)delta;
			Send<IDragHandler>(g, h => { PointerEventData e = Event(g); e.delta = delta; h.OnDrag(e); });
		}

		public static void Drop(GameObject target, GameObject dragged)
		{
			Send<IDropHandler>(target, h => h.OnDrop(Event(dragged)));
		}

		static PointerEventData Event(GameObject dragged)
		{
			return new PointerEventData(EventSystem.current) { pointerDrag = dragged, position = Input.s_mouse };
		}

		/// <summary>Whether pointer events pass the object by: a CanvasGroup of it or an ancestor blocks no raycasts.</summary>
		public static bool TakesNoInput(GameObject g)
		{
			for (Transform t = g.m_transform; (object)t != null; t = t.m_parent)
				foreach (Component c in t.m_gameObject.m_components)
					if (c is CanvasGroup && !c.m_destroyed && !((CanvasGroup)c).blocksRaycasts) return true;
			return false;
		}

		static void Send<T>(GameObject g, Action<T> call)
		{
			if (TakesNoInput(g)) return;
			foreach (Component c in g.m_components.ToArray())
				if (c is T && !c.m_destroyed && (!(c is Behaviour) || ((Behaviour)c).enabled)) call((T)(object)c);
		}

		// ---- internals used by the other stand-in classes ----
		internal static void Register(GameObject g) { s_objects.Add(g); }
		internal static void Register(MonoBehaviour b) { s_behaviours.Add(b); }
		internal static IEnumerable<GameObject> Objects() { return s_objects.ToArray(); }

		static bool Live(MonoBehaviour b) { return !b.m_destroyed && b.enabled && b.m_awoken && b.m_gameObject.activeInHierarchy; }

		internal static Coroutine Start(IEnumerator routine, MonoBehaviour owner)
		{
			Coroutine c = new Coroutine { m_owner = owner };
			c.m_stack.Push(routine);
			s_routines.Add(c);
			Guard(() => c.Step());
			return c;
		}

		/// <summary>Stops the routines of destroyed behaviours and of deactivated objects, as Unity does.</summary>
		internal static void StopDead()
		{
			foreach (Coroutine c in s_routines)
				if ((object)c.m_owner != null && (c.m_owner.m_destroyed || !c.m_owner.m_gameObject.activeInHierarchy)) c.m_done = true;
		}

		/// <summary>Runs Awake of the not yet awoken behaviours of an active object tree (not while a scene is built).</summary>
		internal static void AwakeTree(GameObject g)
		{
			if (building > 0 || !g.activeInHierarchy) return;
			foreach (Component c in g.m_components.ToArray())
			{
				if (!c.m_awoken && g.placeholders) Fill(c);
				Awake(c);
			}
			foreach (Transform t in g.m_transform.m_children.ToArray())
				if (t.m_gameObject.m_active) AwakeTree(t.m_gameObject);
		}

		internal static void Awake(Component c)
		{
			if (c.m_awoken || c.m_destroyed) return;
			c.m_awoken = true;
			if (c is MonoBehaviour) Call(c, "Awake");
		}

		/// <summary>
		/// What loading a scene-held component gives its serialized fields left empty: empty lists and arrays,
		/// new data objects, and for engine/library references a blank placeholder child named after the field.
		/// </summary>
		static void Fill(Component c)
		{
			for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if (!Cloner.Serialized(f) || ft.IsValueType || ft == typeof(string) || f.GetValue(c) != null) continue;
					object v = null;
					if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
					else if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && IsStandIn(ft))
					{
						Transform child = c.transform.Child(f.Name) ?? c.transform.Placeholder(f.Name);
						v = ft == typeof(GameObject) ? (object)child.gameObject : child.gameObject.GetComponent(ft);
					}
					else if (!typeof(Object).IsAssignableFrom(ft)) v = Activator.CreateInstance(ft, true);
					if (v != null) f.SetValue(c, v);
				}
		}

		/// <summary>Calls an engine message (Awake, Start, Update...) declared on the component's class or its bases.</summary>
		internal static void Call(Component c, string message)
		{
			MethodInfo m;
			var key = (c.GetType(), message);
			if (!s_methods.TryGetValue(key, out m))
			{
				for (Type t = c.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				s_methods[key] = m;
			}
			if (m == null) return;
			Guard(() =>
			{
				object r = m.Invoke(c, null);
				if (r is IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine((IEnumerator)r);
			});
		}

		/// <summary>Runs game code as Unity's loop does: an exception is logged and the loop goes on.</summary>
		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e)
			{
				if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Console.Error.WriteLine(e);
				caught = e;
			}
		}

		internal static void Destroy(Object obj)
		{
			if ((object)obj == null || obj.m_destroyed) return;
			GameObject g = obj as GameObject;
			if ((object)g != null && (object)g.m_transform.m_parent != null) g.m_transform.m_parent.m_strict = true;
			if (!s_doomed.Contains(obj)) s_doomed.Add(obj);
		}

		static void EndFrame()
		{
			while (s_doomed.Count > 0)
			{
				Object o = s_doomed[0];
				s_doomed.RemoveAt(0);
				if (o is GameObject) Kill((GameObject)o);
				else if (o is Transform) continue;
				else
				{
					o.m_destroyed = true;
					if (o is Component) ((Component)o).m_gameObject.m_components.Remove((Component)o);
				}
			}
			s_behaviours.RemoveAll(b => b.m_destroyed);
			StopDead();
			s_routines.RemoveAll(c => c.m_done);
		}

		static void Kill(GameObject g)
		{
			if (g.m_destroyed) return;
			foreach (Transform t in g.m_transform.m_children.ToArray()) Kill(t.m_gameObject);
			if ((object)g.m_transform.m_parent != null) g.m_transform.m_parent.m_children.Remove(g.m_transform);
			g.m_destroyed = true;
			foreach (Component c in g.m_components) c.m_destroyed = true;
			s_objects.Remove(g);
		}

		/// <summary>Engine and library stand-in types (not the game's own classes): UnityEngine.*, TMPro, DG, WMG_*, UniWebView.</summary>
		internal static bool IsStandIn(Type t)
		{
			string ns = t.Namespace ?? "";
			return ns == "UnityEngine" || ns.StartsWith("UnityEngine.") || ns.StartsWith("TMPro") || ns.StartsWith("DG")
				|| ns == "" && (t.Name.StartsWith("WMG_") || t.Name.StartsWith("UniWebView") || t == typeof(StringTag));
		}
	}

	public static class Time
	{
		public static float time { get { return (float)Host.s_time; } }
		public static float deltaTime { get { return Host.s_delta; } }
		public static float timeScale { get { return Host.s_timeScale; } set { Host.s_timeScale = value; } }
	}
}
