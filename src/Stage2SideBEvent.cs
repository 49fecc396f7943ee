/*
 * Runs a scripted side event. It pauses the stage, steps the camera and scene through a timed
 * intro, then lets the player carry a package past a fixed x. There it counts down and blows off
 * the lowest remaining part of a structure. Update is a three-phase state machine built on
 * waitTime, isWaitingEnd, isEventStartEnd and eventStartStep: each intro step arms a new wait, and
 * the wait branch resumes play only once step 4 is reached. GetPackage, ResetCivil,
 * ShowPackegeTarget and OnEventFail are the outside entry points, and destroying part_03 calls
 * OnClear on the StageManager.
 */
using UnityEngine;

public class Stage2SideBEvent : MonoBehaviour {

	private GameObject mainCamera;
	private GameObject stage;
	private GameObject player;
	private GameObject enemyRoot;
	private GameObject bulletRoot;

	private float waitTime;
	private bool isWaitingEnd;
	private bool isEventStartEnd;
	/// <summary>
	/// Next intro step for Update. It runs 0 to 3 and rests at 4, the value the wait branch checks
	/// before resuming play.
	/// </summary>
	private int eventStartStep;

	private GameObject civil;
	/// <summary>
	/// Seconds until the next civil spawns. It only counts down while no civil exists, and
	/// ResetCivil sets it back to 10.
	/// </summary>
	private float nextCivilAppear = 5f;

	private bool gotPackage;

	public GameObject limitObject;

	public GameObject settedPackage;
	private float settedPackageTime;
	public GameObject HUDPackage;

	public GameObject FX_BombPoint;

	public GameObject destroyPart;
	public GameObject workers;

