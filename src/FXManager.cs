/*
 * Spawns a particle effect picked by an FX_NAME value and places it at a fixed depth. For the two
 * large explosion types it also shakes the camera, and most types play a matching sound.
 * SpawnParticle clones the prefab through spawnParticle, then moves it, shakes the camera and
 * plays audio, in that order.
 */
using UnityEngine;

public class FXManager : MonoBehaviour {

	GameObject mainCamera;

	/// <summary>
	/// This array is indexed by the integer value of FX_NAME, so its element order must match the
	/// enum order.
	/// </summary>
	public GameObject[] ParticleExamples;

	// Use this for initialization
	void Start () {
		mainCamera = GameObject.Find("Main Camera");
	}

	public void SpawnParticle(FX_NAME name, Vector3 position) {
		GameObject newFX = spawnParticle(name);

		// The caller's z is always replaced, so every effect sits at depth -200 whatever point it
		// was given.
		position.z = -200.0f;
		newFX.transform.position = position;

		if(name == FX_NAME._EXPLOSION_LARGE || name == FX_NAME._GROUNDEXPLOSION) {
			CameraShake();
		}

		// Names without a case here play no sound.
		switch(name) {
		case FX_NAME._BLOOD:
		case FX_NAME._BLOOD_NO_PUDDLE:
			AudioController.Play("hit");
			break;

		case FX_NAME._HIT_RED:
			AudioController.Play("metal_strike");
			break;

		case FX_NAME._HIT_BLUE:
			AudioController.Play("metal_nodamage");
			break;

		case FX_NAME._SMOKE_PUFFS:
			AudioController.Play("hit");
			break;

		case FX_NAME._WOODHIT:
			AudioController.Play("hit_wood");
			break;

		case FX_NAME._GROUNDEXPLOSION:
		case FX_NAME._EXPLOSION_LARGE:
		case FX_NAME._EXPLOSION_SMALL:
			AudioController.Play("explosion");
			break;

		case FX_NAME._WATERCANON_LEFT:
		case FX_NAME._WATERCANON_RIGHT:
			AudioController.Play("water");
			break;
		}
	}

	private GameObject spawnParticle(FX_NAME name) {
		GameObject newFX = (GameObject)Instantiate(ParticleExamples[(int)name]);
		newFX.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		// Every spawned effect is parented under this manager.
		newFX.transform.parent = this.gameObject.transform;

		return newFX;
	}
	
	private void CameraShake() {
		iTween.ShakePosition(mainCamera, new Vector3(0.25f, 0.25f, 0.0f), 0.4f);
	}
}
