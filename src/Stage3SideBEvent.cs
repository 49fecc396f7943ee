/*
 * Runs a hold-out event after a paused two-step intro. A 60 second counter runs while EOD units
 * spawn near the bomb each second, and a disarm meter, curDisarming out of 1000, falls with each
 * DisArming call. If the meter empties, the stage fails and the bomb shrinks away. If the counter
 * reaches zero, the remaining EODs die and a timed chain of four explosions ends in OnClear.
 * Update uses wait flags and a step counter for the intro, then eventRunningTime, which is reset
 * at each phase change and advanced at the end of every event frame.
 */
using UnityEngine;

public class Stage3SideBEvent : MonoBehaviour {

	private GameObject mainCamera;
	private GameObject stage;
	private GameObject player;
	private GameObject enemyRoot;
	private GameObject bulletRoot;
	
	private float waitTime;
	private bool isWaitingEnd;

	private int eventStartStep;
	private bool isEventStartEnd;

	/// <summary>
	/// Whole second of the last EOD spawn. Starting at -1 means no second has been used yet.
	/// </summary>
	private int lastEventTime = -1;

	/// <summary>
	/// Seconds since the current phase began: since play resumed, or since the counter ran out
	/// during the clear sequence.
	/// </summary>
	private float eventRunningTime;

	/// <summary>
	/// Which part of the clear sequence comes next, from 0 up to 5.
	/// </summary>
	private int clearExplosionStep;

	public GameObject limitObject;
	private int limitTime = 60;

	private bool clearDestroy;

	public GameObject bomb;
	public GameObject timeCounter;

	public GameObject disarmimgBar;
	/// <summary>
	/// curDisarming over maxDisarmimg sets the bar, so 1000 DisArming calls empty it. For example,
	/// 750 shows 0.75.
	/// </summary>
	private int maxDisarmimg = 1000;
	private int curDisarming = 1000;
	
	// Use this for initialization
	void Start () {
		mainCamera = GameObject.Find("Main Camera");
		stage = GameObject.Find ("Stage");
		player = GameObject.Find ("Player");
		enemyRoot = GameObject.Find ("EnemyRoot");
		bulletRoot = GameObject.Find ("BulletRoot");

		// 일시정시 메소드 호출 누락 관련 버그픽스
		stage.GetComponent<StageManager> ().PlayPause ();
	}
	
