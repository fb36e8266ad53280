// Stand-in for thelab.mvc's Model, View and Controller elements and their typed variants that
// expose the application as its own class. Headless, written from the callers.
using UnityEngine;

namespace thelab.mvc
{
	public class Model : Element { }

	public class View : Element { }

	public class Controller : Element
	{
		/// <summary>Called for every notification of the application.</summary>
		public virtual void OnNotification(string p_event, Object p_target, params object[] p_data) { }
	}

	public class Model<T> : Model where T : BaseApplication
	{
		public new T app { get { return base.app as T; } }
	}

	public class View<T> : View where T : BaseApplication
	{
		public new T app { get { return base.app as T; } }
	}

	public class Controller<T> : Controller where T : BaseApplication
	{
		public new T app { get { return base.app as T; } }
	}
}
