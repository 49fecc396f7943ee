/*
 * Runs a scripted stage in three phases. A three-second wait comes first. Then an active phase
 * spawns enemies and fades a hall wall by player position, ending when the player passes x 32.5. A
 * timed clear sequence then hands over to StageManager.OnClear. Update moves through the phases
 * using isWaitingEnd and isCleared, and spawning runs only on frames where FixedFrameManager
 * reports a physics step. OnEventFail ends the event early, making enemies laugh and stopping
 * Update.
 */
using UnityEngine;

public class Stage6Event : MonoBehaviour {

	private FixedFrameManager FFM;

	private GameObject stage;
	private GameObject player;
	private GameObject enemyRoot;
	private GameObject MONARoot;

	private bool isWaitingEnd;
	private float waitTime = 3.0f;

	private float eventRunningTime;

	//Clear Camera
	private int clearEventStep;

	public GameObject hallWall;

	private int hallWallState;

	public GameObject guardSpawnAreaMin;
	public GameObject guardSpawnAreaMax;

	public GameObject MONASpawnAreaMin;
	public GameObject MONASpawnAreaMax;

	public GameObject smokeShell;
	public GameObject smokeEffect;

	private bool isCleared;

	// Use this for initialization
	private void Start () {
		FFM = GameObject.Find("FixedFrameObject").GetComponent<FixedFrameManager>();

		stage = GameObject.Find("Stage");
		player = GameObject.Find("Player");
		enemyRoot = GameObject.Find("EnemyRoot");
		MONARoot = GameObject.Find("MONARoot");
	}
	
