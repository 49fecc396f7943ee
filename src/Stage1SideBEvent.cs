/*
 * Runs a stage event in which the building is the target: bringing its life to zero through Crash
 * clears the stage while three molotov throwers attack on schedules keyed to whole seconds. Update
 * uses a wait-then-step loop: each step sets waitTime and the next step runs once it expires.
 * Steps 0 to 2 are the camera intro, 3 is play, 4 runs the clear explosions and 5 is fail. The
 * StageManager is paused in Start and resumed when the wait before play ends, and OnEventClear and
 * OnEventFail both hide the life bar.
 */
using UnityEngine;

public class Stage1SideBEvent : MonoBehaviour {

	GameObject mainCamera;
	GameObject stage;
	GameObject player;
	GameObject enemyRoot;
	GameObject bulletRoot;

	/// <summary>
	/// Counts down the current step's wait; at 0 the first frame ends it at once, so the intro
	/// starts on the frame after.
	/// </summary>
	float waitTime = 0;
	bool isWaitingEnd = false;
	/// <summary>
	/// Advances only outside waits; reset when play starts and on clear, so schedules and explosion
	/// delays count from those points.
	/// </summary>
	float eventRunningTime = 0;

	public GameObject limitObject;
	public GameObject molotov_1;
	public GameObject molotov_2;
	public GameObject molotov_3;
	public GameObject builingLifeBar;

	/// <summary>
	/// Event step: 0 to 2 intro, 3 play, 4 clear, 5 fail.
	/// </summary>
	int updateState = 0;
	/// <summary>
	/// Progress through the clear explosions in Update_Clear, from 0 up to 5.
	/// </summary>
	int clearExplosionStep = 0;
	public GameObject eventBuilding;

	/// <summary>
	/// Last whole second whose throws and car spawn were handled, so each second acts once.
	/// </summary>
	float lastEventTime = -1.0f;
	int maxBuildingLife = 800;
	int curBuildingLife = 800;

