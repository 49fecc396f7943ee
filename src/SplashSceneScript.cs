/*
 * Shows the splash screen, then fades to black and loads the Loading scene with "Title" as its
 * target. This happens on a click after one second, or by itself after three seconds.
 */
using UnityEngine;

public class SplashSceneScript : MonoBehaviour
{
	private bool bSkipped;

	void Awake () {
		Time.timeScale = 1.0f;
		// The physics step is set to 30 per second, which also sets how fast FixedUpdate-driven
		// effects in later scenes run.
		Time.fixedDeltaTime = 1.0f / 30.0f;
	}
	
	void Start ()
	{
	}

	void Update () {
		// bSkipped makes sure the fade starts only once, whether a click or the timeout triggers
		// it.
		if (!bSkipped) {
			if (Time.time > 1.0f) {
				if (Input.GetMouseButtonDown(0)) {
					bSkipped = true;
					PlayerPrefs.SetString("NextScene", "Title");
					FadeOut();
				}
			}

			if (!bSkipped && Time.time > 3.0f) {
				bSkipped = true;
				PlayerPrefs.SetString("NextScene", "Title");
				FadeOut();
			}
		}
	}
	
	void FadeOut () {
		iTween.ValueTo(gameObject, iTween.Hash("from",1.0f,"to",0.0f,"onupdate","SetFadeSpriteColor","oncomplete","OnFadeOutEnd","time", 1.0f));
	}
	
	public void SetFadeSpriteColor (float color) {
		// The splash texture is dimmed to half of the fade value, while the camera background
		// follows the full fade value down to black.
		gameObject.GetComponent<GUITexture>().color = new Color(color*0.5f, color*0.5f, color*0.5f, 0.5f);
		Camera.main.backgroundColor = new Color(color, color, color, 0.01953f);
	}
	
	public void OnFadeInEnd () {
	}
	
	public void OnFadeOutEnd () {
		Application.LoadLevel("Loading");
	}
}
