/*
 * Drives a side event of the same shape, with a different cutscene and a four-thrower play phase.
 * Update first counts waitTime down, then runs the method for the current progressStep. Each step
 * sets a wait and advances through ProgressStepUp, either directly or when an iTween tween
 * completes. Step 0 waits for the player to hold the water cannon and pass x 17.1. Steps 1–5 move
 * the camera, place the player, slide the container, make the player jump and zoom the camera out.
 * Step 6 enables the container controller and triggers throwers each whole second until
 * OnEventClear or OnEventFail disables the component.
 */
using UnityEngine;

public class Stage4SideBEvent : MonoBehaviour {
	GameObject mainCamera;
	GameObject stage;
	GameObject player;
	public GameObject fieldWaterCanonMan;
	GameObject watertank;
	/// <summary>
	/// Reset by DropWatertank and counted only while step 0 runs.
	/// </summary>
	float watertankExistTime;		// 월터탱크의 연속 존재 시간, 일정 시간 이상 경과 시 월터탱크가 소멸됨.
	public bool isGotWaterCanon;
	public GameObject buildingOpenDoor;
	public GameObject HUDWatertank;

	/// <summary>
	/// Starts at 0, so the first Update ends the wait immediately and step 0 begins.
	/// </summary>
	float waitTime;
	bool isWaitingEnd;
	/// <summary>
	/// Only ProgressStepUp changes it; iTween calls ProgressStepUp by name through oncomplete, so
	/// renaming that method would stop the cutscene.
	/// </summary>
	int progressStep;
	float currentStepTime;
	/// <summary>
	/// One-time guard per step, cleared by ProgressStepUp and by the player standing left of the
	/// trigger line.
	/// </summary>
	bool isExecuted;

	/// <summary>
	/// Defaults to 0, so second 0 of the play phase is never handled.
	/// </summary>
	int lastEventTime;
	
	// Play
	public GameObject container;
	public GameObject molotov1;
	public GameObject molotov2;
	public GameObject molotov3;
	public GameObject molotov4;

	// 워터캐논 풀면 등장하는 말풍선
	public GameObject HUDSBalloon;
	float balloonOnTime;

	void Start () {
		mainCamera = GameObject.Find("Main Camera");
		stage = GameObject.Find("Stage");
		player = GameObject.Find("Player");
		
		// Requires the inspector-assigned field man; a missing reference throws here.
		fieldWaterCanonMan.GetComponent<Stage4FieldWaterCanonManController>().SetActive();
	}

	void Update () {
		// The wait blocks dispatch entirely, and currentStepTime is not advanced during it.
		if(!isWaitingEnd) {
			waitTime -= Time.deltaTime;
			if(waitTime <= 0)
				isWaitingEnd = true;
		}
		else if(isWaitingEnd) {
			switch(progressStep) {
			case 0:
				Update_BeforeStart();
				break;
			case 1:
				Update_CameraToTower();
				break;
			case 2:
				Update_CameraToPlayer();
				break;
			case 3:
				Update_PlayerAppear();
				break;
			case 4:
				Update_PlayerJump();
				break;
			case 5:
				Update_CameraZoomOut();
				break;
			case 6:
				Update_Play();
				break;
			case 7:
				break;
			}
			
			currentStepTime += Time.deltaTime;
		}
	}
	
