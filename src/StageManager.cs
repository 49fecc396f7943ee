/*
 * Runs one stage as a state machine stepped from Update: fade in, walk the player on, normal play
 * with enemy spawning until the player reaches eventStartPosition, then event play, and finally a
 * timed wait and a fade out that loads the "Loading" scene. Start reads the selected side, stage
 * and clear count from GameplayDataManager to choose enemy prefabs, spawn limits, music and
 * difficulty. OnClear, OnFail, OnPlayerDie and QuitStage each send an event message to this
 * object, set NextScene to "Select" and enter the waiting state. The enemyRoot child count serves
 * as the live enemy count, and isGamePaused halts the whole state machine.
 */
using UnityEngine;

public class StageManager : MonoBehaviour
{
	/// <summary>
	/// Fade-in steps and spawn attempts run only on frames where this reports IsFixedFrame.
	/// </summary>
	FixedFrameManager FFM;

	/// <summary>
	/// While true, Update returns at once. PlayPause and PausePressed set it, and PlayResume,
	/// QuitStage and OnPauseMenuClose clear it.
	/// </summary>
	bool isGamePaused; 

	GameObject HUDRoot;
	GameObject mainCamera;
	GameObject player;
	GameObject enemyRoot;
	GameObject bulletRoot;
	
	/// <summary>
	/// Declaration order matters: PausePressed compares with &lt;= _APPEAR to block pausing during
	/// the intro, and the field's default value 0 is _FADEIN.
	/// </summary>
	private enum PROGRESS_STATE
	{
		_FADEIN = 0,
		_APPEAR,
		_NORMAL,
		_EVENT,
		_WAITING,
		_FADEOUT,
	}

	GameObject scoreBoard;

	/// <summary>
	/// Player x position at which Update_Normal enables eventScript and moves to _EVENT. The move
	/// happens once and only in one direction.
	/// </summary>
	public float eventStartPosition;

	public MonoBehaviour eventScript;
	/// <summary>
	/// -1 means the value has not been read yet. Start overwrites it for side "A" or "B", and
	/// GetDifficulty reads it lazily if it is still -1.
	/// </summary>
	private int clearCount = -1;

	private PROGRESS_STATE currentProgressState;
	private float waitingTime;
	
	private GameObject baseEnemyMelee;
	private GameObject baseEnemySwitch;
	// 스폰 가능 위치
	public GameObject spawnAreaMin;
	public GameObject spawnAreaMax;

	/// <summary>
	/// Cap on the number of children under enemyRoot. Spawn attempts stop while the count is at or
	/// above this value.
	/// </summary>
	public int enemyMaxCount;
	/// <summary>
	/// Denominator of the per-attempt spawn roll. For example, 120 gives a 1-in-120 chance on each
	/// fixed frame once 0.6 s have passed since the last spawn.
	/// </summary>
	public int enemySpawnChance;

	/// <summary>
	/// Starting at -1, the forced-spawn branch fires once Time.time passes 4 s. PositiveInfinity
	/// makes Time.time minus this value negative, so neither spawn branch can fire.
	/// </summary>
	private float lastEnemySpawnTime = -1f;

	/// <summary>
	/// -1 means the value is not computed yet. Start and GetDifficulty fill it using the same
	/// formula.
	/// </summary>
	int difficulty = -1;

	GameObject pauseButton;

