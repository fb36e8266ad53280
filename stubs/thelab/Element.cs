// Stand-in for thelab.mvc's Element, the base of every part of a thelab application: headless,
// written from the game's callers (app, Assert, AssertLocal, Find, AssertFind, Log, Notify).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace thelab.mvc
{
	public class Element : MonoBehaviour
	{
		BaseApplication m_app;
		Dictionary<string, Object> m_cache;

		/// <summary>The nearest BaseApplication among this object and its parents, or the first in the scene.</summary>
		public BaseApplication app
		{
			get
			{
				if (m_app) return m_app;
				for (Transform t = transform; t != null; t = t.parent)
				{
					BaseApplication[] found = t.GetComponents<BaseApplication>();
					if (found.Length > 0) return m_app = found[0];
				}
				return m_app = FindObjectOfType<BaseApplication>();
			}
		}

		/// <summary>First T in this element's hierarchy (depth first, inactive included), or from the application root when p_global; cached under p_key.</summary>
		public T Assert<T>(string p_key, bool p_global = false) where T : Object
		{
			return Cached("assert:" + p_global + ":" + p_key, () =>
			{
				Component root = p_global ? (Component)app : this;
				if (!root) return null;
				T[] found = root.GetComponentsInChildren<T>(true);
				return found.Length > 0 ? found[0] : null;
			});
		}

		/// <summary>T on this element's own object, cached under p_key.</summary>
		public T AssertLocal<T>(string p_key) where T : Object
		{
			return Cached("local:" + p_key, () => GetComponent<T>());
		}

		/// <summary>Find&lt;T&gt;(p_path), cached by path.</summary>
		public T AssertFind<T>(string p_path) where T : Component
		{
			return Cached("find:" + p_path, () => Find<T>(p_path));
		}

		/// <summary>Walks "a.b/c": each '.' step with Transform.Find (which takes '/' paths), then T of the last node; null when a step is missing.</summary>
		public T Find<T>(string p_path) where T : Component
		{
			Transform t = transform;
			foreach (string step in p_path.Split('.'))
			{
				t = t.Find(step);
				if (t == null) return null;
			}
			return t.GetComponent<T>();
		}

		T Cached<T>(string p_key, System.Func<T> p_lookup) where T : Object
		{
			if (m_cache == null) m_cache = new Dictionary<string, Object>();
			Object o;
			if (m_cache.TryGetValue(p_key, out o) && o && o is T) return (T)o;
			T found = p_lookup();
			if (found) m_cache[p_key] = found;
			return found;
		}

		public void Log(object p_msg, int p_verbose = 0)
		{
			BaseApplication a = app;
			if (a && p_verbose > a.verbose) return;
			Debug.Log(GetType().Name + "> " + p_msg);
		}

		/// <summary>Sends p_event with this element as target to every controller of the application.</summary>
		public void Notify(string p_event, params object[] p_data)
		{
			BaseApplication a = app;
			if (a) a.Notify(p_event, this, p_data);
		}

		/// <summary>Sends p_event after p_delay seconds of the simulated clock; it still goes if this element was deactivated.</summary>
		public void Notify(float p_delay, string p_event, params object[] p_data)
		{
			Host.StartRoutine(DelayedNotify(app, p_delay, p_event, p_data));
		}

		IEnumerator DelayedNotify(BaseApplication p_app, float p_delay, string p_event, object[] p_data)
		{
			yield return new WaitForSeconds(p_delay);
			if (p_app) p_app.Notify(p_event, this, p_data);
		}
	}
}