	void Update_BeforeStart() {
		// Respawns the field man at a random x in 0–10 only when the cannon is not held, no tank
		// is on the ground and the previous man has been destroyed.
		if(!isGotWaterCanon && watertank == null && fieldWaterCanonMan == null) {
			fieldWaterCanonMan = (GameObject)Instantiate(Resources.Load("Prefabs/Stage04/FieldWaterCanonMan", typeof(GameObject)));
			float randPosX = Random.Range(0.0f, 10.0f);		// random position x : 0 ~ 10
			fieldWaterCanonMan.transform.position = new Vector3(randPosX, -0.4f, 0.05f);
			fieldWaterCanonMan.GetComponent<Stage4FieldWaterCanonManController>().SetActive();
		}
		
		if(watertank) {
			watertankExistTime += Time.deltaTime;
			
			// watertank 생성 후 10초가 경과할 때에, 다른 애니메이션을 실행 중이지 않다면 (Take, Disappear) Disappear 애니메이션 하나만 재생시킴.
			if(watertankExistTime >= 10.0f) {
				// After 10 s, starts the Disappear animation unless Disappear or Take is already
				// playing, so it is not restarted on every frame.
				if(!watertank.transform.FindChild("sprite").gameObject.animation.IsPlaying("Disappear") && !watertank.transform.FindChild("sprite").gameObject.animation.IsPlaying("Take"))
					watertank.transform.FindChild("sprite").gameObject.animation.Play("Disappear");
			}
		}

		// 이벤트 발생지에 플레이어가 도달 및 진입 시
		if(player.transform.position.x > 17.1f) {
			// 워터캐논을 이미 획득했다면 다음 이벤트로 넘김.
			if(isGotWaterCanon) {
				// 플레이어 이동 전 한 번만 실행
				if(!isExecuted) {
					// Reached once: ProgressStepUp below changes the step, so step 0 is not
					// dispatched again.
					stage.GetComponent<StageManager>().PlayPause();
					stage.GetComponent<StageManager>().SetEnemyMaxCount(0);
					stage.GetComponent<StageManager>().DeleteBaseEnemy();
                    // The 1 s wait matches the ForceMove duration, so step 1 starts when the walk
                    // ends.
                    waitTime = 1.0f;
                    isWaitingEnd = false;
					player.GetComponent<PlayerController>().ForceMove("add", 0.4f, 0.0f, waitTime);
					ProgressStepUp();
				}
			}
			else
			{
				// Without the cannon, the balloon stays visible while the player is past x 17.1.
				if(!HUDSBalloon.activeInHierarchy)
					HUDSBalloon.SetActive(true);
			
				// Reset every frame in the area, so the 5 s countdown only finishes once the
				// player leaves or obtains the cannon.
				balloonOnTime = 0.0f;
			}
		}
		else
		{
			// Leaving the trigger area re-arms the one-time block above.
			isExecuted = false;
		}

		// 계속 타이머가 카운팅 됨.
		if(HUDSBalloon.activeInHierarchy)
		{
			Vector3 vec3 = player.transform.position;
			// Offsets the balloon up and left of the player before converting to HUD space.
			vec3.x -= 0.09967232f;                      // x * scale factor
			vec3.y += 0.374047f;                      // y * scale factor
			GameObject.Find("HUD").GetComponent<HUDScript>().SetHUDPosition(HUDSBalloon, vec3);
			
			balloonOnTime += Time.deltaTime;
			if(balloonOnTime >= 5.0f)
				HUDSBalloon.SetActive(false);
		}
	}
	void Update_CameraToTower() {
		if(!isExecuted) {
			// The tween takes 1.5 s and its oncomplete advances the step, but dispatch stays
			// paused until the 2.5 s wait ends.
			waitTime = 2.5f;
	        isWaitingEnd = false;
	        iTween.MoveTo(mainCamera, iTween.Hash("x", 22.2f, "y", 2.85f, "easetype", "easeOutQuad", "time", 1.5f, "oncomplete", "ProgressStepUp", "oncompletetarget", this.gameObject));
						
			isExecuted = true;
		}
	}

	void Update_CameraToPlayer() {
		if(!isExecuted) {
			waitTime = 1.4f;
	        isWaitingEnd = false;
			// The 1.0 s tween completes inside the 1.4 s wait, so step 3 starts after 1.4 s.
			iTween.MoveTo(mainCamera, iTween.Hash("x", 20.1f, "easetype", "easeOutQuad", "time", 1.0f, "oncomplete", "ProgressStepUp", "oncompletetarget", this.gameObject));
			isExecuted = true;
		}
	}
	
	void Update_PlayerAppear() {
		if(!isExecuted) {
			// indictation.
			GameObject hudBase = GameObject.Find("HUD/Base");
			// Leaves only the second-weapon HUD slot visible, tinted blue.
			hudBase.transform.FindChild("Right/First").gameObject.SetActive(false);
			hudBase.transform.FindChild("Right/Change").gameObject.SetActive(false);
			hudBase.transform.FindChild("Right/Second").gameObject.GetComponent<tk2dSprite>().color = new Color(0.0f, 0.0f, 0.8f, 1.0f);
			HUDWatertank.SetActive(false);

			player.GetComponent<PlayerController>().SetSecondWeaponWaterCanon();
			// The player is placed at x 18.0 and walks to 19.4 while the container slides in over
			// 3 s.
			player.transform.position = new Vector3(18.0f, 2.93f, 1.2f);
			// Lifts the right movement limit so the forced move is not blocked.
			player.GetComponent<PlayerController>().ResetMoveLimitRight();
            // 3.5 s outlasts the 3 s container tween, whose oncomplete advances to step 4.
            waitTime = 3.5f;
            isWaitingEnd = false;
			player.GetComponent<PlayerController>().ForceMove("to", 19.4f, 2.93f, 1.7f);
			iTween.MoveTo(container, iTween.Hash("x", 19.8f, "y", 2.46f, "easetype", "linear", "time", 3.0f, "oncomplete", "ProgressStepUp", "oncompletetarget", this.gameObject));
			isExecuted = true;
		}
	}

	void Update_PlayerJump() {
		if(!isExecuted) {
			// The jump is issued once, and the step advances at once; Update_CameraZoomOut then
			// runs on the next dispatched frame.
			player.GetComponent<PlayerController>().ForceJump(0.4f, -0.13f);
			isExecuted = true;
			ProgressStepUp();
		}
	}
	