	// Use this for initialization
	void Start() {

		// Time.timeScale is global and survives scene loads, and PausePressed sets it to 0, so it
		// is restored here.
		Time.timeScale = 1f;

		FFM = GameObject.Find("FixedFrameObject").GetComponent<FixedFrameManager>();

		// HUD 루트 오브젝트를 찾는다
		HUDRoot = GameObject.Find("HUD");

		// 메인 카메라
		mainCamera = GameObject.Find("Main Camera");
		player = GameObject.Find("Player");
		
		mainCamera.GetComponent<CameraController>().SetScrollLayer1(this.gameObject.transform.FindChild("SCROLL_LAYER_1"));
		mainCamera.GetComponent<CameraController>().SetScrollLayer2(this.gameObject.transform.FindChild("SCROLL_LAYER_2"));

		// 적을 담을 루트 오브젝트
		enemyRoot = GameObject.Find("EnemyRoot");
		// 적 총알을 담을 루트 오브젝트
		bulletRoot = GameObject.Find("BulletRoot");

		scoreBoard = GameObject.Find("BBScore").transform.FindChild("BBScoreBoard").gameObject;
		scoreBoard.GetComponent<BBScoreBoard>().Initialize();


		// With a side other than "A" or "B", both prefabs stay null and clearCount stays -1, which
		// falls into the last branch below (16 enemies, 1-in-70).
		if (GameplayDataManager.selectedPlaySide == "A")
		{
			baseEnemyMelee = (GameObject)Resources.Load("Prefabs/Enemys/Service");
			baseEnemySwitch = (GameObject)Resources.Load("Prefabs/Enemys/RiotPolice");
			clearCount = GameplayDataManager.sideAData.clearCount;
		}
		else if (GameplayDataManager.selectedPlaySide == "B")
		{
			baseEnemyMelee = (GameObject)Resources.Load("Prefabs/Enemys/Union");
			baseEnemySwitch = (GameObject)Resources.Load("Prefabs/Enemys/Worker");
			clearCount = GameplayDataManager.sideBData.clearCount;
		}

		// Each clear raises the cap by 2 and lowers the denominator by 10, up to clearCount 5 or
		// more. For example, clearCount 2 gives 10 enemies and a 1-in-100 roll.
		if (clearCount == 0)
		{
			enemyMaxCount = 6;
			enemySpawnChance = 120;
		}
		else if (clearCount == 1)
		{
			enemyMaxCount = 8;
			enemySpawnChance = 110;
		}
		else if (clearCount == 2)
		{
			enemyMaxCount = 10;
			enemySpawnChance = 100;
		}
		else if (clearCount == 3)
		{
			enemyMaxCount = 12;
			enemySpawnChance = 90;
		}
		else if (clearCount == 4)
		{
			enemyMaxCount = 14;
			enemySpawnChance = 80;
		}
		else
		{
			enemyMaxCount = 16;
			enemySpawnChance = 70;
		}
		// Stages "6" and "8" turn off spawning with a zero cap and an infinite last-spawn time.
		// Stage "8" also switches to the ending music.
		if (GameplayDataManager.selectedPlayStage == "6")
		{
			enemyMaxCount = 0;
			lastEnemySpawnTime = float.PositiveInfinity;
		}

		if (GameplayDataManager.selectedPlayStage == "8")
		{
			enemyMaxCount = 0;
			lastEnemySpawnTime = float.PositiveInfinity;
			GameObject.Find("Main Camera").GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Music/ending", typeof(AudioClip));
		}
		else if (int.Parse(GameplayDataManager.selectedPlayStage) % 2 == 1)
		{
			if (GameplayDataManager.selectedPlaySide == "A")
			{
				GameObject.Find("Main Camera").GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Music/BGM_01", typeof(AudioClip));
			}
			else
			{
				GameObject.Find("Main Camera").GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Music/BGM_02", typeof(AudioClip));
			}
		}
		else
		{
			if (GameplayDataManager.selectedPlaySide == "A")
			{
				GameObject.Find("Main Camera").GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Music/BGM_02", typeof(AudioClip));
			}
			else
			{
				GameObject.Find("Main Camera").GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Music/BGM_01", typeof(AudioClip));
			}
		}

		GameObject.Find("Main Camera").GetComponent<AudioSource>().loop = true;
		
		// Only the exact strings "on" and "off" act here; any other value leaves the audio source
		// as it is.
		if (PlayerPrefs.GetString("BGM_Enabled") == "on")
		{
			GameObject.Find("Main Camera").GetComponent<AudioSource>().Play();
		}
		else if (PlayerPrefs.GetString("BGM_Enabled") == "off")
		{
			GameObject.Find("Main Camera").GetComponent<AudioSource>().Stop();
		}

		// For example, clearCount 1 on stage "3" gives 1*2 + (3-1) = 4. This value is passed to
		// every spawned enemy.
		difficulty = (clearCount * 2) + (int.Parse(GameplayDataManager.selectedPlayStage) - 1);

		pauseButton = GameObject.Find("HUD/Base/Right/Pause");

		// The fade overlay must be active for Update_FadeIn to read and lower its alpha.
		GameObject fadeObject = HUDRoot.transform.FindChild("Fade").gameObject;
		if(!fadeObject.activeInHierarchy)
		{
			fadeObject.SetActive(true);
		}
	}
	
