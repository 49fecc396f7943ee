/*
 * Runs a timed defuse event. A 2 second paused intro lowers the scene and narrows the camera.
 * After that, bomb rocks spawn one at a time at a random x, each flanked by two bombers, and HUD
 * arrows guide the player to the rock. Update moves from the intro wait to the rock loop. If a
 * rock times out, it switches to a one second explosion sequence that fails the stage. Each
 * disarmed rock goes through ResetBombSettedRock, which clears the stage on the fifth. The rock's
 * BombSettedRockAttribute supplies Disarmed, Timeover, detonateTimeLimit and disarmTime, which
 * this script only reads.
 */
using UnityEngine;

public class Stage3SideAEvent : MonoBehaviour {

	private GameObject mainCamera;
	private GameObject HUDRoot;
	private GameObject stage;
	private GameObject player;
	private GameObject enemyRoot;
	private GameObject bulletRoot;
	
	private float waitTime;
	private bool isWaitingEnd;

	private float nextRockAppear = 5f;
	private GameObject bombSettedRock;
	/// <summary>
	/// Counts rocks passed through ResetBombSettedRock; reaching 5 clears the stage.
	/// </summary>
	private int disarmedRockCount;

	private bool isTimeover;

	/// <summary>
	/// How many of the six timeout explosions have fired. Each threshold test also needs a lower
	/// count, so every explosion fires once and in order.
	/// </summary>
	private int explosionCnt;

	public GameObject limitObject;

	private GameObject HUDLeftGo;
	private GameObject HUDRightGo;
	public GameObject HUDTriangle2;
	public GameObject HUDCountdown;
	public GameObject HUDDisarming;
	/// <summary>
	/// Direction flag for SetTriangleAlpha: true while alpha rises, false while it falls.
	/// </summary>
	private bool triangleAlpah;
	
	// Use this for initialization
	void Start () {

		mainCamera = GameObject.Find("Main Camera");
		HUDRoot = GameObject.Find ("HUD");
		stage = GameObject.Find ("Stage");
		player = GameObject.Find ("Player");
		enemyRoot = GameObject.Find ("EnemyRoot");
		bulletRoot = GameObject.Find ("BulletRoot");

		HUDLeftGo = HUDRoot.transform.FindChild ("Base/Left/Go").gameObject;
		HUDRightGo = HUDRoot.transform.FindChild ("Base/Right/Go").gameObject;

		// The same 2 seconds time both the intro tweens and the wait in Update, so play resumes
		// just as the scene stops moving.
		waitTime = 2f;
		stage.GetComponent<StageManager> ().PlayPause ();
		
		CameraController cc = mainCamera.GetComponent<CameraController> ();
		cc.SetEventCameraSize (mainCamera.transform.position.x, 0f, 1.6f, waitTime, false, 11, 20.5f);
		
		iTween.MoveAdd (this.gameObject.transform.FindChild ("FIXED").gameObject, 
		                iTween.Hash ("y", -0.4f, "easetype", "linear", "time", waitTime));
		
		// The player, enemies and bullets drop by the same 0.4 as FIXED, keeping their relative
		// positions.
		iTween.MoveAdd (this.player, iTween.Hash ("y", -0.4f, "easetype", "linear", "time", waitTime));
		iTween.MoveAdd (this.enemyRoot, iTween.Hash ("y", -0.4f, "easetype", "linear", "time", waitTime));
		iTween.MoveAdd (this.bulletRoot, iTween.Hash ("y", -0.4f, "easetype", "linear", "time", waitTime));
		iTween.ScaleAdd (this.gameObject.transform.FindChild ("SCROLL_LAYER_1").gameObject, 
		                 iTween.Hash ("x", 0f, "y", 0.3f, "easetype", "linear", "time", waitTime));
		
		Transform scroll2 = this.gameObject.transform.FindChild("SCROLL_LAYER_2");
		foreach(Transform child in scroll2){
			iTween.MoveAdd (child.gameObject, iTween.Hash ("y", -0.25f, "easetype", "linear", "time", waitTime));
			iTween.ScaleAdd (child.gameObject, iTween.Hash ("x", 0f, "y", 0.15f, "easetype", "linear", "time", waitTime));
		}

		this.limitObject.SetActive (true);
	}
	