	void Update_CameraZoomOut() {
		waitTime = 2.5f;
		isWaitingEnd = false;
		// The camera resize and the scroll-layer tweens all take waitTime, 2.5 s, matching the
		// pause before play.
		mainCamera.GetComponent<CameraController>().SetEventCameraSize(21.3f, 2.46f, 1.6f, waitTime, true);
		iTween.MoveAdd(this.gameObject.transform.FindChild("SCROLL_LAYER_1").gameObject, iTween.Hash("y", 0.2f, "easetype", "linear", "time", waitTime));
		iTween.ScaleAdd(this.gameObject.transform.FindChild("SCROLL_LAYER_1").gameObject, iTween.Hash("x", 0.3f, "y", 0.6f, "easetype", "linear", "time", waitTime));
		Transform scroll2 = this.gameObject.transform.FindChild("SCROLL_LAYER_2");
		// Every direct child of SCROLL_LAYER_2 gets the same move and scale offsets.
		foreach(Transform child in scroll2) {
			iTween.MoveAdd(child.gameObject, iTween.Hash("y", -0.25f, "easetype", "linear", "time", waitTime));
			iTween.ScaleAdd(child.gameObject, iTween.Hash("x", 0.1f, "y", 0.15f, "easetype", "linear", "time", waitTime));
		}
		// Step 6 is dispatched once the 2.5 s wait set above has run out.
		ProgressStepUp();
	}
	
	void Update_Play() {
		if(!isExecuted) {
			// Resumes the stage paused in step 0 and enables the container controller a single
			// time.
			stage.GetComponent<StageManager>().PlayResume();
			container.GetComponent<Stage4ContainerBController>().enabled = true;
			isExecuted = true;
		}
		
		// Checked once per whole second: throwers fire every 3, 4, 5 and 6 s, and every 9 s all
		// four fire; a second such as 18 calls SetThrow twice on one thrower, still one throw.
		int currentEventTime = (int)currentStepTime;
		// With lastEventTime at 0, second 0 is skipped; the first throw is molotov1 at 3 s.
		if(lastEventTime != currentEventTime) {
			if(currentEventTime % 3 == 0) {
				molotov1.GetComponent<Stage4MolotovBController>().SetThrow();
			}
			if(currentEventTime % 4 == 0) {
				molotov2.GetComponent<Stage4MolotovBController>().SetThrow();
			}
			if(currentEventTime % 5 == 0) {
				molotov3.GetComponent<Stage4MolotovBController>().SetThrow();
			}
			if(currentEventTime % 6 == 0) {
				molotov4.GetComponent<Stage4MolotovBController>().SetThrow();
			}
			if(currentEventTime % 9 == 0) {
				molotov1.GetComponent<Stage4MolotovBController>().SetThrow();
				molotov2.GetComponent<Stage4MolotovBController>().SetThrow();
				molotov3.GetComponent<Stage4MolotovBController>().SetThrow();
				molotov4.GetComponent<Stage4MolotovBController>().SetThrow();
			}
			lastEventTime = currentEventTime;
		}
	}
	
	void ProgressStepUp() {
		// Also resets currentStepTime, so the play-phase clock starts from 0.
		progressStep++;
		isExecuted = false;
		currentStepTime = 0.0f;
	}
	
	public void DropWatertank(Vector3 pos) {
		// Only the most recently dropped tank is tracked and timed.
		watertank = (GameObject)Instantiate(Resources.Load("Prefabs/Item/watertank", typeof(GameObject)), pos, Quaternion.identity);
		watertank.name = "watertank";
		watertankExistTime = 0.0f;
	}
	
	public void GetWatertank() {
		// Lets the next crossing of x 17.1 start the cutscene.
		isGotWaterCanon = true;
		buildingOpenDoor.SetActive(true);
		HUDWatertank.SetActive(true);
	}
	
	public void OnEventClear() {
		// Each thrower's Die(false) is called, and disabling the component stops further
		// scheduling.
		molotov1.GetComponent<Stage4MolotovBController>().Die(false);
		molotov2.GetComponent<Stage4MolotovBController>().Die(false);
		molotov3.GetComponent<Stage4MolotovBController>().Die(false);
		molotov4.GetComponent<Stage4MolotovBController>().Die(false);
		this.enabled = false;
	}
	
	public void OnEventFail() {
		// The container controller is disabled along with this component.
		molotov1.GetComponent<Stage4MolotovBController>().Laugh();
		molotov2.GetComponent<Stage4MolotovBController>().Laugh();
		molotov3.GetComponent<Stage4MolotovBController>().Laugh();
		molotov4.GetComponent<Stage4MolotovBController>().Laugh();
		container.GetComponent<Stage4ContainerBController>().enabled = false;
		this.enabled = false;
	}
}
