// Stand-in for Unity's engine API (headless): UnityEngine.Transform and RectTransform. Every object of
// the UI scene carries a RectTransform; positions are kept as plain numbers (no layout, no rendering).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		internal bool m_strict;   // the code fills this one's children itself (copies put under it, children destroyed): no placeholders
		internal Vector3 m_localPosition, m_localScale = Vector3.one;
		internal Quaternion m_localRotation = Quaternion.identity;

		public Transform parent { get { return m_parent; } set { SetParent(value); } }
		public Transform root { get { Transform t = this; while ((object)t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount { get { return m_children.Count; } }

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Quaternion rotation { get { return m_localRotation; } set { m_localRotation = value; } }

		/// <summary>World position: the parents' local positions added up (scale and rotation are not applied).</summary>
		public Vector3 position
		{
			get { return (object)m_parent == null ? m_localPosition : m_parent.position + m_localPosition; }
			set { m_localPosition = (object)m_parent == null ? value : value - m_parent.position; }
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			// worldPositionStays is ignored, so the local position is kept and the world position
			// moves with the new parent; Unity keeps the world position when it is true.
			if ((object)p != null && gameObject.m_clone) p.m_strict = true;
			Attach(p);
		}

		internal void Attach(Transform p)
		{
			if ((object)m_parent != null) m_parent.m_children.Remove(this);
			m_parent = p;
			if ((object)p != null) p.m_children.Add(this);
			if (gameObject.activeInHierarchy) Host.AwakeTree(gameObject);
		}

		public Transform GetChild(int index)
		{
			while (index >= m_children.Count && Lenient) Placeholder(index.ToString());
			return m_children[index];
		}

		public int GetSiblingIndex() { return (object)m_parent == null ? 0 : m_parent.m_children.IndexOf(this); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void SetSiblingIndex(int index)
		{
			if ((object)m_parent == null) return;
			List<Transform> list = m_parent.m_children;
			list.Remove(this);
			list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), this);
		}

		/// <summary>Finds a child by name or "a/b" path; under a scene-held object a missing one is made blank.</summary>
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = t.Child(part);
				if ((object)next == null && t.Lenient) next = t.Placeholder(part);
				if ((object)next == null) return null;
				t = next;
			}
			return t;
		}

		[System.Obsolete("FindChild has been deprecated. Use Find instead")]
		public Transform FindChild(string n) { return Find(n); }

		bool Lenient { get { return gameObject.placeholders && !m_strict && !m_destroyed; } }

		internal Transform Child(string n)
		{
			foreach (Transform c in m_children)
				if (c.name == n && !c.m_destroyed) return c;
			return null;
		}

		internal Transform Placeholder(string n)
		{
			GameObject g = new GameObject(n);
			g.placeholders = g.m_blank = true;
			g.m_transform.Attach(this);
			return g.m_transform;
		}

		public IEnumerator GetEnumerator() { return new List<Transform>(m_children).GetEnumerator(); }
	}

	public class RectTransform : Transform
	{
		internal Vector2 m_sizeDelta = new Vector2(100, 100), m_offsetMin, m_offsetMax, m_pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition { get { return m_localPosition; } set { m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); } }
		public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
		public Vector2 offsetMin { get { return m_offsetMin; } set { m_offsetMin = value; } }
		public Vector2 offsetMax { get { return m_offsetMax; } set { m_offsetMax = value; } }
		public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }
	}
}