	// Update is called once per frame
	void Update() {

		if ( isGamePaused ) {
			return;
		}

		switch ( currentProgressState ) { 
		case PROGRESS_STATE._FADEIN:			Update_FadeIn();		break;
		case PROGRESS_STATE._APPEAR:			Update_Appear();		break; 
		case PROGRESS_STATE._NORMAL:			Update_Normal();		break;
		case PROGRESS_STATE._EVENT:				Update_Event();			break;
		case PROGRESS_STATE._WAITING:			Update_Waiting();		break;
		case PROGRESS_STATE._FADEOUT:			Update_FadeOut();		break;
		}
	}
	
	
	// Fade In 
	void Update_FadeIn() {
		// Alpha drops by 0.05 per fixed frame, so a fully opaque fade clears in 20 fixed frames.
		// The colour is rebuilt as white with the new alpha.
		if(FFM.IsFixedFrame())
		{
			GameObject fadeObject = HUDRoot.transform.FindChild("Fade").gameObject;
			tk2dSlicedSprite fadeSprite = fadeObject.GetComponent<tk2dSlicedSprite>();			
			float alpha = fadeSprite.color.a;
			alpha -= 0.05f;
			fadeSprite.color = new Color(1f, 1f, 1f, alpha);

			// If the downward ray from (0,1,0) over 10 units hits nothing on the "field" layer,
			// the player keeps its current position. The tween then slides the player to x = 0
			// over 2 s.
			if ( alpha <= 0.0f ) {
				fadeObject.SetActive(false);
				HUDRoot.transform.FindChild("Alert/Text_Start").gameObject.SetActive(true);
				RaycastHit hit;
				//레이캐스팅을 이용하여 지면에 나타나게함
				if (Physics.Raycast(new Ray(Vector3.up, -Vector3.up), out hit, 10.0f, (1 << LayerMask.NameToLayer("field"))))
				{
					player.transform.position = new Vector3(-2f, hit.point.y, 0);
				}
				
				iTween.MoveTo(player, iTween.Hash("x", 0f, "easetype", "linear", "time", 2f));
				
				currentProgressState = PROGRESS_STATE._APPEAR;
			}
		}
	}

	// Appear
	void Update_Appear() {

		// iTween removes its component when the tween finishes, so control returns to the player
		// only after the walk-on from Update_FadeIn ends.
		if ( player.GetComponent<iTween>() == null ) {
			player.GetComponent<PlayerController>().SetControlEnable(true);
			currentProgressState = PROGRESS_STATE._NORMAL;
		}
	}

	// Fixed Frame Update.
	void Update_Normal() {

		// This only allows an attempt. BaseEnemySpawn still decides from elapsed time and the
		// random roll whether an enemy appears.
		if (FFM.IsFixedFrame() && enemyMaxCount > enemyRoot.transform.childCount) {
			BaseEnemySpawn();
		}
		
		if ( player.transform.position.x >= eventStartPosition ) {
			eventScript.enabled = true;
			currentProgressState = PROGRESS_STATE._EVENT;
		}

	}
	
	
	// Fixed Frame Update.
	void Update_Event() {
		
		// Spawning continues during the event under the same cap and timing as normal play.
		if (FFM.IsFixedFrame() && enemyMaxCount > enemyRoot.transform.childCount) {
			BaseEnemySpawn();
		}
	}
	
