/*
 * Runs a scripted side event as a step machine that Update advances. progressStep selects which
 * Update_ method runs. waitTime and isWaitingEnd pause dispatch for a set time after each step
 * starts. Before the event, the player must pick up a water tank, which GetWatertank records. Once
 * the player then passes x 17.1, the camera and player are moved through a cutscene. The play
 * phase follows, in which molotov throwers are triggered on a whole-second schedule until
 * OnEventClear or OnEventFail disables the component.
 */
using UnityEngine;

public class Stage4SideAEvent : MonoBehaviour {
	GameObject mainCamera;
	GameObject stage;
	GameObject player;
	public GameObject fieldWaterCanonMan;
	GameObject watertank;
	float watertankExistTime;		// 월터탱크의 연속 존재 시간, 일정 시간 이상 경과 시 월터탱크가 소멸됨.
	public bool isGotWaterCanon;
	public GameObject buildingDoorOpen;
	public GameObject HUDWatertank;

	/// <summary>
	/// Seconds left before dispatch resumes; it starts at 0, so the first frame ends the wait at
	/// once and step 0 begins.
	/// </summary>
	float waitTime;
	bool isWaitingEnd;
	/// <summary>
	/// Index into the switch in Update; only ProgressStepUp changes it, either directly or as an
	/// iTween oncomplete callback.
	/// </summary>
	int progressStep;
	float currentStepTime;
	/// <summary>
	/// Guards one-time setup inside a step; ProgressStepUp clears it so the next step's setup runs
	/// once.
	/// </summary>
	bool isExecuted;

	/// <summary>
	/// Last whole second of the play phase that was handled; it defaults to 0, so second 0 is never
	/// handled.
	/// </summary>
	int lastEventTime;

	// Play
	public GameObject container;
	public GameObject wcManA;
	public GameObject molotov1;
	public GameObject molotov2;
	public GameObject molotov3;

	// 워터캐논 풀면 등장하는 말풍선
	public GameObject HUDSBalloon;
	/// <summary>
	/// Counts up while the balloon is shown and hides it at 5 s.
	/// </summary>
	float balloonOnTime;

	void Start () {
		mainCamera = GameObject.Find("Main Camera");
		stage = GameObject.Find("Stage");
		player = GameObject.Find("Player");

		// fieldWaterCanonMan must be assigned in the inspector, or this call throws before any
		// step runs.
		fieldWaterCanonMan.GetComponent<Stage4FieldWaterCanonManController>().SetActive();
	}
	
