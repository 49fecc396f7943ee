/*
 * Runs a scripted stage event in which a building must hold out until a countdown reaches zero.
 * Update alternates between counting down waitTime and, once it runs out, running the step picked
 * by updateState: steps 0 to 2 play camera and scene-shift intro moves, 3 runs play, 4 is clear, 5
 * is fail and 6 idles. Damage reaches the building only through Crash. The StageManager is paused
 * in Start and resumed when the intro's last wait ends, and OnEventFail can force the fail step
 * from outside.
 */
using UnityEngine;

public class Stage1SideAEvent : MonoBehaviour {

	GameObject mainCamera;
	GameObject stage;
	GameObject player;
	GameObject enemyRoot;
	GameObject bulletRoot;

	/// <summary>
	/// Seconds left before the next step runs; it starts at 0, so the first frame ends the wait and
	/// step 0 runs on the frame after.
	/// </summary>
	float waitTime = 0;
	bool isWaitingEnd = false;
	/// <summary>
	/// Advances only outside waits and is reset to 0 when play starts and again on clear or fail,
	/// so the timer and the fail explosion delays each count from their own start.
	/// </summary>
	float eventRunningTime = 0;

	public GameObject limitObject;
	public GameObject timeCounter;
	public GameObject builingLifeBar;
	public GameObject APC;
	public GameObject eventBuilding;
	
	GameObject car = null;