	// Update is called once per frame
	void Update () {
		// waitTime starts at 0, so the first frame ends a wait with isEventStartEnd false and the
		// intro starts on the next frame. The wait after the last step shows the counter and bar,
		// then resumes play.
		if (!this.isWaitingEnd) {
			this.waitTime -= Time.deltaTime;
			
			if(this.waitTime <= 0f){
				this.isWaitingEnd = true;
				
				if(this.isEventStartEnd){
					this.eventRunningTime = 0f;

					this.timeCounter.SetActive(true);
					this.disarmimgBar.SetActive(true);

					this.stage.GetComponent<StageManager>().PlayResume();
				}
			}
		}
		// 이벤트 보스 가운데쯤 진입 후 이벤트 시작
		else if(!isEventStartEnd) {
			switch(eventStartStep){
			case 0:
				this.waitTime = 1.3f;
				this.isWaitingEnd = false;
				// The camera takes waitTime - 0.5, here 0.8 seconds, leaving a half-second hold
				// before the next step.
				this.mainCamera.GetComponent<CameraController>().SetEventCameraSize(21.6f, 0f, 0.9f, waitTime - 0.5f, true);
				this.eventStartStep++;
				break;
			case 1:
				this.waitTime = 1.5f;
				this.isWaitingEnd = false;
				this.mainCamera.GetComponent<CameraController>().SetEventCameraSize(20.5f, 0f, 1.6f, waitTime - 0.5f, true);
				
				iTween.MoveAdd(this.gameObject.transform.FindChild("FIXED").gameObject, iTween.Hash("y", -0.4f, "easetype", "linear", "time", waitTime - 0.5f));
				iTween.MoveAdd(this.player, iTween.Hash("y", -0.4f, "easetype", "linear", "time", waitTime - 0.5f));
				iTween.MoveAdd(this.enemyRoot, iTween.Hash("y", -0.4f, "easetype", "linear", "time", waitTime - 0.5f));
				iTween.MoveAdd(this.bulletRoot, iTween.Hash("y", -0.4f, "easetype", "linear", "time", waitTime - 0.5f));
				
				iTween.MoveAdd(this.gameObject.transform.FindChild("SCROLL_LAYER_1").gameObject, iTween.Hash("y", 0.2f, "easetype", "linear", "time", waitTime - 0.5f));
				iTween.ScaleAdd(this.gameObject.transform.FindChild("SCROLL_LAYER_1").gameObject, iTween.Hash("x", 0.3f, "y", 0.6f, "easetype", "linear", "time", waitTime - 0.5f));

				Transform scroll2 = this.gameObject.transform.FindChild("SCROLL_LAYER_2");
				foreach(Transform child in scroll2){
					iTween.MoveAdd(child.gameObject, iTween.Hash("y", -0.25f, "easetype", "linear", "time", waitTime - 0.5f));
					iTween.ScaleAdd(child.gameObject, iTween.Hash("x", 0.1f, "y", 0.15f, "easetype", "linear", "time", waitTime - 0.5f));
				}

				this.limitObject.SetActive(true);

				this.eventStartStep++;
				isEventStartEnd = true;
				break;
			}
		}
		else {

			// Truncated to whole seconds, so the counter text and spawn checks change once per
			// second.
			int eventTime = (int)eventRunningTime;

			if(!this.clearDestroy){

				this.timeCounter.GetComponent<tk2dTextMesh>().text = (this.limitTime - eventTime).ToString();
				this.timeCounter.GetComponent<tk2dTextMesh>().Commit();
				
				// 시간 다 됐음.
				if(this.limitTime - eventTime == 0){
					// At second 60 the counter hides and the clear branch takes over.
					// eventRunningTime restarts so the explosion timings count from here.
					this.timeCounter.SetActive(false);
					this.clearDestroy = true;
					this.eventRunningTime = 0f;
				}

				// 무력화 진행 중
				this.disarmimgBar.GetComponent<EventLifeBarScript>().SetLifeBar((float)this.curDisarming / (float)this.maxDisarmimg);

				// An empty meter fails the stage. There is no return, so the rest of this frame
				// still runs.
				if(this.curDisarming == 0){
					this.timeCounter.SetActive(false);
					this.enabled = false;
					this.stage.GetComponent<StageManager>().OnFail();
					iTween.ScaleTo(this.bomb, iTween.Hash("x", 0f, "y", 0f, "easetype", "easeInBack", "time", 3f));
				}

				//  플레이 개시 직후에는 생성하지 않음
				// 마지막 등장 시점과 다른 (시간이 바뀐) 시점이면
				if(eventTime != 0 && this.lastEventTime != eventTime){
					
					// Spawns run once per new whole second, never in second 0. There is always one
					// EOD, one more after 20 s, another after 40 s, and a big one when the
					// previous spawn second is a multiple of 10. At second 41 after 40 that makes
					// four.
					GameObject eod = (GameObject)Instantiate (Resources.Load ("Prefabs/Stage03/EOD", typeof(GameObject)));
					float randomX = Random.Range(18f, 19.5f);
					eod.transform.position = new Vector3 (randomX, -0.9097202f, -0.1f);
					eod.transform.parent = GameObject.Find ("EODRoot").transform;
					eod.GetComponent<Stage3EODController>().SetEventScript(this);

					if(eventTime > 20){
							
						GameObject eod2 = (GameObject)Instantiate (Resources.Load ("Prefabs/Stage03/EOD", typeof(GameObject)));
						float randomX2 = Random.Range(18f, 19.5f);
						eod2.transform.position = new Vector3 (randomX2, -0.9097202f, -0.1f);
						eod2.transform.parent = GameObject.Find ("EODRoot").transform;
						eod2.GetComponent<Stage3EODController>().SetEventScript(this);
					}

					if(eventTime > 40){
						
						GameObject eod2 = (GameObject)Instantiate (Resources.Load ("Prefabs/Stage03/EOD", typeof(GameObject)));
						float randomX2 = Random.Range(18f, 19.5f);
						eod2.transform.position = new Vector3 (randomX2, -0.9097202f, -0.1f);
						eod2.transform.parent = GameObject.Find ("EODRoot").transform;
						eod2.GetComponent<Stage3EODController>().SetEventScript(this);
					}

					if(this.lastEventTime % 10 == 0){

						GameObject eod2 = (GameObject)Instantiate (Resources.Load ("Prefabs/Stage03/EOD", typeof(GameObject)));
						float randomX2 = Random.Range(18f, 19.5f);
						eod2.transform.position = new Vector3 (randomX2, -0.9097202f, -0.1f);
						eod2.transform.parent = GameObject.Find ("EODRoot").transform;
						eod2.GetComponent<Stage3EODController>().SetEventScript(this);
						eod2.GetComponent<Stage3EODController>().SetBig();
					}

					this.lastEventTime = eventTime;
				}
			}
			else { // 클리어 시 폭파

				// Step 0 kills every EOD on the first clear frame. Later steps wait for 0.7, 1.5,
				// 1.9 and 2.5 seconds, and the else-if chain lets only one step advance per frame.
				if(this.clearExplosionStep == 0){
					this.clearExplosionStep++;

					foreach (Transform findChild in GameObject.Find ("EODRoot").transform){
						findChild.gameObject.GetComponent<Stage3EODController>().Die(false);
					}
				}
				else if(this.clearExplosionStep == 1 && this.eventRunningTime > 0.7f){

					this.bomb.SetActive(false);

					GameObject.Find ("FXManager").GetComponent<FXManager> ().SpawnParticle (FX_NAME._EXPLOSION_LARGE, 
					                                                                        new Vector3(22.07972f, -0.10803376f, 0f));
					
					this.clearExplosionStep++;
				}
				else if(this.clearExplosionStep == 2 && this.eventRunningTime > 1.5f){
					GameObject.Find ("FXManager").GetComponent<FXManager> ().SpawnParticle (FX_NAME._EXPLOSION_LARGE, 
					                                                                        new Vector3(21.75568f, 0.3147442f, 0f));
					
					this.clearExplosionStep++;
				}

				else if(this.clearExplosionStep == 3 && this.eventRunningTime > 1.9f){

					GameObject.Find ("FXManager").GetComponent<FXManager> ().SpawnParticle (FX_NAME._EXPLOSION_LARGE, 
					                                                                        new Vector3(22.26629f, -0.4224359f, 0f));
					
					this.clearExplosionStep++;
				}

				else if(this.clearExplosionStep == 4 && this.eventRunningTime > 2.5f){
					GameObject.Find ("FXManager").GetComponent<FXManager> ().SpawnParticle (FX_NAME._EXPLOSION_LARGE, 
					                                                                        new Vector3(22.23683f, 0.1183555f, 0f));
					
					this.clearExplosionStep++;
					// The final explosion clears the stage and stops this script.
					this.stage.GetComponent<StageManager>().OnClear();
					this.enabled = false;
				}
			}

			// Advanced after the checks, so each frame acts on the time as it stood at the end of
			// the previous frame.
			this.eventRunningTime += Time.deltaTime;
		}
	}

	/// <summary>
	/// Lowers the meter by one and holds it at 0, so calls after it empties change nothing.
	/// </summary>
	public void DisArming(){
		this.curDisarming--;

		if(this.curDisarming < 0){
			this.curDisarming = 0;
		}
	}

	/// <summary>
	/// Stops the event on a fail, the player's death or a quit, so the hold cannot run on to a clear.
	/// </summary>
	public void OnEventFail(){
		this.enabled = false;
	}
}