	// Update is called once per frame
	void Update () {

		// Play stays paused until this wait runs out. PlayResume is called only once, because
		// isWaitingEnd never returns to false.
		if (!this.isWaitingEnd) {
			this.waitTime -= Time.deltaTime;
			
			if(this.waitTime <= 0f){
				this.isWaitingEnd = true;
				this.stage.GetComponent<StageManager>().PlayResume();
			}
		}
		else if(!this.isTimeover){

			// With no rock present, nextRockAppear counts down and then spawns one. It is 5
			// seconds for the first rock and 3 after each reset.
			if (this.bombSettedRock == null) {
				this.nextRockAppear -= Time.deltaTime;
				
				if (this.nextRockAppear <= 0) {
					this.bombSettedRock = (GameObject)Instantiate (Resources.Load ("Prefabs/Stage03/BombSettedRock", typeof(GameObject)));

					// One random x places the rock and both bombers, so they stay paired. The
					// bombers sit 0.5 to either side, and the right one is mirrored by a negative
					// x scale.
					float randomX = Random.Range(9.802289f, 19.2577f);
					this.bombSettedRock.transform.position = new Vector3 (randomX, -0.4035988f, 0.4f);


					// 봄버 스폰
					GameObject bomber1 = (GameObject)Instantiate (Resources.Load ("Prefabs/Stage03/Bomber", typeof(GameObject)));
					bomber1.transform.position = new Vector3(randomX - 0.5f, -0.4035988f, -0.1f);
					bomber1.transform.parent = GameObject.Find ("BomberRoot").transform;
					bomber1.GetComponent<Stage3BomberController>().SetPinPosition(randomX, true);

					GameObject bomber2 = (GameObject)Instantiate (Resources.Load ("Prefabs/Stage03/Bomber", typeof(GameObject)));
					bomber2.transform.position = new Vector3(randomX + 0.5f, -0.4035988f, -0.1f);
					bomber2.transform.localScale = new Vector3(-1, 1, 1);
					bomber2.transform.parent = GameObject.Find ("BomberRoot").transform;
					bomber2.GetComponent<Stage3BomberController>().SetPinPosition(randomX, false);

					this.HUDCountdown.SetActive(true);
				}
			}
			else {

				// Disarm is tested before timeout, so a rock that reports both counts as disarmed.
				// The return skips the rest of this frame.
				if(this.bombSettedRock.GetComponent<BombSettedRockAttribute>().Disarmed()){

					this.HUDLeftGo.SetActive(false);
					this.HUDRightGo.SetActive(false);
					this.HUDTriangle2.SetActive(false);
					this.HUDCountdown.SetActive(false);
					this.HUDDisarming.SetActive(false);

					this.ResetBombSettedRock();
					return;
				}
				else if(this.bombSettedRock.GetComponent<BombSettedRockAttribute>().Timeover()){

					// On timeout the camera centres on the rock over 0.5 s. waitTime is reused as
					// the 1 second clock for the explosion branch.
					this.mainCamera.GetComponent<CameraController>().SetEventCameraSize(this.bombSettedRock.transform.position.x
					                                                                    , 0f, 1.6f, 0.5f, true);
					this.HUDCountdown.SetActive(false);
					this.isTimeover = true;
					this.waitTime = 1f;
					return;
				}
				else {
					SetCountdownText();
					SetDisarmingGage();
					
					// A positive offset means the rock is to the player's right. Within 2 units,
					// the triangle and gauge appear over the rock in place of the arrows.
					// Otherwise only the arrow on the rock's side shows.
					float offset = this.bombSettedRock.transform.position.x - this.player.transform.position.x;
					
					if(Mathf.Abs(offset) < 2f){
						this.HUDLeftGo.SetActive(false);
						this.HUDRightGo.SetActive(false);
						this.HUDTriangle2.SetActive(true);
						this.HUDDisarming.SetActive(true);
						
						Vector3 point = this.bombSettedRock.transform.FindChild("point").position;
						this.HUDRoot.GetComponent<HUDScript>().SetHUDPosition(this.HUDTriangle2, point);
						
						// The gauge sits 0.149 below the triangle's point.
						point.y -= 0.149f;
						this.HUDRoot.GetComponent<HUDScript>().SetHUDPosition(this.HUDDisarming, point);
					}
					else if(offset > 0){
						this.HUDLeftGo.SetActive(false);
						this.HUDRightGo.SetActive(true);
						this.HUDTriangle2.SetActive(false);
						this.HUDDisarming.SetActive(false);
					}
					else{
						this.HUDLeftGo.SetActive(true);
						this.HUDRightGo.SetActive(false);
						this.HUDTriangle2.SetActive(false);
						this.HUDDisarming.SetActive(false);
					}
				}
			}
		}
		else { // 시간 초과
			// Explosions fire as waitTime falls from 1, at 0.5, 0.4, 0.3 (twice), 0.2 and 0. The
			// ifs are not exclusive, so a long frame fires every due one at once. For example, a
			// drop from 0.45 to 0.25 fires the second, third and fourth together.
			waitTime -= Time.deltaTime;

			if(waitTime <= 0.5f && explosionCnt < 1) {
				GameObject.Find ("FXManager").GetComponent<FXManager> ().SpawnParticle (FX_NAME._EXPLOSION_LARGE, this.bombSettedRock.transform.position);
				explosionCnt++;
			}

			if(waitTime <= 0.4f && explosionCnt < 2) {

				Vector3 position = this.bombSettedRock.transform.position;
				position.x -= 1f;
				position.y -= 0.3f;

				GameObject.Find ("FXManager").GetComponent<FXManager> ().SpawnParticle (FX_NAME._EXPLOSION_LARGE, position);
				explosionCnt++;
			}

			if(waitTime <= 0.3f && explosionCnt < 3) {

				Vector3 position = this.bombSettedRock.transform.position;
				position.x += 0.6f;
				position.y += 0.2f;

				GameObject.Find ("FXManager").GetComponent<FXManager> ().SpawnParticle (FX_NAME._EXPLOSION_LARGE, position);
				explosionCnt++;
			}

			if(waitTime <= 0.3f && explosionCnt < 4) {

				Vector3 position = this.bombSettedRock.transform.position;

				GameObject.Find ("FXManager").GetComponent<FXManager> ().SpawnParticle (FX_NAME._EXPLOSION_LARGE, position);
				explosionCnt++;
			}

			if(waitTime <= 0.2f && explosionCnt < 5) {

				Vector3 position = this.bombSettedRock.transform.position;
				position.x += 1f;
				
				GameObject.Find ("FXManager").GetComponent<FXManager> ().SpawnParticle (FX_NAME._EXPLOSION_LARGE, position);
				explosionCnt++;
			}

			// The last explosion fails the stage and stops this script.
			if(waitTime <= 0f && explosionCnt < 6) {

				Vector3 position = this.bombSettedRock.transform.position;
				position.x += 1.5f;
				position.y -= 0.7f;

				GameObject.Find ("FXManager").GetComponent<FXManager> ().SpawnParticle (FX_NAME._EXPLOSION_LARGE, position);
				explosionCnt++;

				this.stage.GetComponent<StageManager>().OnFail();
				this.enabled = false;
			}
		}
	}