	void Update_Waiting() {
		
		// Counts down with scaled time. OnClear, OnFail and OnPlayerDie set 5 s and QuitStage sets
		// 3 s.
		if ( waitingTime > 0 )
			waitingTime -= Time.deltaTime;
		else 
			currentProgressState = PROGRESS_STATE._FADEOUT;
	}

	// Fade Out
	void Update_FadeOut() {
		
		// Unlike the fade in, this runs every Update and not only on fixed frames. From alpha 0 it
		// reaches 1 in about 20 frames, and then the "Loading" scene is loaded.
		GameObject fadeObject = HUDRoot.transform.FindChild("Fade").gameObject;
		if(!fadeObject.activeInHierarchy)
		{
			fadeObject.SetActive(true);
		}

		tk2dSlicedSprite fadeSprite = fadeObject.GetComponent<tk2dSlicedSprite>();			
		float alpha = fadeSprite.color.a;
		alpha += 0.05f;
		
		fadeSprite.color = new Color(1f, 1f, 1f, alpha);

		if ( alpha >= 1.0f ) {
			Application.LoadLevel("Loading");
		}
	}
	

	/// <summary>
	/// Both PushPlayData calls run before SaveData, so the save includes whatever they push.
	/// </summary>
	void SavePlaydata() {
		player.GetComponent<PlayerController>().PushPlayData();
		GameObject.Find("Weapons").GetComponent<WeaponList>().PushPlayData();

		GameplayDataManager.SaveData();
	}

	// Event Clear.
	public void OnClear() {

		// Enemies are removed and play data is saved before the stage-progress fields change, and
		// SaveData runs again afterwards to store that progress.
		this.gameObject.SendMessage("OnEventClear");
		HUDRoot.transform.FindChild("Alert/Text_Clear").gameObject.SetActive(true);
		player.GetComponent<PlayerController>().Laugh();
		player.GetComponent<PlayerController>().SetControlEnable(false);

		DeleteBaseEnemy();
		SavePlaydata();

		if (GameplayDataManager.selectedPlaySide == "A")
		{
			// Clearing stage lastStage + 2 raises the side's clear count. Clearing the highest
			// opened stage unlocks the next one, so opened "3" becomes "4" for both opened and
			// recent. Replaying an earlier stage only advances recentStage.
			if (int.Parse(GameplayDataManager.selectedPlayStage) == DefineClass.lastStage + 2)
			{
				GameplayDataManager.ClearCountUp("A");
			}
			else
			{
				if (GameplayDataManager.selectedPlayStage == GameplayDataManager.sideAData.openedStage)
				{
					int stageTemp = int.Parse(GameplayDataManager.sideAData.openedStage);
					stageTemp++;
					
					GameplayDataManager.sideAData.openedStage = stageTemp.ToString();
					GameplayDataManager.sideAData.recentStage = stageTemp.ToString();
				}
				else
				{
					int stageTemp = int.Parse(GameplayDataManager.sideAData.recentStage);
					stageTemp++;
					
					GameplayDataManager.sideAData.recentStage = stageTemp.ToString();
				}
			}
			// The second argument to AddRank is true for side A and false for side B.
			scoreBoard.GetComponent<BBScoreBoard>().AddRank(DefineClass.GetCharacterIndex(GameplayDataManager.sideAData.recentCharacter), true);
		}
		else if (GameplayDataManager.selectedPlaySide == "B") 
		{
			if (int.Parse(GameplayDataManager.selectedPlayStage) == DefineClass.lastStage + 2)
			{
				GameplayDataManager.ClearCountUp("B");
			}
			else
			{
				if (GameplayDataManager.selectedPlayStage == GameplayDataManager.sideBData.openedStage)
				{
					int stageTemp = int.Parse(GameplayDataManager.sideBData.openedStage);
					stageTemp++;
					
					GameplayDataManager.sideBData.openedStage = stageTemp.ToString();
					GameplayDataManager.sideBData.recentStage = stageTemp.ToString();
				}
				else
				{
					int stageTemp = int.Parse(GameplayDataManager.sideBData.recentStage);
					stageTemp++;
					
					GameplayDataManager.sideBData.recentStage = stageTemp.ToString();
				}
			}
			scoreBoard.GetComponent<BBScoreBoard>().AddRank(DefineClass.GetCharacterIndex(GameplayDataManager.sideBData.recentCharacter), false);
		}
		
		PlayerPrefs.SetString("NextScene", "Select");

		GameplayDataManager.SaveData();

		waitingTime = 5f; // Wait 5.0f sec.
		currentProgressState = PROGRESS_STATE._WAITING;

		AudioController.Play("applause");

	}