	void Update () {
		// While waiting, steps are not dispatched and currentStepTime does not advance.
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
				Update_PlayerAppear();
				break;
			case 3:
				Update_CameraToContainer();
				break;
			case 4:
				Update_ContainerMove();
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

			// Reset to 0 by ProgressStepUp, so it measures time spent in the current step outside
			// waits.
			currentStepTime += Time.deltaTime;
		}
	}

	void Update_BeforeStart() {
		// A new field man spawns only when the cannon is not yet held, no tank lies on the ground
		// and the previous man is gone (Unity reports a destroyed object as null).
		if(!isGotWaterCanon && watertank == null && fieldWaterCanonMan == null) {
			fieldWaterCanonMan = (GameObject)Instantiate(Resources.Load("Prefabs/Stage04/FieldWaterCanonMan", typeof(GameObject)));
			float randPosX = Random.Range(0.0f, 10.0f);		// random position x : 0 ~ 10
			fieldWaterCanonMan.transform.position = new Vector3(randPosX, -0.4f, 0.05f);
			fieldWaterCanonMan.GetComponent<Stage4FieldWaterCanonManController>().SetActive();
		}
		
		// Unity's implicit bool is false once the dropped tank has been destroyed, so the timer
		// stops with it.
		if(watertank) {
			watertankExistTime += Time.deltaTime;
			
			// watertank 생성 후 10초가 경과할 때에, 다른 애니메이션을 실행 중이지 않다면 (Take, Disappear) Disappear 애니메이션 하나만 재생시킴.
			if(watertankExistTime >= 10.0f) {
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
					// Runs on the single frame the player crosses x 17.1 holding the cannon;
					// ProgressStepUp below moves to step 1, so this block is not reached again.
					stage.GetComponent<StageManager>().PlayPause();
					stage.GetComponent<StageManager>().SetEnemyMaxCount(0);
					stage.GetComponent<StageManager>().DeleteBaseEnemy();
                    waitTime = 1.0f;
                    isWaitingEnd = false;
					// Pushes the player 0.4 further right over the same 1 s that pauses dispatch.
					player.GetComponent<PlayerController>().ForceMove("add", 0.4f, 0.0f, waitTime);
					ProgressStepUp();
				}
			}
			else
			{
				// Without the cannon, the balloon is shown while the player stands past the
				// trigger line.
				if(!HUDSBalloon.activeInHierarchy)
					HUDSBalloon.SetActive(true);
			
				// Reset on every frame inside the area, so the 5 s countdown below only completes
				// after the player steps back or obtains the cannon.
				balloonOnTime = 0.0f;
			}
		}
		else
		{
			// Clears the one-time guard whenever the player is left of the trigger line.
			isExecuted = false;
		}

		// 계속 타이머가 카운팅 됨.
		if(HUDSBalloon.activeInHierarchy)
		{
			Vector3 vec3 = player.transform.position;
			// Places the balloon above and slightly left of the player in HUD space.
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
			// The 2.5 s wait outlasts the 1.5 s camera tween, so its oncomplete advances the step
			// during the wait and step 2 starts only at 2.5 s.
			waitTime = 2.5f;
	        isWaitingEnd = false;
	        iTween.MoveTo(mainCamera, iTween.Hash("x", 22.2f, "y", 2.85f, "easetype", "easeOutQuad", "time", 1.5f, "oncomplete", "ProgressStepUp", "oncompletetarget", this.gameObject));
						
			isExecuted = true;
		}
	}
	
	void Update_PlayerAppear() {
		if(!isExecuted) {
			player.transform.position = new Vector3(24.13f, 2.2f, 1.5f);
			// Negative x scale mirrors the sprite so the player faces left.
			player.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);

			// indictation.
			player.GetComponent<PlayerController>().SetSecondWeaponWaterCanon();
			// Switches the HUD to show only the second-weapon slot, tinted blue.
			GameObject hudBase = GameObject.Find("HUD/Base");
			hudBase.transform.FindChild("Right/First").gameObject.SetActive(false);
			hudBase.transform.FindChild("Right/Change").gameObject.SetActive(false);
			hudBase.transform.FindChild("Right/Second").gameObject.GetComponent<tk2dSprite>().color = new Color(0.0f, 0.0f, 0.8f, 1.0f);
			HUDWatertank.SetActive(false);

            waitTime = 2.3f;
            isWaitingEnd = false;
			player.GetComponent<PlayerController>().ForceMove("to", 22.59f, 2.2f, 1.5f);
			isExecuted = true;
			// Advances immediately; the 2.3 s wait above delays the next step while ForceMove
			// walks the player.
			ProgressStepUp();
		}
	}

	void Update_CameraToContainer() {
		if(!isExecuted) {
			waitTime = 1.4f;
	        isWaitingEnd = false;
			// Same pattern as the tower shot: a 1.0 s tween within a 1.4 s wait.
			iTween.MoveTo(mainCamera, iTween.Hash("x", 20.1f, "easetype", "easeOutQuad", "time", 1.0f, "oncomplete", "ProgressStepUp", "oncompletetarget", this.gameObject));
			isExecuted = true;
		}
	}

	void Update_ContainerMove() {
		// Has no one-time guard, so it runs on every dispatched frame of step 4; the step changes
		// only when an oncomplete callback from a MoveTo calls ProgressStepUp.
		iTween.MoveTo(container, iTween.Hash("x", 19.8f, "y", 2.4f, "easetype", "linear", "time", 3.0f, "oncomplete", "ProgressStepUp", "oncompletetarget", this.gameObject));
	}

	void Update_CameraZoomOut() {
		waitTime = 2.5f;
		isWaitingEnd = false;
		// The camera resize and the layer tweens below all use the same 2.5 s as the wait, so they
		// finish together before play starts.
		mainCamera.GetComponent<CameraController>().SetEventCameraSize(21.3f, 2.46f, 1.6f, waitTime, true);
		iTween.MoveAdd(this.gameObject.transform.FindChild("SCROLL_LAYER_1").gameObject, iTween.Hash("y", 0.2f, "easetype", "linear", "time", waitTime));
		iTween.ScaleAdd(this.gameObject.transform.FindChild("SCROLL_LAYER_1").gameObject, iTween.Hash("x", 0.3f, "y", 0.6f, "easetype", "linear", "time", waitTime));
		Transform scroll2 = this.gameObject.transform.FindChild("SCROLL_LAYER_2");
		foreach(Transform child in scroll2) {
			iTween.MoveAdd(child.gameObject, iTween.Hash("y", -0.25f, "easetype", "linear", "time", waitTime));
			iTween.ScaleAdd(child.gameObject, iTween.Hash("x", 0.1f, "y", 0.15f, "easetype", "linear", "time", waitTime));
		}
		// Advances at once; step 6 is dispatched when the 2.5 s wait runs out.
		ProgressStepUp();
	}

	void Update_Play() {
		if(!isExecuted) {
			// Clears the player's left and right movement limits before play resumes.
			player.GetComponent<PlayerController>().ResetMoveLimitLeft();
			player.GetComponent<PlayerController>().ResetMoveLimitRight();

			stage.GetComponent<StageManager>().PlayResume();
			container.GetComponent<Stage4ContainerAController>().enabled = true;
			wcManA.GetComponent<Stage4WaterCanonAController>().enabled = true;
			isExecuted = true;
		}
		
		// Whole seconds since Play began; each second is handled once. Throwers fire every 5, 6
		// and 7 s, all three together first at 210 s.
		int currentEventTime = (int)currentStepTime;
		// Because lastEventTime starts at 0, second 0 is skipped and the first throw comes from
		// molotov1 at 5 s.
		if(lastEventTime != currentEventTime) {
			if(currentEventTime % 5 == 0) {
				molotov1.GetComponent<Stage4MolotovAController>().SetThrow();
			}
			if(currentEventTime % 6 == 0) {
				molotov2.GetComponent<Stage4MolotovAController>().SetThrow();
			}
			if(currentEventTime % 7 == 0) {
				molotov3.GetComponent<Stage4MolotovAController>().SetThrow();
			}
			lastEventTime = currentEventTime;
		}
	}

	void ProgressStepUp() {
		// Clearing isExecuted and currentStepTime here is what lets each step's setup run once and
		// gives Update_Play a fresh clock.
		progressStep++;
		isExecuted = false;
		currentStepTime = 0.0f;
	}
	
	public void DropWatertank(Vector3 pos) {
		// Replaces the reference, so only the most recent tank is timed in step 0.
		watertank = (GameObject)Instantiate(Resources.Load("Prefabs/Item/watertank", typeof(GameObject)), pos, Quaternion.identity);
		watertank.name = "watertank";
		// Restarts the 10 s lifetime counted in Update_BeforeStart.
		watertankExistTime = 0.0f;
	}
	
	public void GetWatertank() {
		// Setting the flag lets the next crossing of x 17.1 start the cutscene instead of showing
		// the balloon.
		isGotWaterCanon = true;
		buildingDoorOpen.SetActive(true);
		HUDWatertank.SetActive(true);
	}
	
	// 이벤트 처리가 완료되면 워터캐논맨들이 웃으며 퇴장함.
	public void OnEventClear() {
		// Disabling the component stops Update, so no further throws are scheduled.
		molotov1.GetComponent<Stage4MolotovAController>().Laugh();
		molotov2.GetComponent<Stage4MolotovAController>().Laugh();
		molotov3.GetComponent<Stage4MolotovAController>().Laugh();
		this.enabled = false;
	}
	
	// 플레이어가 받아치면 워터캐논맨들이 쫄아서 룽룽룽 날아감, 더 이상 수류탄 생성을 안 함.
	public void OnEventFail() {
		// Also disables the container controller enabled in Update_Play.
		molotov1.GetComponent<Stage4MolotovAController>().Die(false);
		molotov2.GetComponent<Stage4MolotovAController>().Die(false);
		molotov3.GetComponent<Stage4MolotovAController>().Die(false);
		container.GetComponent<Stage4ContainerAController>().enabled = false;
		this.enabled = false;
	}
}
