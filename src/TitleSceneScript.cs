/*
 * Runs the title screen. Start initializes the shared definitions, save data and score board,
 * shifts the button group to match the screen aspect, fades in, sets default audio settings and
 * plays the title music. The button handlers slide panels in and out with iTween, and animatedTime
 * blocks a new slide until the previous 0.5 s slide has finished. currnetState records which panel
 * is open, so a click on empty space can back out of it. Choosing a side or the credits stores
 * NextScene and fades out, and the end of that fade loads the "Loading" scene.
 */
using UnityEngine;

public class TitleSceneScript : MonoBehaviour
{
	GameObject fadeObject;

	public GameObject buttons;
	public GameObject startButton;
	public GameObject optionButton;
	public GameObject sidaSelectPanel;

	public GameObject optionPanel;
	public GameObject rankBoard;

	/// <summary>
	/// 0 means the main buttons are shown, 1 side select, 2 options and 3 the rank board. Update
	/// only backs out of states 1 and 2.
	/// </summary>
	int currnetState = 0;

	/// <summary>
	/// The starting value of 4.5 blocks the slide buttons for the first 4.5 s. Each slide resets it
	/// to 0.5, the same as the tween time.
	/// </summary>
	float animatedTime = 4.5f;

	// Use this for initialization
	void Start() {

		Time.timeScale = 1f;

		// 세이브 데이터 초기화.
		DefineClass.Initialize();
		GameplayDataManager.Initialize();
		
		GameObject.Find("BBScore/BBScoreBoard").GetComponent<BBScoreBoard>().Initialize();
		
		// 버튼 UI 관련.
		float width = Screen.width;
		float height = Screen.height;
		
		// Screens wider than 1.34:1 push the buttons right. For example, 16:9 gives 1.778 - 1.34 =
		// 0.438, while 4:3 gives about -0.007.
		float rate = ( width / height );
		float calcX = rate - 1.34f;
		
		// 버튼 UI 위치 조정.
		Vector3 pos = buttons.transform.position;
		pos.x = pos.x + calcX;
		
		buttons.transform.position = pos;
		
		// FadeIn tweens the overlay alpha from 1 to 0 over 1 s and then hides the overlay.
		fadeObject = GameObject.Find("Main Camera").transform.FindChild("Fade").gameObject;
		fadeObject.SetActive(true);
		FadeIn();


		// The defaults are written only when the key is missing, so a saved choice is kept.
		if (!PlayerPrefs.HasKey("BGM_Enabled"))
		{
			PlayerPrefs.SetString("BGM_Enabled", "on");
		}
		if (!PlayerPrefs.HasKey("SFX_Enabled"))
		{
			PlayerPrefs.SetString("SFX_Enabled", "on");
		}

		GameObject.Find("Main Camera").GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Music/title", typeof(AudioClip));
		GameObject.Find("Main Camera").GetComponent<AudioSource>().loop = true;

		if (PlayerPrefs.GetString("BGM_Enabled") == "on")
		{
			GameObject.Find("Main Camera").GetComponent<AudioSource>().Play();
		}
		else if (PlayerPrefs.GetString("BGM_Enabled") == "off")
		{
			GameObject.Find("Main Camera").GetComponent<AudioSource>().Stop();
			optionPanel.transform.FindChild("BGM").gameObject.GetComponent<tk2dSprite>().spriteId = optionPanel.transform.FindChild("BGM").gameObject.GetComponent<tk2dSprite>().GetSpriteIdByName("bgm_off");
		}
		// SFX are muted through the audio category volume, and the option sprite is switched to
		// match.
		if (PlayerPrefs.GetString("SFX_Enabled") == "off")
		{
			AudioController.GetCategory("SFX").Volume = 0f;
			optionPanel.transform.FindChild("SFX").gameObject.GetComponent<tk2dSprite>().spriteId = optionPanel.transform.FindChild("SFX").gameObject.GetComponent<tk2dSprite>().GetSpriteIdByName("sfx_off");
		}
	}
	