	// 게임 오버.
	public void OnFail() {
		
		// This differs from OnPlayerDie only in calling Cry. Enemies are made to laugh, not
		// removed.
		this.gameObject.SendMessage("OnEventFail");
		HUDRoot.transform.FindChild("Alert/Text_Gameover").gameObject.SetActive(true);
		player.GetComponent<PlayerController>().Cry();
		player.GetComponent<PlayerController>().SetControlEnable(false);

		LaughEnemys();
		
		SavePlaydata();
		

		PlayerPrefs.SetString("NextScene", "Select");
		waitingTime = 5f; // Wait 5.0f sec.
		currentProgressState = PROGRESS_STATE._WAITING;
	}

	// 플레이어 사망.
	public void OnPlayerDie() {
		this.gameObject.SendMessage("OnEventFail");
		HUDRoot.transform.FindChild("Alert/Text_Gameover").gameObject.SetActive(true);
		player.GetComponent<PlayerController>().SetControlEnable(false);

		LaughEnemys();
		
		SavePlaydata();

		PlayerPrefs.SetString("NextScene", "Select");
		waitingTime = 5f; // Wait 5.0f sec.
		currentProgressState = PROGRESS_STATE._WAITING;
	}

	/// <summary>
	/// Every child of enemyRoot must have an EnemyBaseController, and every child of bulletRoot
	/// must have a DamageAttribute, or GetComponent returns null here.
	/// </summary>
	public void FreezeEnemys() {
		foreach ( Transform trans in enemyRoot.transform ) {
			trans.gameObject.GetComponent<EnemyBaseController>().Freeze(true);
		}
		foreach ( Transform trans in bulletRoot.transform ) {
			trans.gameObject.GetComponent<DamageAttribute>().enabled = false;
		}
	}
	
	public void ThawEnemys() {
		foreach ( Transform trans in enemyRoot.transform ) {
			trans.gameObject.GetComponent<EnemyBaseController>().Freeze(false);
		}
		foreach ( Transform trans in bulletRoot.transform ) {
			trans.gameObject.GetComponent<DamageAttribute>().enabled = true;
		}
	}

	/// <summary>
	/// Unlike PausePressed, this leaves Time.timeScale and the pause menu untouched. It relies on
	/// isGamePaused and on freezing enemies and bullets.
	/// </summary>
	public void PlayPause() {
		player.GetComponent<PlayerController>().SetControlEnable(false);
		player.GetComponent<PlayerController>().StopAnimation();
		FreezeEnemys();
		isGamePaused = true;
	}
	
	/// <summary>
	/// Animation stopped by PlayPause is not restarted here.
	/// </summary>
	public void PlayResume() {
		player.GetComponent<PlayerController>().SetControlEnable(true);
		ThawEnemys();
		isGamePaused = false;
	}

	public void LaughEnemys() {

		foreach(Transform trans in enemyRoot.transform) {
			trans.gameObject.GetComponent<EnemyBaseController>().Laugh();
		}
	}

	public void SetEnemyMaxCount(int cnt)
	{
		enemyMaxCount = cnt;
	}

	public void AddEnemyMaxCount(int addCnt)
	{
		enemyMaxCount += addCnt;
	}

