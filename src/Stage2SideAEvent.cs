/*
 * Runs an escort event: after a camera intro the player walks left to meet a civilian, who then
 * heads right while enemies spawn. The event clears when the civilian reaches x 21.18 and fails if
 * it dies. eventProgressStep drives a wait-then-step loop. The wait after step 1 resumes the
 * paused StageManager and shows the civilian and the HUD "Go" object. While the event runs, a HUD
 * marker tracks the civilian, swapping places with "Go" according to the camera's x.
 */
using UnityEngine;

public class Stage2SideAEvent : MonoBehaviour 
{
	GameObject mainCamera;
	GameObject HUDRoot;
	GameObject player;
	GameObject stage;
	GameObject enemyRoot;
	GameObject bulletRoot;

	public GameObject limitObject;

	float waitTime = 0;
	bool isWaitingEnd = false;
	/// <summary>
	/// Step: 0 and 1 intro, 2 waiting for the player, 3 escort, 4 cleared, 5 failed; no case
	/// handles 5, so it idles.
	/// </summary>
	int eventProgressStep = 0;
	/// <summary>
	/// Advances only inside step 3 and is zeroed on entering it, so spawn timing counts from the
	/// escort's start.
	/// </summary>
	float eventRunningTime = 0;
	public GameObject civil;
	public GameObject HUDCivilPosition;
	GameObject HUDLeftGo;

	/// <summary>
	/// Last whole second handled by the spawn check, so each second spawns at most once.
	/// </summary>
	int lastEventTime = -1;

