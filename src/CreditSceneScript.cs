/*
 * Scrolls the company credits upward and fades in a spotlight together with one of two randomly
 * chosen sprites each time the object is enabled; disabling it resets both. BackToTitle removes
 * persistent objects and returns to the title screen through the Loading scene.
 */
using System;
using UnityEngine;

public class CreditSceneScript : MonoBehaviour
{
	public GameObject companyInfo;
	public GameObject spotlight;
	public GameObject spriteFight;

	public GameObject spriteHair;
	public GameObject spriteBack;
	float spriteChoice;

	void Start () {
	}
	
	void OnEnable () {
		// The credits start at y = -2 on every enable and rise to 0.27 over ten seconds, so each
		// showing restarts from the bottom.
		companyInfo.transform.localPosition = new Vector3(companyInfo.transform.localPosition.x, -2.0f, 0.0f);
		iTween.MoveTo(companyInfo.gameObject, iTween.Hash("y",0.27f,"easetype","linear","time",10.0f));
		// A negative value shows spriteFight; any value from 0 upward shows spriteHair.
		spriteChoice = UnityEngine.Random.Range(-1.0f,1.0f);

		// iTween calls SetSpriteAlpha every frame with a value rising from 0 to 1 over 0.8
		// seconds.
		iTween.ValueTo(gameObject, iTween.Hash("from",0.0f,"to",1.0f,"easetype","linear","time",0.8f,"onupdate","SetSpriteAlpha"));
		
		if (GameObject.Find("BBScore/BBScoreBoard") != null)
		{
			GameObject.Find("BBScore/BBScoreBoard").GetComponent<BBScoreBoard>().Initialize();
		}
	}	
	
	void OnDisable () {
		companyInfo.transform.localPosition = new Vector3(companyInfo.transform.localPosition.x, -2.0f, 0.0f);
		SetSpriteAlpha(0.0f);
	}
	
	public void SetSpriteAlpha(float a) {
		spotlight.GetComponent<tk2dSprite>().color = new Color(1.0f,1.0f,1.0f,a);
		// The unchosen sprite is forced to alpha 0 on every call, so only one sprite is ever
		// visible.
		if (spriteChoice < 0.0f)
		{
			spriteFight.GetComponent<tk2dAnimatedSprite>().color = new Color(1.0f,1.0f,1.0f,a);
			spriteHair.GetComponent<tk2dAnimatedSprite>().color = new Color(1.0f,1.0f,1.0f,0);
		}
		else
		{	
			spriteFight.GetComponent<tk2dAnimatedSprite>().color = new Color(1.0f,1.0f,1.0f,0);
			spriteHair.GetComponent<tk2dAnimatedSprite>().color = new Color(1.0f,1.0f,1.0f,a);
		}
	}

	void BackToTitle()
	{
		Destroy(GameObject.Find("AudioController"));
		Destroy(GameObject.Find("BBScore"));
		Destroy(GameObject.Find("FixedFrameObject"));
		// LoadingSceneScript reads this key to decide which scene to load.
		PlayerPrefs.SetString("NextScene", "Title");		
		Application.LoadLevel("Loading");
	}
}