	public void SetEnemySpawnChance(int chance)
	{
		enemySpawnChance = chance;
	}

	/// <summary>
	/// A result of zero or less is logged and replaced by 20, which gives a 1-in-20 roll.
	/// </summary>
	public void AddEnemySpawnChance(int addChance)
	{
		enemySpawnChance += addChance;
		
		if (enemySpawnChance <= 0)
		{
			Debug.LogError("EnemySpawnChance Value ERROR.");
			enemySpawnChance = 20;
		}
	}

	/// <summary>
	/// Setting the last spawn time to -5 before each call makes Time.time - (-5) &gt; 5 true
	/// whenever Time.time &gt; 0, so each iteration takes the forced branch. enemyMaxCount is not
	/// checked, so a count of 3 adds three enemies.
	/// </summary>
	public void ForceSpawn(int count)
	{
		while (count != 0)
		{
			lastEnemySpawnTime = -5f;
			BaseEnemySpawn();

			count--;
		}
	}

	/// <summary>
	/// The value is computed only while difficulty is still -1; after that the cached value is
	/// returned.
	/// </summary>
	public int GetDifficulty()
	{
		if (difficulty == -1)
		{
			if (clearCount == -1)
			{
				if (GameplayDataManager.selectedPlaySide == "A")
				{
					clearCount = GameplayDataManager.sideAData.clearCount;
				}
				else if (GameplayDataManager.selectedPlaySide == "B")
				{
					clearCount = GameplayDataManager.sideBData.clearCount;
				}
			}

			difficulty = (clearCount * 2) + (int.Parse(GameplayDataManager.selectedPlayStage) - 1);
		}

		return difficulty;
	}

	// 적 스폰.
	void BaseEnemySpawn()
	{
		if (spawnAreaMax == null || spawnAreaMin == null)
		{
			return;
		}

		bool createEnemy = false;

		// 5초간 스폰이 안되었을 경우
		if ((Time.time - lastEnemySpawnTime) > 5.0f)
		{
			createEnemy = true;
		}
		// 0.6초 간격이고, 특정 승률(?)에 당첨되면 스폰
		else if ((Time.time - lastEnemySpawnTime) > 0.6f)
		{
			if (Random.Range(0, enemySpawnChance) == 0)
			{ 
				createEnemy = true;
			}
		}

		if (createEnemy)
		{
			lastEnemySpawnTime = Time.time;
			
			Vector3 playerPos = player.transform.position;
			
			// 스폰 방향 랜덤으로
			int direction = Random.Range(0,3);
			
			// 스폰 지역 밖으로 나갈 경우 일 때
			if ( spawnAreaMax.transform.position.x < playerPos.x + 0.7f ) {
				direction = 0;
			}
			if( spawnAreaMin.transform.position.x > playerPos.x - 0.7f ) {
				direction = 1;
			}
			
			
			// 플레이어 위치에서 대략적인 위치...
			float distance = Random.Range(0.7f, 2.5f);
			
			if ( direction == 0 ) {
				playerPos.x -= distance;
			}
			else {
				playerPos.x += distance;
			}
			
			// 스폰 지역안으로 돌아옴.
			if ( spawnAreaMin.transform.position.x > playerPos.x)
				playerPos.x = spawnAreaMin.transform.position.x;
			if ( spawnAreaMax.transform.position.x < playerPos.x)
				playerPos.x = spawnAreaMax.transform.position.x;
			
			
			float yPos = 0.6f;
			
			// 생성 위치.
			playerPos.y += yPos;
			
			// The enemy goes into one of three depth lanes, each equally likely.
			switch(Random.Range(0,3)) {
				case 0 : playerPos.z = -0.5f;	break;
				case 1 : playerPos.z = -1f;	break;
				case 2 : playerPos.z = -1.5f;	break;
			}
			
			// Instantiate
			GameObject newEnemy;

			// Integer division sets the special chance: clearCount 1 gives 1 in 100, and
			// clearCount 3 gives 100/3 = 33, or 1 in 33. The clearCount > 0 check avoids dividing
			// by zero.
			if(Random.Range(0, 5) == 0) // 5분의 1 확률로 특정 적 출현
			{
				newEnemy = (GameObject)Instantiate(baseEnemySwitch, playerPos, Quaternion.identity);
				newEnemy.GetComponent<EnemySwitchController>().SetDifficulty(difficulty);
			}
			else
			{
				newEnemy = (GameObject)Instantiate(baseEnemyMelee, playerPos, Quaternion.identity);
				newEnemy.GetComponent<EnemyMeleeController>().SetDifficulty(difficulty);

				if (clearCount > 0 && Random.Range(0, 100/clearCount) == 0)
				{
					newEnemy.GetComponent<EnemyMeleeController>().SetSpecial();
				}
			}
			
			// Parenting under enemyRoot is what makes the new enemy count against enemyMaxCount
			// and be reached by the freeze, laugh and delete loops.
			newEnemy.transform.parent = enemyRoot.transform;
		}
	}