	// Use this for initialization
	void Start () 
	{
		mainCamera = GameObject.Find("Main Camera");
		HUDRoot = GameObject.Find("HUD");
		player = GameObject.Find("Player");
		stage = GameObject.Find("Stage");
		enemyRoot = GameObject.Find("EnemyRoot");
		bulletRoot = GameObject.Find("BulletRoot");
		HUDLeftGo = GameObject.Find("HUD/Base/Left").transform.FindChild("Go").gameObject;
		stage.GetComponent<StageManager>().PlayPause();
	}
	// Update is called once per frame
	void Update () 
	{
		if( !isWaitingEnd )
		{
			waitTime -= Time.deltaTime;
			if( waitTime <= 0 )
			{
				isWaitingEnd = true;
				// Step 1 sets the step to 2 before its wait, so this runs once, when the intro
				// ends.
				if( eventProgressStep == 2 )
				{
					civil.SetActive( true );
					HUDLeftGo.SetActive( true );
					stage.GetComponent<StageManager>().PlayResume();
				}
			}
		}
		else 
		{
			switch( eventProgressStep )
			{
				case 0:
				waitTime = 2f;
				isWaitingEnd = false;
				mainCamera.GetComponent<CameraController>().SetEventCameraSize( 21.66f, 0.33f, 0.8f, 1.5f, true );
				++eventProgressStep;
				break;

				case 1:
				waitTime = 2;
				isWaitingEnd = false;
				mainCamera.GetComponent<CameraController>().SetEventCameraSize( 20.5f, 0f, 1.4f, waitTime, false, 16.7f, 20.5f );
				iTween.MoveAdd( gameObject.transform.FindChild("FIXED").gameObject, iTween.Hash( "y", -0.4f, "easetype", "linear", "time", ( waitTime - 0.5f ) ) );
				iTween.MoveAdd( player, iTween.Hash( "y", -0.4f, "easetype", "linear", "time", ( waitTime - 0.5f ) ) );
				iTween.MoveAdd( enemyRoot, iTween.Hash( "y", -0.4f, "easetype", "linear", "time", ( waitTime - 0.5f ) ) );
				iTween.MoveAdd( bulletRoot, iTween.Hash( "y", -0.4f, "easetype", "linear", "time", ( waitTime - 0.5f ) ) );
				iTween.MoveAdd( gameObject.transform.FindChild("SCROLL_LAYER_1").gameObject, iTween.Hash( "y", 0.2f, "easetype", "linear", "time", ( waitTime - 0.5f ) ) );
				iTween.ScaleAdd( gameObject.transform.FindChild("SCROLL_LAYER_1").gameObject, iTween.Hash( "x", 0.3f, "y", 0.6f, "easetype", "linear", "time", ( waitTime - 0.5f ) ) );		
				Transform layer2 = gameObject.transform.FindChild("SCROLL_LAYER_2");
				foreach( Transform child in layer2 )
				{
					// The second scroll layer's children move over the full 2 seconds, while
					// everything else above finishes in 1.5.
					iTween.MoveAdd( child.gameObject, iTween.Hash( "y", -0.25f, "easetype", "linear", "time", waitTime ) );
					iTween.ScaleAdd( child.gameObject, iTween.Hash( "x", 0.1f, "y", 0.15f, "easetype", "linear", "time", waitTime ) );
				}
				limitObject.SetActive( true );
				++eventProgressStep;
				break;

				case 2:
				{
					// With the camera left of x 17.07 the "Go" object is hidden and the civilian
					// marker is shown; further right it is the other way round. The
					// activeInHierarchy checks keep the swap to one call per change.
					if( mainCamera.transform.position.x < 17.07f ) 
					{
						if( HUDLeftGo.activeInHierarchy )
						{
							HUDLeftGo.SetActive(false);
							HUDCivilPosition.SetActive(true);
						}
					}
					else 
					{
						if( !HUDLeftGo.activeInHierarchy )
						{
							HUDLeftGo.SetActive(true);
							HUDCivilPosition.SetActive(false);
						}
					}
					if( HUDCivilPosition.activeInHierarchy )
					{
						// The marker sits 0.5 above the civilian.
						Vector3 tmp = civil.transform.position;
						tmp.y += 0.5f;
						HUDRoot.GetComponent<HUDScript>().SetHUDPosition( HUDCivilPosition, tmp );
					}
					// The player reaching x 15.26 or less starts the escort: the civilian's
					// controller is enabled, the enemy cap rises by 6, the spawn chance becomes
					// 50, and the timer restarts.
					if( player.transform.position.x <= 15.26 )
					{
						civil.GetComponent<Stage2CivilAController>().enabled = true;
						stage.GetComponent<StageManager>().AddEnemyMaxCount( 6 );
						stage.GetComponent<StageManager>().SetEnemySpawnChance( 50 );
						eventProgressStep = 3;
						eventRunningTime = 0;
						HUDLeftGo.SetActive( false );
					}
				}
				break;
				
				case 3:
				{
					// Death is checked first; on death the event fails and the case breaks before
					// the arrival and spawn logic run.
					if( civil.GetComponent<Stage2CivilAController>().IsDead() )
					{
						stage.GetComponent<StageManager>().OnFail();
						eventProgressStep = 5;
						break;
					}
					else 
					{
						// Arrival does not break, so the marker update and spawn check still run
						// on this frame.
						if( civil.transform.position.x >= 21.18 )
						{
							mainCamera.GetComponent<CameraController>().SetEventCameraSize( 21.47f, -0.1f, 0.9f, 1, true );
							civil.GetComponent<Stage2CivilAController>().ThrowPackage();
							stage.GetComponent<StageManager>().OnClear();
							eventProgressStep = 4;
						}
						if( HUDCivilPosition.activeInHierarchy )
						{
							Vector3 tmp = civil.transform.position;
							tmp.y += 0.5f;
							HUDRoot.GetComponent<HUDScript>().SetHUDPosition( HUDCivilPosition, tmp );
						}
						// Every 5 seconds of escort time, from second 5 on, ForceSpawn(3) is
						// called.
						int timeInt = (int)eventRunningTime;
						if( timeInt != 0 && lastEventTime != timeInt )
						{
							if( timeInt % 5 == 0){
								stage.GetComponent<StageManager>().ForceSpawn(3);
							}
							lastEventTime = timeInt;
						}
						eventRunningTime += Time.deltaTime;
						break;
					}
				}

				case 4:
				{

				}
				break;
			}
		}
	}

	public void OnEventClear()
	{
	}

	/// <summary>
	/// Any outside fail stops the event; a civilian still alive is told to run.
	/// </summary>
	public void OnEventFail()
	{
		eventProgressStep = 5;
		if( !civil.GetComponent<Stage2CivilAController>().IsDead() )
		{
			civil.GetComponent<Stage2CivilAController>().Run();
		}
	}
}