	/// <summary>
	/// Event step: 0 to 2 intro, 3 play, 4 clear, 5 fail, 6 finished.
	/// </summary>
	int updateState = 0;
	/// <summary>
	/// Progress through the timed fail explosions in Update_Fail, from 0 up to 5.
	/// </summary>
	int failExplosionStep = 0;
	/// <summary>
	/// Last whole second that the spawn check handled, so each second spawns at most once; -1
	/// matches no real second.
	/// </summary>
	float lastEventTime = -1;
	public int limitTime = 100;
	/// <summary>
	/// Damage from Crash is taken off curBuildingLife, and the ratio of the two drives the life bar
	/// and the crack overlays.
	/// </summary>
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
		// The stage stays paused through the intro and resumes only when step 3's wait ends.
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
				// Step 2 sets updateState to 3 before its wait, so this block runs once, when the
				// intro's last wait ends, and starts play.
				if( updateState == 3 )
				{
					eventRunningTime = 0.0f;
					timeCounter.SetActive( true );
					builingLifeBar.SetActive( true );
					APC.SetActive( true );
					stage.GetComponent<StageManager>().PlayResume();
				}
			}
		}
		else
		{
			switch( updateState )
			{
				case 0:		// 원래 화면으로 줌아웃.
				waitTime = 1.5f;
				isWaitingEnd = false;
				mainCamera.GetComponent<CameraController>().SetEventCameraSize( 21.4f, 0.8f, 1f, 1f, true );
				++updateState;
				break;

				case 1:		// 건물까지 줌인 및 카메라 이동 
				waitTime = 2.3f;
				isWaitingEnd = false;
				mainCamera.GetComponent<CameraController>().SetEventCameraSize( 21.4f, 0.8f, 1.3f, 1.8f, true );
				++updateState;
				break;

				case 2:		// 원래 화면으로 줌아웃.
				{
					waitTime = 3f;
					isWaitingEnd = false;
					mainCamera.GetComponent<CameraController>().SetEventCameraSize( 20.5f, 0f, 1.6f, waitTime - 1, true );
					// The fixed layer and the player, enemy and bullet roots shift down 0.4 while
					// the first scroll layer rises and grows, each over waitTime - 1 = 2 seconds,
					// so the move ends a second before play resumes.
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
				
				case 6:
				break;
			}
			eventRunningTime += Time.deltaTime;
		}
	}
	
	void Update_Play()
	{
		// Time left is limitTime minus whole seconds run. Example: at 38.6 s, 62 s remain, giving
		// minute 1 and second 2, shown as "01 : 02"; at 75 s, 25 remain, shown as "00 : 25".
		int timeInt = (int)eventRunningTime;
		int minInt = ( limitTime - timeInt ) / 60;
		int secInt = ( limitTime - timeInt ) % 60;
		string timeStr = "";
		if ( secInt < 10 )
		{
			timeStr = "0" + minInt + " : " + "0" + secInt;
		}
		else
		{
			timeStr = "0" + minInt + " : " + secInt;
		}
		timeCounter.GetComponent<tk2dTextMesh>().text = timeStr;
		timeCounter.GetComponent<tk2dTextMesh>().Commit();

		// Reaching zero remaining seconds is the clear condition: the stage clears, the APC breaks
		// and stops, any live car is frozen and a large explosion plays at the APC.
		if( limitTime - timeInt == 0 )
		{
			updateState = 4;
			stage.GetComponent<StageManager>().OnClear();
			eventRunningTime = 0.0f;
			timeCounter.SetActive( false );
			APC.GetComponent<Stage1APCController>().SetBroken();
			APC.GetComponent<Stage1APCController>().enabled = false;
			if( car != null )
			{
				car.GetComponent<Stage1CarController>().enabled = false;
			}
			GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle( FX_NAME._EXPLOSION_LARGE, APC.transform.position );
		}
		else 
		{
			// Only the crack for the band the ratio is in on this frame is switched on, and none
			// are switched off here. Example: 500/800 = 0.625 shows Crack01, while a drop straight
			// from 0.8 to 0.2 shows only Crack05.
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
			// Zero life fails the event; eventRunningTime is reset so Update_Fail's explosion
			// delays count from this moment.
			if( curBuildingLife == 0 )
			{
				updateState = 5;
				stage.GetComponent<StageManager>().OnFail();
				eventRunningTime = 0.0f;
			}
			// Second 0 is skipped, so a car spawns at each multiple of 10 seconds from second 10
			// on.
			if( timeInt == 0 )
			{
				return;
			}
			else if( lastEventTime != timeInt )
			{
				if( timeInt % 10 == 0 )
				{
					// car holds the last spawned car; in Unity a destroyed object compares equal
					// to null, so this logs only when the previous car is still alive.
					if( car != null )
					{
						Debug.Log("ERROR!! : Car Exist");
					}
					car = (GameObject)GameObject.Instantiate( Resources.Load("Prefabs/Stage01/Car",typeof(GameObject) ) );
					car.transform.position = new Vector3( 17.5f, -0.8f, 0 );
				}
				lastEventTime = timeInt;
			}
		}
	}

	void Update_Clear()
	{

	}

	void Update_Fail()
	{
		// A fail reached with life left, for example through OnEventFail, skips the building
		// explosion and goes straight to the finished step.
		if( curBuildingLife > 0 )
		{
			updateState = 6;
		}
		else if( failExplosionStep == 0 )
		{
			// Each branch runs once and advances the step; the later ones wait until 0.7, 1.5, 1.9
			// and 2.5 s after the fail reset.
			iTween.ShakePosition( eventBuilding, new Vector3(0.1f, 0, 0), 1.5f );
			failExplosionStep++;
		}
		else if( failExplosionStep == 1 && eventRunningTime > 0.7f )
		{
			GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle( FX_NAME._EXPLOSION_LARGE, new Vector3( 22.07972f, -0.10803376f, 0 ) );
			failExplosionStep++;
		}
		else if( failExplosionStep == 2 && eventRunningTime > 1.5f )
		{
			GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle( FX_NAME._EXPLOSION_LARGE, new Vector3( 21.75568f, 0.3147442f, 0 ) );
			failExplosionStep++;
			 eventBuilding.transform.FindChild("Demonstrators").gameObject.SetActive( false );
		}
		else if( failExplosionStep == 3 && eventRunningTime > 1.9f )
		{
			GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle( FX_NAME._EXPLOSION_LARGE, new Vector3( 22.26629f, -0.4224359f, 0 ) );
			failExplosionStep++;
		}
		else if( failExplosionStep == 4 && eventRunningTime > 2.5f )
		{
			GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle( FX_NAME._EXPLOSION_LARGE, new Vector3( 22.23683f, 0.1183555f, 0 ) );
			failExplosionStep++;
			 // The last blast hides every crack and the building child, then swaps the sprite to
			 // its destroyed frame before the finished step.
			 eventBuilding.transform.FindChild("Crack01").gameObject.SetActive(false);
			 eventBuilding.transform.FindChild("Crack03").gameObject.SetActive(false);
			 eventBuilding.transform.FindChild("Crack05").gameObject.SetActive(false);
			 eventBuilding.transform.FindChild("event_buildinga").gameObject.SetActive(false);
			 eventBuilding.GetComponent<tk2dSprite>().spriteId = eventBuilding.GetComponent<tk2dSprite>().GetSpriteIdByName("event_building_destroyed");
			updateState = 6;
		}
	}

	public void OnEventClear()
	{
	}
	
	/// <summary>
	/// Stops the timer and the APC; the car is frozen only while the building still stands.
	/// </summary>
	public void OnEventFail()
	{
		updateState = 5;
		timeCounter.SetActive(false);
		APC.GetComponent<tk2dAnimatedSprite>().Stop();
		APC.GetComponent<Stage1APCController>().enabled = false;

		if( car != null && curBuildingLife > 0 )
		{
			car.GetComponent<tk2dAnimatedSprite>().Stop();
			car.GetComponent<Stage1CarController>().enabled = false;
		}
	}

	/// <summary>
	/// Clamping at 0 keeps the life ratio at or above zero and lets the == 0 fail test in
	/// Update_Play match.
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