	public GameObject FX_Explosion;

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
		// waitTime starts at 0, so the first frame ends the wait at once with eventStartStep still
		// 0, and the intro switch begins on the next frame.
		if (!this.isWaitingEnd) {
			this.waitTime -= Time.deltaTime;
			
			if(this.waitTime <= 0f){
				this.isWaitingEnd = true;
				
				// Step 4 is reached only after the last intro wait, so the workers are switched on
				// and play resumes once, when the intro is over.
				if(this.eventStartStep == 4){

					foreach(Transform obj in this.workers.transform){
						obj.gameObject.GetComponent<Stage2WorkerBController>().enabled = true;
					}

					this.stage.GetComponent<StageManager>().PlayResume();
				}
			}
		}
		// 이벤트 보스 가운데쯤 진입 후 이벤트 시작
		else if(!isEventStartEnd) {
			switch(eventStartStep){
			case 0:
				this.waitTime = 4f;
				this.isWaitingEnd = false;
				this.mainCamera.GetComponent<CameraController>().SetEventCameraSize(21.4f, 1.83f, 1.6f, 3.5f, true);
				this.eventStartStep++;
				break;
			case 1:
				this.waitTime = 2f;
				this.isWaitingEnd = false;
				this.mainCamera.GetComponent<CameraController>().SetEventCameraSize(20f, 1.83f, 1.6f, 2f, true);
				this.eventStartStep++;
				break;
			case 2:
				this.waitTime = 1.5f;
				this.isWaitingEnd = false;
				this.mainCamera.GetComponent<CameraController>().SetEventCameraSize(18.9f, 0.6f, 1.2f, 1.5f, true);
				this.eventStartStep++;
				break;
			case 3:

				this.waitTime = 3f;
				this.isWaitingEnd = false;
				// The camera settles over the full 3 second wait, while the tweens below take
				// waitTime - 1, that is 2 seconds, ending a second before play resumes.
				this.mainCamera.GetComponent<CameraController>().SetEventCameraSize(20.5f, 0f, 2f, waitTime, true);
				
				// FIXED, the player, enemies and bullets all drop by the same 0.4, so their
				// positions relative to each other stay the same.
				iTween.MoveAdd(this.gameObject.transform.FindChild("FIXED").gameObject, iTween.Hash("y", -0.4f, "easetype", "linear", "time", waitTime - 1));
				iTween.MoveAdd(this.player, iTween.Hash("y", -0.4f, "easetype", "linear", "time", waitTime - 1));
				iTween.MoveAdd(this.enemyRoot, iTween.Hash("y", -0.4f, "easetype", "linear", "time", waitTime - 1));
				iTween.MoveAdd(this.bulletRoot, iTween.Hash("y", -0.4f, "easetype", "linear", "time", waitTime - 1));

				iTween.MoveAdd(this.gameObject.transform.FindChild("SCROLL_LAYER_1").gameObject, iTween.Hash("y", 0.2f, "easetype", "linear", "time", waitTime - 1));
				iTween.ScaleAdd(this.gameObject.transform.FindChild("SCROLL_LAYER_1").gameObject, iTween.Hash("x", 0.3f, "y", 0.6f, "easetype", "linear", "time", waitTime - 1));

				Transform scroll2 = this.gameObject.transform.FindChild("SCROLL_LAYER_2");
				foreach(Transform child in scroll2){
					iTween.MoveAdd(child.gameObject, iTween.Hash("y", -0.25f, "easetype", "linear", "time", waitTime - 1));
					iTween.ScaleAdd(child.gameObject, iTween.Hash("x", 0.1f, "y", 0.15f, "easetype", "linear", "time", waitTime - 1));
				}

				this.limitObject.SetActive(true);

				this.eventStartStep++;
				isEventStartEnd = true;
				break;
			}
		}
		else {

			if (this.civil == null) {
				this.nextCivilAppear -= Time.deltaTime;
				
				if (this.nextCivilAppear <= 0) {
					this.civil = (GameObject)Instantiate (Resources.Load ("Prefabs/Stage02/CivilB", typeof(GameObject)));
					this.civil.transform.position = new Vector3 (18.61599f, -0.8378147f, -0.1f);
				}
			}
			
			// 이벤트 중일때 설치물 훔치기
			if (this.gotPackage) {
				
				// Past x 21.81 the package is set down: the HUD icon is hidden, the timer is
				// zeroed and the text is primed with 3 before the package is shown.
				Vector3 pos = this.player.transform.position;

				// 도망치기
				if (pos.x >= 21.81f) {
					this.gotPackage = false;
					this.HUDPackage.SetActive (false);
					this.settedPackageTime = 0;
					this.settedPackage.transform.FindChild ("countdown").gameObject.GetComponent<tk2dTextMesh> ().text = "3";
					this.settedPackage.transform.FindChild ("countdown").gameObject.GetComponent<tk2dTextMesh> ().Commit ();
					// Showing the package starts the countdown block below in this same frame,
					// since that block tests activeInHierarchy right after.
					this.settedPackage.SetActive (true);
				}
			}

			// 폭탄 설치됨
			if (this.settedPackage.activeInHierarchy) {

				this.settedPackageTime += Time.deltaTime;

				// Truncation toward zero keeps each digit for one second and shows 0 only after 3
				// seconds. For example, 0.5 s shows 3, 2.2 s shows 1, and 3.1 s shows 0, which
				// detonates.
				int time = (int)(4-this.settedPackageTime);

				this.settedPackage.transform.FindChild ("countdown").gameObject.GetComponent<tk2dTextMesh> ().text = time.ToString();
				this.settedPackage.transform.FindChild ("countdown").gameObject.GetComponent<tk2dTextMesh> ().Commit ();

				if (time <= 0) {

					GameObject targetPropeller = null;

					// Only children with local y under 2 can be picked, and the lowest of those
					// becomes the target.
					float lowestY = 2f;

					// destroy part 라는 놈과 fixed 라는 놈 밑에 두가지가 있음. 가장 낮은 놈 찾음.
					foreach (Transform destroyed in this.destroyPart.transform){

						// 해당 놈이 상자가 아닐때
						if(destroyed.name != "bar"){

							// 지금까지 최저보다 낮은 놈
							if(destroyed.localPosition.y < lowestY){
								targetPropeller = destroyed.gameObject;
								lowestY = destroyed.localPosition.y;
							}
						}
					}

					// Blowing off part_03 clears the stage: StageManager is told, this script
					// stops updating and every worker dies.
					if(targetPropeller.name == "part_03"){
						this.stage.GetComponent<StageManager>().OnClear();
						this.enabled = false;

						foreach (Transform findChild in this.workers.transform){
							findChild.gameObject.GetComponent<Stage2WorkerBController>().Die(false);
						}
					}

					// Unity's Destroy acts at the end of the frame, so the next detonation's
					// search no longer sees this part and picks the next lowest one.
					Destroy(targetPropeller);

					iTween.MoveAdd(this.destroyPart, iTween.Hash("y", -0.4688544, "easetype", "easeOutBounce", "time", 1.5f));
					iTween.MoveAdd(this.workers, iTween.Hash("y", -0.4688544, "easetype", "easeOutBounce", "time", 1.5f));

					GameObject.Find ("FXManager").GetComponent<FXManager> ().SpawnParticle (FX_NAME._EXPLOSION_SMOKE, this.FX_Explosion.transform.position);

					// Hiding the package stops the countdown. Another blast needs GetPackage and
					// another trip past the drop line.
					this.settedPackage.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Removes the current civil and sets a 10 second delay before Update spawns the next one.
	/// </summary>
	public void ResetCivil() {
		Destroy (this.civil);
		this.civil = null;
		this.nextCivilAppear = 10f;
	}

	public void GetPackage() {
		this.gotPackage = true;
		HUDPackage.SetActive (true);
	}

	public void ShowPackegeTarget(){
		GameObject.Find ("FXManager").GetComponent<FXManager> ().SpawnParticle (FX_NAME._GOLDRING, 
		                                                       this.FX_BombPoint.transform.position);
	}

	public void OnEventClear(){
	}

	/// <summary>
	/// Stops this script and every worker controller, freezing the event in place.
	/// </summary>
	public void OnEventFail(){
		this.enabled = false;

		foreach (Transform findChild in this.workers.transform){
			findChild.gameObject.GetComponent<Stage2WorkerBController>().enabled = false;
		}
	}
}
