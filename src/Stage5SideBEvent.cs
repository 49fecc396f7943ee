/*
 * Runs a timed survival event: after 2 s, a 180 s countdown appears. Every 10 s, three fixed
 * civilian prefabs spawn at random x positions under CivilRoot. ActivePenalty raises the enemy
 * limits through StageManager for 10 s, and civilian spawning stops while it lasts. When time runs
 * out, it reports a clear; OnEventClear and OnEventFail end the event and act on every civilian.
 */
using UnityEngine;

public class Stage5SideBEvent : MonoBehaviour {
	GameObject stage;
	GameObject civilRoot;
	
	float waitTime = 2.0f;
	bool isWaitingEnd;
	
	int limitTime = 180;
	float eventRunningTime;
	/// <summary>
	/// Float holding the last whole second handled; -1 means none yet.
	/// </summary>
	float lastEventTime = -1.0f;

	/// <summary>
	/// While true, the 10 s spawn check is skipped and penaltyTime counts down instead.
	/// </summary>
	bool penaltyActivity;
	float penaltyTime;
	
	public GameObject timeCounter;

	void Start () {
		stage = GameObject.Find("Stage");
		civilRoot = GameObject.Find("CivilRoot");
	}
	
	void Update () {
		if(!isWaitingEnd) {
			waitTime -= Time.deltaTime;
			if(waitTime <= 0) {
				isWaitingEnd = true;
				eventRunningTime = 0.0f;
				timeCounter.SetActive(true);
			}
		}
		else if(isWaitingEnd) {
			// 초기화
			int currentEventTime = (int)eventRunningTime;
			// 타이머 갱신, 3분-현재 경과 시간
			int min = (limitTime - currentEventTime) / 60;
			int sec = (limitTime - currentEventTime) % 60;
			string str;
			
			if(sec < 10) {
				str = "0" + min + " : 0" + sec;
			} else {
				str = "0" + min + " : " + sec;
			}
			timeCounter.GetComponent<tk2dTextMesh>().text = str;
			timeCounter.GetComponent<tk2dTextMesh>().Commit();
			
			// 만약 정해진 시간이 경과하면
			if(limitTime-currentEventTime == 0) {
				timeCounter.SetActive(false);
				this.enabled = false;
				stage.GetComponent<StageManager>().OnClear();
				return;
			}
			
			// 아직 이벤트를 생성하지 않아도 되는 0초는 건너뜀.
			if(currentEventTime != 0) {
				// penalty 처리
				if(penaltyActivity) {
					penaltyTime -= Time.deltaTime;
					if(penaltyTime <= 0)
						InactivePenalty();
				}
				// 이벤트를 10초에 한 번씩 생성함.
				else if(lastEventTime != currentEventTime) {
					if(currentEventTime % 10 == 0) {
						// Always spawns one of each of the three prefabs, each at its own random x
						// in -7..6.
						for(int i = 0; i < 3; i++) {
							GameObject civil = null;
							if(i == 0)
								civil = (GameObject)Instantiate(Resources.Load("Prefabs/Stage05/Civil5B_HW", typeof(GameObject)));
							else if(i == 1)
								civil = (GameObject)Instantiate(Resources.Load("Prefabs/Stage05/Civil5B_OW", typeof(GameObject)));
							else if(i == 2)
								civil = (GameObject)Instantiate(Resources.Load("Prefabs/Stage05/Civil5B_ST", typeof(GameObject)));
							float civilPosX = Random.Range(-7.0f, 6.0f);
							civil.transform.position = new Vector3(civilPosX, -0.51f, -3.0f);
							civil.transform.parent = civilRoot.transform;
						}
					}
					
					lastEventTime = currentEventTime;
				}
			}
			
			eventRunningTime += Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Adds 10 to the enemy cap, subtracts 50 from spawn chance and forces 10 spawns for 10 s;
	/// calling again mid-penalty restarts the timer and forces the spawns again.
	/// </summary>
	public void ActivePenalty() {
		if(!penaltyActivity) {
			stage.GetComponent<StageManager>().AddEnemyMaxCount(10);
			stage.GetComponent<StageManager>().AddEnemySpawnChance(-50);
		}
		stage.GetComponent<StageManager>().ForceSpawn(10);
		penaltyTime = 10.0f;
		penaltyActivity = true;
	}
	
	void InactivePenalty() {
		// Reverses ActivePenalty's changes; it runs only from Update when penaltyTime reaches 0.
		stage.GetComponent<StageManager>().AddEnemyMaxCount(-10);
		stage.GetComponent<StageManager>().AddEnemySpawnChance(50);
		penaltyActivity = false;
	}
	
	public void OnEventClear() {
		// Stops Update, so the countdown and any running penalty timer freeze.
		this.enabled = false;
		timeCounter.SetActive(false);
		foreach(Transform child in civilRoot.transform) {
			child.gameObject.GetComponent<Stage5CivilBController>().Die(false);
		}
	}
	
	public void OnEventFail() {
		this.enabled = false;
		timeCounter.SetActive(false);
		foreach(Transform child in civilRoot.transform) {
			child.gameObject.GetComponent<Stage5CivilBController>().Laugh();
		}
	}
}
