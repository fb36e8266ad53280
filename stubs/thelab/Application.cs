// Stand-in for thelab.mvc's BaseApplication and BaseApplication<M,V,C>: the application root that
// routes notifications to its controllers and switches scenes. Headless, written from the callers.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace thelab.mvc
{
	public class BaseApplication : Element
	{
		/// <summary>Log calls with a verbose level above this are dropped.</summary>
		public int verbose;

		/// <summary>Announces the scene to the controllers once it is built.</summary>
		protected virtual void Start()
		{
			Notify("scene.load", this);
		}

		/// <summary>Delivers p_event to every Controller under the application, in hierarchy order.</summary>
		public void Notify(string p_event, Object p_target, params object[] p_data)
		{
			foreach (Controller c in GetComponentsInChildren<Controller>(true))
				if (c) c.OnNotification(p_event, p_target, p_data);
		}

		/// <summary>Loads the scene p_name (single mode) at the end of the frame; no scene reads p_args.</summary>
		public void SceneLoad(string p_name, params string[] p_args)
		{
			SceneManager.LoadScene(p_name);
		}
	}

	public class BaseApplication<M, V, C> : BaseApplication where M : Element where V : Element where C : Element
	{
		public M model { get { return Assert<M>("$model"); } }
		public V view { get { return Assert<V>("$view"); } }
		public C controller { get { return Assert<C>("$controller"); } }
	}
}