	// Update is called once per frame
	private void Update () {
		if(!isWaitingEnd) {
			waitTime -= Time.deltaTime;

			if(waitTime <= 0.0f) {
				isWaitingEnd = true;
				eventRunningTime = 0.0f;
			}
		}
		else if(!isCleared) {
			// Rolling only on frames where a physics step ran keeps the spawn rate from rising
			// with the rendered frame rate.
			if(FFM.IsFixedFrame()) {
				EnemySpawn();
			}

			// States: 0 wall shown, 1 fading out past 10.5, 2 player past 11, 3 fading in below
			// 11. The gap between 10.5 and 11 means a tween starts only when the player crosses an
			// edge, not on every frame near it.
			switch(hallWallState) {
			case 0:
				if(player.transform.position.x > 10.5f) {
					iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", 1.0f, "onupdate", "SetHallWallAlpha"));
					hallWallState = 1;
				}
				break;

			case 1:
				if(player.transform.position.x > 11.0f) {
					hallWallState = 2;
				}

				if(player.transform.position.x < 10.5f) {
					iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 1.0f, "onupdate", "SetHallWallAlpha"));
					hallWallState = 0;
				}
				break;

			case 2:
				if(player.transform.position.x < 11.0f) {
					iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 1.0f, "onupdate", "SetHallWallAlpha"));
					hallWallState = 3;
				}
				break;

			case 3:
				if(player.transform.position.x < 10.5f) {
					hallWallState = 0;
				}

				if(player.transform.position.x > 11.0f) {
					iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", 1.0f, "onupdate", "SetHallWallAlpha"));
					hallWallState = 2;
				}
				break;
			}

			//Event end
			if(player.transform.position.x > 32.5f) {
				isCleared = true;
				eventRunningTime = 0.0f;
				foreach(Transform child in enemyRoot.transform) {
					// Children without Stage6MONAController must have EnemyMeleeController, or
					// this call throws.
					if(child.gameObject.GetComponent<Stage6MONAController>() != null) {
						child.gameObject.GetComponent<Stage6MONAController>().Run();
					}
					else {
						child.gameObject.GetComponent<EnemyMeleeController>().Die(false);
					}
				}
				Stage6MONAController[] childMona = MONARoot.GetComponentsInChildren<Stage6MONAController>();
				foreach(Stage6MONAController child in childMona) {
					child.Run();
				}
			}
		}
		else {
			// eventRunningTime is 0 on the first clear frame and grows only after these checks. So
			// the jump runs on the second frame, the smoke throw after 1 second, and the smoke
			// burst and OnClear after 2.4 seconds.
			if(clearEventStep == 0 && eventRunningTime > 0.0f) {
				player.GetComponent<PlayerController>().ForceJump(0.5f, 0.5f);
				clearEventStep++;
			}
			else if(clearEventStep == 1 && eventRunningTime > 1.0f) {
				player.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
				smokeShell.SetActive(true);
				player.GetComponent<PlayerController>().ThrowSmoke(smokeShell);
				clearEventStep++;
			}
			else if(clearEventStep == 2 && eventRunningTime > 2.4f) {
				smokeShell.SetActive(false);
				smokeEffect.SetActive(true);
				clearEventStep++;
				stage.GetComponent<StageManager>().OnClear();
			}

			eventRunningTime += Time.deltaTime;
		}
	}

	public void SetHallWallAlpha(float alpha) {
		// iTween calls this by the name given in onupdate, so the name must stay the same.
		hallWall.GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, alpha);
	}

	private void EnemySpawn() {
		GameObject enemy = null;

		if(player.transform.position.x < 18.5f) {
			// Random.Range with ints excludes the top value, so each call spawns with a chance of
			// 1 in enemySpawnChance.
			if(Random.Range(0, stage.GetComponent<StageManager>().enemySpawnChance) == 0) {
				Vector3 pos = player.transform.position;

				// dirNum 0 spawns left and 1 or 2 spawn right, so right is twice as likely. Within
				// 0.5 of an area edge the side is forced away from that edge; the min-edge check
				// runs last, so it wins.
				int dirNum = Random.Range(0, 3);
				if(guardSpawnAreaMax.transform.position.x < pos.x + 0.5f) {
					dirNum = 0;
				}
				if(guardSpawnAreaMin.transform.position.x > pos.x - 0.5f) {
					dirNum = 1;
				}

				// For example, a player at x 5 with distance 1.2 and dirNum 2 gives x 6.2, which
				// is then clamped into the guard area.
				float distance = Random.Range(0.8f, 2.5f);
				if(dirNum == 0) {
					pos.x -= distance;
				}
				else {
					pos.x += distance;
				}
				if(guardSpawnAreaMin.transform.position.x > pos.x) {
					pos.x = guardSpawnAreaMin.transform.position.x;
				}
				if(guardSpawnAreaMax.transform.position.x < pos.x) {
					pos.x = guardSpawnAreaMax.transform.position.x;
				}
				pos.y += 0.6f;

				// Each spawn picks one of three depth lanes: -0.5, -1 or -1.5.
				switch(Random.Range(0, 3)) {
				case 0:
					pos.z = -0.5f;
					break;
				case 1:
					pos.z = -1.0f;
					break;
				case 2:
					pos.z = -1.5f;
					break;
				}

				enemy = (GameObject)Instantiate(Resources.Load("Prefabs/Stage06/Guard", typeof(GameObject)), pos, Quaternion.identity);
			}
		}
		else {
			if(Random.Range(0, stage.GetComponent<StageManager>().enemySpawnChance) == 0) {
				Vector3 pos = player.transform.position;
				// Past x 18.5, MONA always appear 0.7 to 2.5 units to the player's left, clamped
				// into their own area.
				pos.x -= Random.Range(0.7f, 2.5f);
				if(MONASpawnAreaMin.transform.position.x > pos.x) {
					pos.x = MONASpawnAreaMin.transform.position.x;
				}
				if(MONASpawnAreaMax.transform.position.x < pos.x) {
					pos.x = MONASpawnAreaMax.transform.position.x;
				}
				pos.y += 0.6f;

				switch(Random.Range(0, 3)) {
				case 0:
					pos.z = -0.5f;
					break;
				case 1:
					pos.z = -1.0f;
					break;
				case 2:
					pos.z = -1.5f;
					break;
				}

				enemy = (GameObject)Instantiate(Resources.Load("Prefabs/Stage06/MONA", typeof(GameObject)), pos, Quaternion.identity);
				enemy.GetComponent<Stage6MONAController>().IsInstance();
			}
		}

		if(enemy != null) {
			enemy.transform.parent = enemyRoot.transform;
		}
	}

	public void OnEventFail() {
		foreach(Transform child in enemyRoot.transform) {
			// With default options, SendMessage logs an error if a child has no Laugh method.
			child.SendMessage("Laugh");
		}
		Stage6MONAController[] childMona = MONARoot.GetComponentsInChildren<Stage6MONAController>();
		foreach(Stage6MONAController child in childMona) {
			child.Laugh();
		}
		// A quit or a death during the clear sequence stays a fail.
		this.enabled = false;
	}
}
