/*
 * On each left click, loads the particle prefab from Resources and spawns it at the clicked world
 * point with z set to 0, using this object's rotation.
 */
using UnityEngine;

public class MouseClickParticleTest : MonoBehaviour {
	void Update () {
		if (Input.GetMouseButtonDown(0))
		{
			Debug.Log ("Pressed left click.");
			ParticleSystem particle = Resources.Load<ParticleSystem>("Prefab/Test/grass particle");
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Instantiate(particle.gameObject, new Vector3(pos.x, pos.y, 0), transform.rotation);
		}
	}
}
