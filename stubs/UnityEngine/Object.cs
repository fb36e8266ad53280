// Stand-in for Unity's engine API (headless): UnityEngine.Object, Component, Behaviour and the
// SerializeField attribute. Unity's null rule holds: a destroyed object equals null and tests false.
using System;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		internal int m_id = System.Threading.Interlocked.Increment(ref s_nextId);
		internal bool m_destroyed;
		string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value; } }

		internal Object Copy()
		{
			Object o = (Object)MemberwiseClone();
			o.m_id = System.Threading.Interlocked.Increment(ref s_nextId);
			return o;
		}

		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || o == null && m_destroyed; }
		public override int GetHashCode() { return m_id; }

		static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		/// <summary>Destroys the object at the end of the frame (a GameObject with its children and components).</summary>
		public static void Destroy(Object obj) { Host.Destroy(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target is Component ? ((Component)target).gameObject : target as GameObject;
			// Here a child object marks its root as kept, while Unity accepts only root objects
			// and warns for any other.
			if ((object)g != null) g.transform.root.gameObject.m_keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject g in Host.Objects())
				if (g.activeInHierarchy)
				{
					if (g is T) return (T)(Object)g;
					foreach (Component c in g.m_components)
						if (c is T && !c.m_destroyed) return (T)(Object)c;
				}
			return null;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Cloner.Clone(original);
			Transform t = copy is GameObject ? ((GameObject)copy).transform : copy is Component ? ((Component)copy).transform : null;
			if ((object)t != null) { t.position = position; t.rotation = rotation; }
			return copy;
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awoken, m_started;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_enabled = true;
		/// <summary>
		/// Setting this only stores the flag; Unity also calls OnEnable or OnDisable when the value
		/// changes.
		/// </summary>
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isActiveAndEnabled { get { return m_enabled && m_gameObject.activeInHierarchy; } }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
}
