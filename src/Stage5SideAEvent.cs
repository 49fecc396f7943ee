/*
 * Runs a timed defence event: after a 2 s delay, a 180 s countdown and a civilian counter appear
 * on the HUD. Each frame, it refreshes both counters and reports failure to StageManager whenever
 * CivilRoot has no children. It also points HUD arrows at every cop that is not dead. Every 10 s
 * it spawns a cop, unless four or more are already under CopRoot. When the countdown reaches 0, it
 * reports a clear, kills the cops and makes the civilians laugh.
 */
using UnityEngine;

public class Stage5SideAEvent : MonoBehaviour {
	GameObject mainCamera;
	GameObject HUDRoot;
	GameObject stage;
	GameObject player;
	GameObject civilRoot;
	GameObject copRoot;
	
	/// <summary>
	/// Delay before the event starts; Update counts it down and then shows the counters.
	/// </summary>
	float waitTime = 2.0f;
	bool isWaitingEnd;

	int limitTime = 180;
	float eventRunningTime;
	/// <summary>
	/// Float compared with a whole-second int; its -1 start lets any second be handled the first
	/// time.
	/// </summary>
	float lastEventTime = -1.0f;
	
	public GameObject timeCounter;
	public GameObject civilCounter;
	public GameObject[] leftNavigator;
	public GameObject[] rightNavigator;
	public GameObject[] downNavigator;

	void Start () {
		mainCamera = GameObject.Find("Main Camera");
		HUDRoot = GameObject.Find("HUD");
		stage = GameObject.Find("Stage");
		player = GameObject.Find("Player");
		civilRoot = GameObject.Find("CivilRoot");
		copRoot = GameObject.Find("CopRoot");
	}
	
	void Update () {
		if(!isWaitingEnd) {
			waitTime -= Time.deltaTime;
			if(waitTime <= 0) {
				isWaitingEnd = true;
				eventRunningTime = 0.0f;
				
				// set HUD active.
				civilCounter.SetActive(true);
				timeCounter.SetActive(true);
			}
		} else if(isWaitingEnd) {
			// Truncated to whole seconds, so the displayed time changes once per second.
			int currentEventTime = (int)eventRunningTime;

			// 타이머 갱신, 3분-현재 경과 시간
			int min = (limitTime-currentEventTime) / 60;
			int sec = (limitTime-currentEventTime) % 60;
			string str;
			
			if(sec < 10) {
				str = "0" + min + " : 0" + sec;
			} else {
				str = "0" + min + " : " + sec;
			}
			timeCounter.GetComponent<tk2dTextMesh>().text = str;
			timeCounter.GetComponent<tk2dTextMesh>().Commit();
			
			// 시민 수 갱신
			civilCounter.GetComponent<tk2dTextMesh>().text = civilRoot.transform.childCount.ToString();
			civilCounter.GetComponent<tk2dTextMesh>().Commit();
			// Checked every frame while the component is enabled, so OnFail is called on each such
			// frame with no civilians left.
			if(civilRoot.transform.childCount == 0) {
				stage.GetComponent<StageManager>().OnFail();
			}
			
			SetCopNavigator();
			
			// 만약 정해진 시간이 경과하면
			if(limitTime-currentEventTime == 0) {
				timeCounter.SetActive(false);
				this.enabled = false;
				stage.GetComponent<StageManager>().OnClear();
				
				foreach(Transform child in copRoot.transform) {
					child.GetComponent<Stage5CopController>().Die(false);
				}
				foreach(Transform child in civilRoot.transform) {
					child.GetComponent<Stage5CivilAController>().Laugh();
				}
				return;
			}
			
			// 아직 이벤트를 생성하지 않아도 되는 0초는 건너뜀.
			// 이벤트를 10초에 한 번씩 생성함.
			if(currentEventTime != 0 && lastEventTime != currentEventTime) {
				// The child count includes any cop under CopRoot, so spawning pauses while four or
				// more exist.
				if(currentEventTime % 10 == 0 && copRoot.transform.childCount < 4) {
					float cPosX = Random.Range(-9.0f, 8.0f);
					// Example: player at 0.5, roll 1.0, gap 0.5 < 1.5, so x becomes 3.0; shifts
					// can place a cop outside the -9..8 roll range.
					if(Mathf.Abs(cPosX - player.transform.position.x) < 1.5f) {
						if(cPosX > 0) {
							cPosX += 2.0f;
						} else {
							cPosX -= 2.0f;
						}
					}
					GameObject cop = (GameObject)Instantiate(Resources.Load("Prefabs/Stage05/Cop", typeof(GameObject)));
					cop.transform.position = new Vector3(cPosX, -0.51f, -3.0f);
					cop.transform.parent = copRoot.transform;
				}
					
				lastEventTime = currentEventTime;
			}
				
			eventRunningTime += Time.deltaTime;
		}
	}
	
	void SetCopNavigator() {
		// 초기화
		for(int i = 0; i < 5; i++) {
			leftNavigator[i].SetActive(false);
			rightNavigator[i].SetActive(false);
			downNavigator[i].SetActive(false);
		}
		
		int index = 0;
		
		foreach(Transform child in copRoot.transform) {
			// 죽지 않은 경찰만 처리
			if(!child.GetComponent<Stage5CopController>().IsDead()) {
				// 카메라 - collider 간 x0 좌표 차 = diff
                float diff = child.position.x - mainCamera.transform.position.x;


                // Within 1.5 of the camera centre, a down arrow is used instead of a side arrow.
                if (Mathf.Abs (diff) > 1.5f)
                    {
                        // 위치가 중점으로부터 오른쪽에 있을 때
                        if (diff > 0.0f)
                        {
                            rightNavigator[index].SetActive(true);
                            Vector3 vec3 = rightNavigator[index].transform.localPosition;
                            
							if(Mathf.Abs(diff) > 5.0f) {
                                vec3.y = 0.5f;
							} else {
								// Example: diff 3 gives y 0.14; at diff 5 the formula gives 0.5,
								// matching the cap above.
								vec3.y = 0.18f * Mathf.Abs(diff) - 0.4f;
                            }
                            rightNavigator[index].transform.localPosition = vec3;
                        }
                        // 위치가 중점으로부터 왼쪽에 있을 때
                        else
                        {
                            leftNavigator[index].SetActive(true);
                            Vector3 vec3 = leftNavigator[index].transform.localPosition;
                                
							if(Mathf.Abs(diff) > 5.0f) {
                                vec3.y = 0.5f;
							} else {
								vec3.y = 0.18f * Mathf.Abs(diff) - 0.4f;
                            }
                            leftNavigator[index].transform.localPosition = vec3;
                        }
                    }
                else
                    {
                        downNavigator[index].SetActive(true);
                        Vector3 vec3 = child.position;
                        vec3.y += 0.55f;                       
                        // Keeps the down arrow 0.55 above the cop through HUDScript.
                        HUDRoot.GetComponent<HUDScript>().SetHUDPosition(downNavigator[index], vec3);
                    }
                            
				// Slots are counted only for living cops, so arrows fill from slot 0 upward.
				index++;
			}
		}
	}

	public void OnEventClear() {
	}
	
	public void OnEventFail() {
		timeCounter.SetActive(false);
		// Disabling stops Update, so the timer, spawning and fail checks end.
		this.enabled = false;
		
		foreach(Transform child in copRoot.transform) {
			child.GetComponent<Stage5CopController>().Laugh();
		}
		foreach(Transform child in civilRoot.transform) {
			child.GetComponent<Stage5CivilAController>().Crouch();
		}
	}
}