	// Use this for initialization
	void Start () 
	{
		mainCamera = GameObject.Find( "Main Camera" );
		stage = GameObject.Find( "Stage" );
		player = GameObject.Find("Player" );
		enemyRoot = GameObject.Find( "EnemyRoot" );
		bulletRoot = GameObject.Find( "BulletRoot" );
		// The stage stays paused through the intro until step 3's wait ends.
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
				// Step 2 sets updateState to 3 before its wait, so play starts once, right after
				// the intro.
				if( updateState == 3 )
				{
					eventRunningTime = 0.0f;
					builingLifeBar.SetActive( true );
					stage.GetComponent<StageManager>().PlayResume();
				}
			}
		}
		else
		{
			switch( updateState )
			{
				case 0:		// 원래 화면으로 줌아웃.
				waitTime = 2f;
				isWaitingEnd = false;
				mainCamera.GetComponent<CameraController>().SetEventCameraSize( 21.4f, 0f, 1f, 1f, true );
				++updateState;
				break;
				
				case 1:		// 건물까지 줌인 및 카메라 이동 
				waitTime = 2.5f;
				isWaitingEnd = false;
				mainCamera.GetComponent<CameraController>().SetEventCameraSize( 21.4f, 0.8f, 1.3f, 1.8f, true );
				++updateState;
				break;
				
				case 2:		// 원래 화면으로 줌아웃.
				{
					waitTime = 3f;
					isWaitingEnd = false;
					// Scene layers and the player, enemy and bullet roots move over waitTime - 1 =
					// 2 seconds, a second before play resumes.
					mainCamera.GetComponent<CameraController>().SetEventCameraSize( 20.5f, 0f, 1.6f, waitTime - 1, true );
					iTween.MoveAdd( gameObject.transform.FindChild("FIXED").gameObject, iTween.Hash( "y", -0.4f, "easetype", "linear", "time", ( waitTime - 1f ) ) );
					iTween.MoveAdd( player, iTween.Hash( "y", -0.4f, "easetype", "linear", "time", ( waitTime - 1f ) ) );
					iTween.MoveAdd( enemyRoot, iTween.Hash( "y", -0.4f, "easetype", "linear", "time", ( waitTime - 1f ) ) );
					iTween.MoveAdd( bulletRoot, iTween.Hash( "y", -0.4f, "easetype", "linear", "time", ( waitTime - 1f ) ) );
					iTween.MoveAdd( gameObject.transform.FindChild("SCROLL_LAYER_1").gameObject, iTween.Hash( "y", 0.2f, "easetype", "linear", "time", ( waitTime - 1f ) ) );
					iTween.ScaleAdd( gameObject.transform.FindChild("SCROLL_LAYER_1").gameObject, iTween.Hash( "x", 0.3f, "y", 0.6f, "easetype", "linear", "time", ( waitTime - 1f ) ) );		
					Transform layer2 = gameObject.transform.FindChild("SCROLL_LAYER_2");
					foreach( Transform child in layer2 )
					{
						iTween.MoveAdd( child.gameObject, iTween.Hash( "y", -0.25f, "easetype", "linear", "time", ( waitTime - 1f ) ) );
						iTween.ScaleAdd( child.gameObject, iTween.Hash( "x", 0.1f, "y", 0.15f, "easetype", "linear", "time", ( waitTime - 1f ) ) );
					}
					limitObject.SetActive( true );
					++updateState;
				}
				break;
				
				case 3:
				Update_Play();
				break;
				
				case 4:
				Update_Clear();
				break;

				case 5:
				Update_Fail();
				break;
			}
			eventRunningTime += Time.deltaTime;
		}
	}

	void Update_Play()
	{
		// Crack overlays switch on only for the band the ratio is in on this frame: below 0.7
		// Crack01, below 0.55 Crack03, below 0.3 Crack05.
		builingLifeBar.GetComponent<EventLifeBarScript>().SetLifeBar((float)curBuildingLife/(float)maxBuildingLife);
		if( ( (float)curBuildingLife/(float)maxBuildingLife ) < 0.3f )
		{
			if( !eventBuilding.transform.FindChild("Crack05").gameObject.activeInHierarchy )
			{
				eventBuilding.transform.FindChild("Crack05").gameObject.SetActive(true);
			}
		}
		else if( ( (float)curBuildingLife/(float)maxBuildingLife ) < 0.55f )
		{
			if( !eventBuilding.transform.FindChild("Crack03").gameObject.activeInHierarchy )
			{
				eventBuilding.transform.FindChild("Crack03").gameObject.SetActive(true);
			}
		} 
		else if( ( (float)curBuildingLife/(float)maxBuildingLife ) < 0.7f )
		{
			if( !eventBuilding.transform.FindChild("Crack01").gameObject.activeInHierarchy )
			{
				eventBuilding.transform.FindChild("Crack01").gameObject.SetActive(true);
			}
		}
		// Zero life clears the stage; the reset to 0 makes timeInt 0 just below, so no throws or
		// cars happen on that frame.
		if( curBuildingLife == 0 )
		{
			stage.GetComponent<StageManager>().OnClear();
			updateState = 4;
			eventRunningTime = 0.0f;
		}
		int timeInt = (int)eventRunningTime;
		if( timeInt == 0 )
		{
			return;
		}
		else if( lastEventTime != timeInt )
		{
			// A player past x 20.7 gets the faster schedule. Example: at second 35 near, %5 and %7
			// match, so molotov_1 and molotov_2 throw; at second 65 near, %5 and %13 both call
			// molotov_1's SetThrow. At second 45 far, %9 and %15 throw molotov_1 and molotov_3.
			if( player.transform.position.x > 20.7f )
			{
				if( timeInt % 5 == 0 )
				{
					molotov_1.GetComponent<Stage1MolotovController>().SetThrow();
				}
				if( timeInt % 7 == 0 )
				{
					molotov_2.GetComponent<Stage1MolotovController>().SetThrow();
				}
				if( timeInt % 9 == 0 )
				{
					molotov_3.GetComponent<Stage1MolotovController>().SetThrow();
				}
				if( timeInt % 13 == 0 )
				{
					
					molotov_1.GetComponent<Stage1MolotovController>().SetThrow();
					molotov_2.GetComponent<Stage1MolotovController>().SetThrow();
					molotov_3.GetComponent<Stage1MolotovController>().SetThrow();
				}
			}
			else
			{
				if( timeInt % 9 == 0 )
				{
					molotov_1.GetComponent<Stage1MolotovController>().SetThrow();
				}
				if( timeInt % 13 == 0 )
				{
					molotov_2.GetComponent<Stage1MolotovController>().SetThrow();
				}
				if( timeInt % 15 == 0 )
				{
					molotov_3.GetComponent<Stage1MolotovController>().SetThrow();
				}
				if( timeInt % 21 == 0 )
				{
					
					molotov_1.GetComponent<Stage1MolotovController>().SetThrow();
					molotov_2.GetComponent<Stage1MolotovController>().SetThrow();
					molotov_3.GetComponent<Stage1MolotovController>().SetThrow();
				}
			}
			// A car spawns every 10 seconds in either case, and no reference to it is kept.
			if( timeInt % 10 == 0 )
			{
				GameObject car = (GameObject)GameObject.Instantiate( Resources.Load("Prefabs/Stage01/Car",typeof(GameObject) ) );
				car.transform.position = new Vector3( 17.5f, -0.8f, 0 );
			}
			lastEventTime = timeInt;
		}
	}
	
	void Update_Clear()
	{
		// Each branch runs once; the later ones wait for 0.7, 1.5, 1.9 and 2.5 s after the clear
		// reset. After step 5, updateState stays 4 and nothing more happens.
		if( clearExplosionStep == 0 )
		{
			iTween.ShakePosition( eventBuilding, new Vector3(0.1f, 0, 0), 1.5f );
			clearExplosionStep++;
		}
		else if( clearExplosionStep == 1 && eventRunningTime > 0.7f )
		{
			GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle( FX_NAME._EXPLOSION_LARGE, new Vector3( 22.07972f, -0.10803376f, 0 ) );
			clearExplosionStep++;
		}
		else if( clearExplosionStep == 2 && eventRunningTime > 1.5f )
		{
			GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle( FX_NAME._EXPLOSION_LARGE, new Vector3( 21.75568f, 0.3147442f, 0 ) );
			clearExplosionStep++;
			// The throwers are removed at the second blast so no molotov is thrown while the
			// building collapses.
			molotov_1.SetActive(false);
			molotov_2.SetActive(false);
			molotov_3.SetActive(false);
		}
		else if( clearExplosionStep == 3 && eventRunningTime > 1.9f )
		{
			GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle( FX_NAME._EXPLOSION_LARGE, new Vector3( 22.26629f, -0.4224359f, 0 ) );
			clearExplosionStep++;
		}
		else if( clearExplosionStep == 4 && eventRunningTime > 2.5f )
		{
			GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle( FX_NAME._EXPLOSION_LARGE, new Vector3( 22.23683f, 0.1183555f, 0 ) );
			clearExplosionStep++;
			// The final blast hides the cracks and the building child and switches the sprite to
			// its destroyed frame.
			eventBuilding.transform.FindChild("Crack01").gameObject.SetActive(false);
			eventBuilding.transform.FindChild("Crack03").gameObject.SetActive(false);
			eventBuilding.transform.FindChild("Crack05").gameObject.SetActive(false);
			eventBuilding.transform.FindChild("event_buildinga").gameObject.SetActive(false);
			eventBuilding.GetComponent<tk2dSprite>().spriteId = eventBuilding.GetComponent<tk2dSprite>().GetSpriteIdByName("event_building_destroyed");	
		}
	}

	void Update_Fail()
	{

	}

	public void OnEventClear()
	{
		builingLifeBar.SetActive( false );
	}

	public void OnEventFail()
	{
		builingLifeBar.SetActive( false );
		updateState = 5;
	}

	/// <summary>
	/// Clamping at 0 lets the == 0 clear test in Update_Play match even on overkill.
	/// </summary>
	public void Crash( int damage )
	{
		Debug.Log( damage );
		curBuildingLife -= damage;
		if( curBuildingLife < 0 )
		{
			curBuildingLife = 0;
		}
	}
}