	public void DeleteBaseEnemy()
	{
		foreach ( Transform trans in enemyRoot.transform ) {
			trans.GetComponent<EnemyBaseController>().Die(false);
		}
	}

	/// <summary>
	/// Pausing is ignored during fade-in and appear, and does nothing if the game is already
	/// paused. A timeScale of 0 also halts deltaTime-based countdowns. The fade overlay is reused
	/// at 0.8 alpha as a dimmer.
	/// </summary>
	public void PausePressed()
	{
		if (currentProgressState <= PROGRESS_STATE._APPEAR)
		{
			return;
		}

		if (!isGamePaused)
		{
			Time.timeScale = 0f;
			GameObject fadeObject = HUDRoot.transform.FindChild("Fade").gameObject;

			fadeObject.GetComponent<tk2dSlicedSprite>().color = new Color(1f, 1f, 1f, 0.8f);
			fadeObject.SetActive(true);
			pauseButton.SetActive(false);

			GameObject.Find("HUD").transform.FindChild("PauseMenu").gameObject.SetActive(true);
			isGamePaused = true;
			
			AudioController.Play("click_03");
		}
	}

	/// <summary>
	/// The pause UI is undone first so Update runs again, and then the fail path runs with Kill and
	/// a 3 s wait before fading out.
	/// </summary>
	public void QuitStage()
	{
		Time.timeScale = 1f;
		
		GameObject fadeObject = HUDRoot.transform.FindChild("Fade").gameObject;

		fadeObject.GetComponent<tk2dSlicedSprite>().color = new Color(1f, 1f, 1f, 0f);
		fadeObject.SetActive(false);

		pauseButton.SetActive(true);

		GameObject.Find("HUD").transform.FindChild("PauseMenu").gameObject.SetActive(false);
		isGamePaused = false;

		LaughEnemys();
		this.gameObject.SendMessage("OnEventFail");
		HUDRoot.transform.FindChild("Alert/Text_Gameover").gameObject.SetActive(true);
		player.GetComponent<PlayerController>().Kill();
		LaughEnemys();
		
		PlayerPrefs.SetString("NextScene", "Select");
		waitingTime = 3f; // Wait 3.0f sec.
		currentProgressState = PROGRESS_STATE._WAITING;
	}

	/// <summary>
	/// Reverses each effect of PausePressed: time scale, dimmer, pause button, menu and pause flag.
	/// </summary>
	public void OnPauseMenuClose()
	{
		Time.timeScale = 1f;
		
		GameObject fadeObject = HUDRoot.transform.FindChild("Fade").gameObject;
		
		fadeObject.GetComponent<tk2dSlicedSprite>().color = new Color(1f, 1f, 1f, 0f);
		fadeObject.SetActive(false);
		
		pauseButton.SetActive(true);
		
		GameObject.Find("HUD").transform.FindChild("PauseMenu").gameObject.SetActive(false);
		isGamePaused = false;
	}
}