	// Update is called once per frame
	void Update() {

		if (animatedTime > 0)
		{
			animatedTime -= Time.deltaTime;
		}
		
		// A click that hits no collider backs out of the open side or option panel. A click on a
		// button's collider is left to that button.
		if ( Input.GetMouseButtonDown(0) ) {

			Ray ray = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);
			
			// 버튼 클릭
			if (!Physics.Raycast(ray))
			{
				if (currnetState == 1)
				{
					SideBack();
				}
				else if (currnetState == 2)
				{
					OptionBack();
				}
			}
		}
	}
	
	void FadeIn() {
		// iTween calls SetFadeSpriteAlpah and OnFadeInEnd by name on this object, so renaming
		// either method breaks the fade.
		iTween.ValueTo(gameObject,
		               iTween.Hash("from", 1f,
		            "to", 0f,
		            "onupdate", "SetFadeSpriteAlpah",
		            "oncomplete", "OnFadeInEnd",
		            "time", 1f)
		               );
	}
	
	/// <summary>
	/// The overlay is reactivated first, because OnFadeInEnd hid it.
	/// </summary>
	void FadeOut() {

		fadeObject.SetActive(true);
		iTween.ValueTo(gameObject,
		               iTween.Hash("from", 0f,
		            "to", 1f,
		            "onupdate", "SetFadeSpriteAlpah",
		            "oncomplete", "OnFadeOutEnd",
		            "time", 1f)
		               );
	}
	
	public void SetFadeSpriteAlpah(float alpha) {
		fadeObject.GetComponent<tk2dSlicedSprite>().color = new Color(1f,1f,1f, alpha);
	}
	
	public void OnFadeInEnd() {
		fadeObject.SetActive(false);
	}
	/// <summary>
	/// The "Loading" scene is entered with NextScene already stored by the caller.
	/// </summary>
	public void OnFadeOutEnd() {
		Application.LoadLevel("Loading");
	}
	
	public void GameStart()
	{
		if (animatedTime > 0)
		{
			return;
		}
		
		animatedTime = 0.5f;
		
		// The panel moves 1.6 left as the buttons move 1.6 right. SideBack applies exactly the
		// opposite offsets.
		iTween.MoveAdd(sidaSelectPanel, new Vector3(-1.6f, 0, 0), animatedTime);
		iTween.MoveAdd(startButton, new Vector3(1.6f, 0, 0), animatedTime);
		iTween.MoveAdd(optionButton, new Vector3(1.6f, 0, 0), animatedTime);
		
		currnetState = 1;

		AudioController.Play("click_03");
	}

	public void Option()
	{
		if (animatedTime > 0)
		{
			return;
		}
		
		animatedTime = 0.5f;
		
		iTween.MoveAdd(optionPanel, new Vector3(-1.6f, 0, 0), animatedTime);
		iTween.MoveAdd(startButton, new Vector3(1.6f, 0, 0), animatedTime);
		iTween.MoveAdd(optionButton, new Vector3(1.6f, 0, 0), animatedTime);

		currnetState = 2;

		AudioController.Play("click_03");
	}
	public void SideBack()
	{
		if (animatedTime > 0)
		{
			return;
		}
		
		animatedTime = 0.5f;
		
		iTween.MoveAdd(sidaSelectPanel, new Vector3(1.6f, 0, 0), animatedTime);
		iTween.MoveAdd(startButton, new Vector3(-1.6f, 0, 0), animatedTime);
		iTween.MoveAdd(optionButton, new Vector3(-1.6f, 0, 0), animatedTime);
		
		currnetState = 0;
		
		AudioController.Play("click_01");
	}
	public void OptionBack()
	{
		if (animatedTime > 0)
		{
			return;
		}
		
		animatedTime = 0.5f;
		
		iTween.MoveAdd(optionPanel, new Vector3(1.6f, 0, 0), animatedTime);
		iTween.MoveAdd(startButton, new Vector3(-1.6f, 0, 0), animatedTime);
		iTween.MoveAdd(optionButton, new Vector3(-1.6f, 0, 0), animatedTime);

		currnetState = 0;

		AudioController.Play("click_01");
	}

	public void SelectSideA()
	{
		GameplayDataManager.selectedPlaySide = "A";
		// The stage starts at the side's highest opened stage.
		GameplayDataManager.selectedPlayStage = GameplayDataManager.sideAData.openedStage;

		PlayerPrefs.SetString("NextScene", "Select");
		FadeOut();

		AudioController.Play("click_02");
	}
	public void SelectSideB()
	{
		GameplayDataManager.selectedPlaySide = "B";
		GameplayDataManager.selectedPlayStage = GameplayDataManager.sideBData.openedStage;

		PlayerPrefs.SetString("NextScene", "Select");
		FadeOut();

		AudioController.Play("click_02");
	}

	public void BGMPressed()
	{
		AudioController.Play("click_02");

		// Any stored value other than "off" counts as on, so pressing turns music off.
		if (PlayerPrefs.GetString("BGM_Enabled") == "off")
		{
			GameObject.Find("Main Camera").GetComponent<AudioSource>().Play();
			optionPanel.transform.FindChild("BGM").gameObject.GetComponent<tk2dSprite>().spriteId = optionPanel.transform.FindChild("BGM").gameObject.GetComponent<tk2dSprite>().GetSpriteIdByName("bgm_on");
			PlayerPrefs.SetString("BGM_Enabled", "on");
		}
		else
		{
			GameObject.Find("Main Camera").GetComponent<AudioSource>().Stop();
			optionPanel.transform.FindChild("BGM").gameObject.GetComponent<tk2dSprite>().spriteId = optionPanel.transform.FindChild("BGM").gameObject.GetComponent<tk2dSprite>().GetSpriteIdByName("bgm_off");
			PlayerPrefs.SetString("BGM_Enabled", "off");
		}
	}

	public void SFXPressed()
	{
		AudioController.Play("click_02");

		// The current category volume decides the toggle, not the stored preference. Both are
		// updated together.
		if (AudioController.GetCategory("SFX").Volume == 0f)
		{
			AudioController.GetCategory("SFX").Volume = 1f;
			optionPanel.transform.FindChild("SFX").gameObject.GetComponent<tk2dSprite>().spriteId = optionPanel.transform.FindChild("SFX").gameObject.GetComponent<tk2dSprite>().GetSpriteIdByName("sfx_on");
			PlayerPrefs.SetString("SFX_Enabled", "on");
		}
		else
		{
			AudioController.GetCategory("SFX").Volume = 0f;
			optionPanel.transform.FindChild("SFX").gameObject.GetComponent<tk2dSprite>().spriteId = optionPanel.transform.FindChild("SFX").gameObject.GetComponent<tk2dSprite>().GetSpriteIdByName("sfx_off");
			PlayerPrefs.SetString("SFX_Enabled", "off");
		}
	}

	public void RankPressed()
	{
		if (animatedTime > 0)
		{
			return;
		}
		
		animatedTime = 0.5f;
		
		iTween.MoveAdd(optionPanel, new Vector3(1.6f, 0, 0), animatedTime);

		// A zero scale hides the board before Open.
		rankBoard.transform.localScale = new Vector3(0, 0, -5f);
		rankBoard.GetComponent<BBScoreBoard>().Open();

		currnetState = 3;

		AudioController.Play("click_03");
	}

	public void Rankclosed()
	{
		if (animatedTime > 0)
		{
			return;
		}
		
		animatedTime = 0.5f;
		
		iTween.MoveAdd(startButton, new Vector3(-1.6f, 0, 0), animatedTime);
		iTween.MoveAdd(optionButton, new Vector3(-1.6f, 0, 0), animatedTime);
		
		currnetState = 0;
	}


	public void CreditsPressed()
	{
		PlayerPrefs.SetString("NextScene", "Credit");
		FadeOut();

		AudioController.Play("click_03");
	}
}
