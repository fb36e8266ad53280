// Stand-in for Unity's engine API (headless): UnityEngine.GameObject. Components, activity, and the
// blank placeholders that stand for what the (unwritten) scene or prefab would hold.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GameObject : Object
	{
		/// <summary>Stand-in only: lookups into this object may give blank placeholders (scene-held object).</summary>
		public bool placeholders;
		internal bool m_blank;      // a placeholder itself: any component asked for is added blank
		internal bool m_prefab;     // a Resources prefab: not in the scene
		internal bool m_keep;       // DontDestroyOnLoad
		internal bool m_clone;      // the root of an Instantiate copy
		internal bool m_active = true;
		internal List<Component> m_components = new List<Component>();
		internal RectTransform m_transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			placeholders = Host.building > 0;
			m_transform = new RectTransform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			Host.Register(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_active; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; (object)t != null; t = t.m_parent)
					if (!t.m_gameObject.m_active || t.m_gameObject.m_prefab) return false;
				return !m_destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (m_active == value) return;
			m_active = value;
			if (value) Host.AwakeTree(this); else Host.StopDead();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = Attach(type);
			if (activeInHierarchy && Host.building == 0) Host.Awake(c);
			return c;
		}

		/// <summary>Adds a component without running Awake.</summary>
		internal Component Attach(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (c is MonoBehaviour) Host.Register((MonoBehaviour)c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return m_destroyed || !Lenient(type, m_blank) ? null : AddComponent(type);
		}

		/// <summary>Whether a missing T may be added blank here: engine/library types on a scene-held object, any type on a placeholder.</summary>
		internal bool Lenient(Type t, bool anyType)
		{
			if (!placeholders || t.IsAbstract || t.IsInterface || !typeof(Component).IsAssignableFrom(t)) return false;
			return anyType || Host.IsStandIn(t);
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_components)
				if (c is T && !c.m_destroyed) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			if (all.Length > 0) return all[0];
			if (m_destroyed || !Lenient(typeof(T), false)) return default(T);
			all = GetComponentsInChildren<T>(true);
			return all.Length > 0 ? all[0] : (T)(object)AddComponent(typeof(T));
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
		{
			if (g.m_destroyed || !includeInactive && !g.m_active) return;
			foreach (Component c in g.m_components)
				if (c is T && !c.m_destroyed) list.Add((T)(object)c);
			foreach (Transform child in g.m_transform.m_children)
				Collect(child.m_gameObject, includeInactive, list);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; (object)t != null; t = t.m_parent)
				foreach (Component c in t.m_gameObject.m_components)
					if (c is T && !c.m_destroyed) return (T)(object)c;
			if (m_destroyed || !Lenient(typeof(T), false)) return default(T);
			return (T)(object)AddComponent(typeof(T));
		}
	}
}
