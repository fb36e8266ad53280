/*
 * Gives the application one MagiTechArguments component, found lazily. It tries the serialized
 * field first, then any instance in the scene, and otherwise creates one on a new "$args" object
 * that survives scene loads.
 */
using UnityEngine;

using System.Xml.Serialization;

using thelab.mvc;
using thelab.scripting;
using thelab.scripting.variable;

public class MagiTech : BaseApplication<MTModel,MTView,MTController> {
	[SerializeField] private MagiTechArguments m_arguments;
	public MagiTechArguments arguments {
		get {
			if(m_arguments) {
				return m_arguments;
			}
			m_arguments = GameObject.FindObjectOfType<MagiTechArguments>();
			if(m_arguments) {
				return m_arguments;
			}

			var o = new GameObject("$args");
			m_arguments = o.AddComponent<MagiTechArguments>();
			DontDestroyOnLoad(o);

			return m_arguments;
		}
	}
}

public class MagiTechArguments:MonoBehaviour {
	
}
