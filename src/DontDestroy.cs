/*
 * Marks its game object in Awake so it survives scene loads.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour {

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}
}