	/// <summary>
	/// Used when a rock is disarmed. It clears the stage on the fifth call, hides the near-rock HUD
	/// and drops the rock reference, so Update spawns the next rock after 3 seconds.
	/// </summary>
	public void ResetBombSettedRock() {
		disarmedRockCount++;
		if (disarmedRockCount == 5) {
			this.stage.GetComponent<StageManager>().OnClear();
			this.enabled = false;
		}

		this.HUDTriangle2.SetActive(false);
		this.HUDDisarming.SetActive(false);

		this.bombSettedRock = null;
		nextRockAppear = 3f;
	}

	/// <summary>
	/// Steps the triangle's alpha by 0.05 per call and turns at 0 and 1, so a full fade takes 20
	/// calls.
	/// </summary>
	private void SetTriangleAlpha() {
		tk2dSprite me = this.HUDTriangle2.GetComponent<tk2dSprite>();
		Color myColor = me.color;
		
		if(this.triangleAlpah){
			myColor.a += 0.05f;
			
			if(myColor.a >= 1f) {
				myColor.a = 1f;
				triangleAlpah = false;
			}
		}
		else {
			myColor.a -= 0.05f;
			
			if(myColor.a <= 0f) {
				myColor.a = 0f;
				triangleAlpah = true;
			}
		}
		
		me.color = myColor;
	}

	private void SetCountdownText() {
		// The time limit is truncated for display, so 3.9 shows 3. At 3 or below the text turns
		// red.
		int countdown =  (int)(this.bombSettedRock.GetComponent<BombSettedRockAttribute>().detonateTimeLimit);

		this.HUDCountdown.GetComponent<tk2dTextMesh> ().text = countdown.ToString ();

		if (countdown <= 3) {
			this.HUDCountdown.GetComponent<tk2dTextMesh> ().color = new Color(1f,0f,0f,1f);
		} 
		else {
			this.HUDCountdown.GetComponent<tk2dTextMesh> ().color = new Color(1f,1f,1f,1f);
		}

		this.HUDCountdown.GetComponent<tk2dTextMesh> ().Commit ();
	}

	private void SetDisarmingGage() {
		// The gauge width is 3 minus disarmTime, used directly as the x scale. A disarmTime of 1
		// gives scale 2, and a disarmTime of 3 gives zero width.
		float percent = 3f - this.bombSettedRock.GetComponent<BombSettedRockAttribute>().disarmTime;

		this.HUDDisarming.transform.localScale = new Vector3 (percent, 1f, 1f);
	}
	
	/// <summary>
	/// Stops every bomber under BomberRoot. OnEventFail does the same.
	/// </summary>
	public void OnEventClear(){

		// 봄버 전부 정지
		foreach (Transform bomber in GameObject.Find ("BomberRoot").transform) {
			bomber.gameObject.GetComponent<Stage3BomberController>().enabled = false;
		}
	}
	
	public void OnEventFail(){

		// 봄버 전부 정지
		foreach (Transform bomber in GameObject.Find ("BomberRoot").transform) {
			bomber.gameObject.GetComponent<Stage3BomberController>().enabled = false;
		}
	}
}
