/*
 * Runs a two-step menu: first the player picks a stage, then the character and shop panel slides
 * in before the next scene loads. Start loads the save record for the selected side and sets up
 * the stage previews, arrow and apply buttons, shop prices and life bar, then fades in. Button
 * handlers share currentMode, currentStage and inputHoldTime. Update counts inputHoldTime down,
 * and most handlers ignore taps while it is positive. Every purchase goes through UseMoney, which
 * saves and redraws all price panels. Leaving the scene writes NextScene to PlayerPrefs, fades
 * out, and loads the Loading scene.
 */
using UnityEngine;

public class StageSelectSceneScript : MonoBehaviour {
	
	private GameObject fadeObject;
	/// <summary>
	/// Mirrors PlayerPrefs "FullVersionPurchased" == 1; while false, ApplyPressed only lets stage 1
	/// through.
	/// </summary>
	private bool isPurchased;
	
	/// <summary>
	/// Save record of the side chosen in Start; all stage and shop checks read and change it, and
	/// GameplayDataManager.SaveData persists it.
	/// </summary>
	private SIDEDATA data;
	
	/// <summary>
	/// 0 means the stage strip is active; 1 means the character and shop panel is shown.
	/// ApplyPressed moves to 1 and BackPressed moves back to 0.
	/// </summary>
	private int currentMode;
	/// <summary>
	/// 1-based slot on the strip, from 1 to lastStage + 2: slots up to lastStage are numbered
	/// stages, lastStage + 1 never allows apply, and lastStage + 2 is the Ending preview.
	/// </summary>
	private int currentStage;
	/// <summary>
	/// Highest unlocked stage, parsed once from the saved string; the apply checks parse
	/// data.openedStage again.
	/// </summary>
	private int openedStage;
	
	public GameObject leftRoot;
	public GameObject rightRoot;
	
	// StageSelection
	public GameObject sideTextMesh;
	public GameObject stageRoot;
	
	public GameObject prevStageButton;
	public GameObject nextStageButton;
	public GameObject applyButton;
	public GameObject openFullVersionWindowButton;
	
	public GameObject fullVersionWindow;	
	public GameObject alertWindow;
	/// <summary>
	/// Busy marker shown while a purchase or restore request is pending; Update hides it after 20
	/// seconds.
	/// </summary>
	public GameObject indicator;
	
	/// <summary>
	/// Seconds the indicator has been visible; reset to zero each time a purchase or restore
	/// starts.
	/// </summary>
	private float indicatorActivateTime;
	
	// CharacterSelection
	public GameObject backboard_L;
	public GameObject backboard_R;
	public GameObject faces;
	public GameObject preview;
	public GameObject weapon;
	public GameObject currentMoneyTextMesh;
	public AnimationClip walkAnimationClip;
	
	/// <summary>
	/// Debounce countdown in seconds. It is set to 0.1 after a stage scroll, 0.3 after a window
	/// change, and 1.0 after a mode switch, which matches the 0.7 s delay plus 0.3 s tween of the
	/// panel animation.
	/// </summary>
	private float inputHoldTime;
	/// <summary>
	/// True while the full-version window dims the screen; SelectCharacter ignores taps while it is
	/// set.
	/// </summary>
	private bool isFadeOn;

	/// <summary>
	/// May be absent from the scene; every use checks for null first.
	/// </summary>
	private GameObject scoreBoard;
		
	private void Start () 
	{
		// Initialize ScoreBoard
		scoreBoard = GameObject.Find("BBScore/BBScoreBoard");
		if (scoreBoard != null) {
			scoreBoard.GetComponent<BBScoreBoard>().Initialize();
		}
		
		// Initialize FullVersionPurchased variable
		if (!PlayerPrefs.HasKey("FullVersionPurchased"))
		{
			PlayerPrefs.SetInt("FullVersionPurchased", 0);
		}
		else if (PlayerPrefs.GetInt("FullVersionPurchased") == 1)
		{
			isPurchased = true;
		}
		
		// Initialize
		DefineClass.Initialize();		
		GameplayDataManager.Initialize();
				
		// Development builds overwrite the save with large money and stage 7 opened, then save it,
		// so these values stay in the save data.
		if (Debug.isDebugBuild)
		{
			GameplayDataManager.sideAData.money = 9999999;
			GameplayDataManager.sideBData.money = 9999999;
			GameplayDataManager.sideAData.openedStage = "7";
			GameplayDataManager.sideBData.openedStage = "7";
			GameplayDataManager.SaveData();
		}		
		
		// Side panels are pushed outward by the amount the aspect ratio exceeds 1.34. At 16:9 the
		// ratio is 1.778, so the right root moves +0.438 in x and the left root moves -0.438; at
		// 4:3 the offset is about -0.007, and narrower screens pull the panels inward.
		float screenRatio = (float)Screen.width/(float)Screen.height;
		float sideOffset = screenRatio - 1.34f;			
						
		Vector3 targetPos = rightRoot.transform.position;
		targetPos.x += sideOffset;
		rightRoot.transform.position = targetPos;
		
		targetPos = leftRoot.transform.position;
		targetPos.x -= sideOffset;
		leftRoot.transform.position = targetPos;
		
		// Initialize StageSelection
		if (GameplayDataManager.selectedPlaySide == "A")
		{
			data = GameplayDataManager.sideAData;
			sideTextMesh.GetComponent<tk2dTextMesh>().text = "Side A";
			sideTextMesh.GetComponent<tk2dTextMesh>().Commit();
			
			if (scoreBoard != null)
			{
				scoreBoard.GetComponent<BBScoreBoard>().Sort(true);
			}
		}
		else if (GameplayDataManager.selectedPlaySide == "B")
		{
			data = GameplayDataManager.sideBData;
			sideTextMesh.GetComponent<tk2dTextMesh>().text = "Side B";
			sideTextMesh.GetComponent<tk2dTextMesh>().Commit();
			
			if (scoreBoard != null)
			{
				scoreBoard.GetComponent<BBScoreBoard>().Sort(false);
			}
		}
				
		// Both values are stored as strings, so int.Parse throws on non-numeric save data.
		openedStage = int.Parse(data.openedStage);
		currentStage = int.Parse(data.recentStage);		
		
		// Runs lastStage + 1 times: the first lastStage passes set up numbered children, and the
		// final pass sets up the "Ending" child. With lastStage 6, i runs from 1 to 7 and i = 7
		// handles Ending.
		for (int i=1; i<=DefineClass.lastStage + 1; i++)
		{			
			if (i > DefineClass.lastStage)
			{
				GameObject stage = stageRoot.transform.FindChild("Ending/StagePreview").gameObject;								
				// The Ending preview unlocks only once openedStage passes lastStage, and it keeps
				// animating only when the strip starts on slot lastStage + 2.
				if (openedStage > DefineClass.lastStage)
				{					
					stageRoot.transform.FindChild("Ending/Lock").gameObject.SetActive(false);					
					stage.GetComponent<tk2dAnimatedSprite>().color = Color.white;
				}
				
				stage.GetComponent<tk2dAnimatedSprite>().Play();
				
				if (currentStage != DefineClass.lastStage + 2)
				{
					stage.GetComponent<tk2dAnimatedSprite>().StopAndResetFrame();
				}					
			}
			else {
				GameObject stage = stageRoot.transform.FindChild(i.ToString() + "/StagePreview").gameObject;
				
				string name = string.Empty;
				
				// Stage 6 has one clip shared by both sides. For example, i = 3 on side "A" gives
				// "stage3A", while i = 6 gives "stage6"; scene names in ApplyPressed follow the
				// same rule.
				if (i != 6)
				{
					name = "stage" + i.ToString() + GameplayDataManager.selectedPlaySide;
				}
				else
				{
					name = "stage" + i.ToString();					
				}				
						
				stage.GetComponent<tk2dAnimatedSprite>().clipId = stage.GetComponent<tk2dAnimatedSprite>().GetClipIdByName(name);
												
				// Locked stages keep their Lock overlay and current tint; unlocking hides the lock
				// and draws the preview untinted.
				if (openedStage >= i)
				{
					stageRoot.transform.FindChild(i.ToString() + "/Lock").gameObject.SetActive(false);					
					stage.GetComponent<tk2dAnimatedSprite>().color = Color.white;
				}
				
				// Play followed by StopAndResetFrame leaves non-current previews on their first
				// frame, so only the current stage animates.
				stage.GetComponent<tk2dAnimatedSprite>().Play();
				
				if (currentStage != i)
				{
					stage.GetComponent<tk2dAnimatedSprite>().StopAndResetFrame();
				}					
			}
		}
		
		// Previews are 3 units apart, and the strip is shifted so the current stage sits at x = 0;
		// for stage 3, x is -6. The arrow handlers tween to the same formula.
		stageRoot.transform.position = new Vector3(-3.0f * (currentStage-1), 0.0f, 0.0f);

		// Hides the arrow at the current end of the strip; else-if means at most one arrow is
		// hidden here.
		if (currentStage == 1)
		{
			prevStageButton.SetActive(false);
		}
		else if (currentStage == DefineClass.lastStage + 2)
		{
			nextStageButton.SetActive(false);
		}

		// Apply visibility rules: a numbered stage shows apply only if it is unlocked, slot
		// lastStage + 1 never does, and the Ending slot does only when openedStage > lastStage.
		// For example, with lastStage 6 and opened 4, stage 4 shows apply and stage 5 hides it.
		// The same block repeats in both arrow handlers.
		if (currentStage > DefineClass.lastStage)
		{
			if (currentStage == DefineClass.lastStage + 1)
			{
				applyButton.SetActive(false);				
			}
			else if ( int.Parse(data.openedStage) > DefineClass.lastStage)
			{
				applyButton.SetActive(true);
			}
			else
			{
				applyButton.SetActive(false);				
			}			
		}
		else {
			if (currentStage > int.Parse(data.openedStage))
			{
				applyButton.SetActive(false);
			}
			else 
			{
				applyButton.SetActive(true);
			}		
		}
		
		// Character Select		
		SetMoney();
				
		SetMeleeWeaponState();
		
		for (int i=0; i<8; i++)
		{
			SetRangeWeaponState(i);
		}
		
		// Raises saved life to at least 10% of the maximum and saves it. With a maximum of 100, a
		// life of 3 becomes 10; with a maximum of 95, the threshold is 9.5 and life is set to 9.
		if (data.playerLife < DefineClass.playerMaxLife * 0.1f)
		{
			data.playerLife = (int)(DefineClass.playerMaxLife * 0.1f);
			GameplayDataManager.SaveData();
		}
		
		// -1 tells SetLifeBarState to use the saved life.
		SetLifeBarState(-1);
		// Passing false avoids a click at startup; the previous and new face are the same here, so
		// it is simply highlighted.
		SelectCharacter(data.recentCharacter, false);		
		
		// The billing manager is initialized only while the full version is not owned; owners lose
		// the purchase button instead.
		if (isPurchased)
		{
			openFullVersionWindowButton.SetActive(false);
		}
		else 
		{
			GameObject.Find("InAppBillingManager").GetComponent<InAppBillingManager>().Initialize();
		}
		
		// The fade overlay starts opaque and FadeIn takes it to transparent; OnFadeInEnd then
		// disables it.
		fadeObject = GameObject.Find("Main Camera").transform.FindChild("Fade").gameObject;
		fadeObject.SetActive(true);
		FadeIn();
		
		GameObject.Find("Main Camera").GetComponent<AudioSource>().clip = Resources.Load("Music/awake", typeof(AudioClip)) as AudioClip;
		GameObject.Find("Main Camera").GetComponent<AudioSource>().loop = true;
		
		// Music plays only for "on" and stops only for "off"; any other value, including a missing
		// key, leaves the audio source as it is.
		if (PlayerPrefs.GetString("BGM_Enabled") == "on")
		{
			GameObject.Find("Main Camera").GetComponent<AudioSource>().Play();
		}
		else if (PlayerPrefs.GetString("BGM_Enabled") == "off")
		{
			GameObject.Find("Main Camera").GetComponent<AudioSource>().Stop();
		}
	}
			
	// Update is called once per frame
	private void Update () 
	{		
		// The value can dip slightly below zero; every check uses > 0, so that does not matter.
		if (inputHoldTime > 0.0f)
		{
			inputHoldTime -= Time.deltaTime;
		}
		
		// Purchase timeout: after 20 seconds the indicator is hidden and an alert is shown.
		if (indicator.activeSelf) {			
			indicatorActivateTime += Time.deltaTime;
			
			if (indicatorActivateTime >= 20.0f)
			{
				indicator.SetActive(false);
				OpenAlertWindow("Purchase is time out.");
			}			
		}		
	}
	
	private void SetMoney()
	{
		currentMoneyTextMesh.GetComponent<tk2dTextMesh>().text = "$ " + data.money.ToString();
		currentMoneyTextMesh.GetComponent<tk2dTextMesh>().Commit();		
	}
		
	/// <summary>
	/// Grade 0 offers the hand hammer at handHammerPrice, grade 1 offers the big hammer at
	/// bigHammerPrice, and grade 2 shows "MAX" with no blind; other grades change nothing. When
	/// money is below the price, the blind overlay appears and the price turns red.
	/// </summary>
	private void SetMeleeWeaponState()
	{
		int state = data.meleeWeaponGrade;
		
		switch (state)
		{
			case 0:
				weapon.transform.FindChild("Button/Melee/Melee").GetComponent<tk2dSprite>().spriteId = weapon.transform.FindChild("Button/Melee/Melee").GetComponent<tk2dSprite>().GetSpriteIdByName("handhammer_nohand");
				weapon.transform.FindChild("PriceTextMesh/Melee").GetComponent<tk2dTextMesh>().text = "$ " + DefineClass.handHammerPrice;
				
				if (data.money < DefineClass.handHammerPrice) {
					weapon.transform.FindChild("Button/Melee/blind").gameObject.SetActive(true);
					weapon.transform.FindChild("PriceTextMesh/Melee").GetComponent<tk2dTextMesh>().color = Color.red;
				}
				else {
					weapon.transform.FindChild("Button/Melee/blind").gameObject.SetActive(false);
					weapon.transform.FindChild("PriceTextMesh/Melee").GetComponent<tk2dTextMesh>().color = Color.white;
				}
					
				weapon.transform.FindChild("PriceTextMesh/Melee").GetComponent<tk2dTextMesh> ().Commit ();				
				break;
			
			case 1:
				weapon.transform.FindChild("Button/Melee/Melee").GetComponent<tk2dSprite>().spriteId = weapon.transform.FindChild("Button/Melee/Melee").GetComponent<tk2dSprite>().GetSpriteIdByName("big hammer");
				weapon.transform.FindChild("PriceTextMesh/Melee").GetComponent<tk2dTextMesh>().text = "$ " + DefineClass.bigHammerPrice;
				
				if (data.money < DefineClass.bigHammerPrice) {
					weapon.transform.FindChild("Button/Melee/blind").gameObject.SetActive(true);
					weapon.transform.FindChild("PriceTextMesh/Melee").GetComponent<tk2dTextMesh>().color = Color.red;
				}
				else {
					weapon.transform.FindChild("Button/Melee/blind").gameObject.SetActive(false);
					weapon.transform.FindChild("PriceTextMesh/Melee").GetComponent<tk2dTextMesh>().color = Color.white;
				}
					
				weapon.transform.FindChild("PriceTextMesh/Melee").GetComponent<tk2dTextMesh> ().Commit ();				
				break;
			
			case 2:
				weapon.transform.FindChild("Button/Melee/Melee").GetComponent<tk2dSprite>().spriteId = weapon.transform.FindChild("Button/Melee/Melee").GetComponent<tk2dSprite>().GetSpriteIdByName("big hammer");
				weapon.transform.FindChild("PriceTextMesh/Melee").GetComponent<tk2dTextMesh>().text = "MAX";
				weapon.transform.FindChild("PriceTextMesh/Melee").GetComponent<tk2dTextMesh> ().Commit ();				
				
				weapon.transform.FindChild("Button/Melee/blind").gameObject.SetActive(false);
				break;
		}		
	}
	
	/// <summary>
	/// A locked slot hides its bullet count and shows the weapon price. An opened slot shows the
	/// refill price and count. Affordability is checked before the max count, so a full slot the
	/// player cannot afford shows no "MAX" label.
	/// </summary>
	private void SetRangeWeaponState(int index)
	{
		bool open = data.rangeWeaponOpen[index];
		int count = data.rangeWeaponBulletCount[index];
		
		if (!open) {
			weapon.transform.FindChild("BulletCount/Range_" + index.ToString()).gameObject.SetActive(false);
			weapon.transform.FindChild("PriceTextMesh/Range_" + index.ToString()).GetComponent<tk2dTextMesh>().text = "$ " + DefineClass.rangeWeaponPrice[index];
						
			if (data.money < DefineClass.rangeWeaponPrice[index]) {
				weapon.transform.FindChild("Button/Range_" + index.ToString() + "/blind").gameObject.SetActive(true);
				weapon.transform.FindChild("PriceTextMesh/Range_" + index.ToString()).GetComponent<tk2dTextMesh>().color = Color.red;
			}
			else {
				weapon.transform.FindChild("Button/Range_" + index.ToString() + "/blind").gameObject.SetActive(false);
				weapon.transform.FindChild("PriceTextMesh/Range_" + index.ToString()).GetComponent<tk2dTextMesh>().color = Color.white;
			}
					
			weapon.transform.FindChild("PriceTextMesh/Range_" + index.ToString()).GetComponent<tk2dTextMesh> ().Commit ();				
		}
		else {
			weapon.transform.FindChild("BulletCount/Range_" + index.ToString()).gameObject.SetActive(true);
			weapon.transform.FindChild("PriceTextMesh/Range_" + index.ToString()).GetComponent<tk2dTextMesh>().text = "$ " + DefineClass.bulletPrice[index];
			
			if (data.money < DefineClass.bulletPrice[index])
			{
				weapon.transform.FindChild("Button/Range_" + index.ToString() + "/blind").gameObject.SetActive(true);
				weapon.transform.FindChild("PriceTextMesh/Range_" + index.ToString()).GetComponent<tk2dTextMesh>().color = Color.red;
				weapon.transform.FindChild("BulletCount/Range_" + index.ToString()).GetComponent<tk2dTextMesh>().text = count.ToString();
			}
			else if (data.rangeWeaponBulletCount[index] >= DefineClass.bulletMaxCount[index])
			{
				weapon.transform.FindChild("Button/Range_" + index.ToString() + "/blind").gameObject.SetActive(true);
				weapon.transform.FindChild("PriceTextMesh/Range_" + index.ToString()).GetComponent<tk2dTextMesh>().color = Color.red;
				weapon.transform.FindChild("BulletCount/Range_" + index.ToString()).GetComponent<tk2dTextMesh>().text = "MAX" + "\n" + count.ToString();
			}				
			else {
				weapon.transform.FindChild("Button/Range_" + index.ToString() + "/blind").gameObject.SetActive(false);
				weapon.transform.FindChild("PriceTextMesh/Range_" + index.ToString()).GetComponent<tk2dTextMesh>().color = Color.white;
				weapon.transform.FindChild("BulletCount/Range_" + index.ToString()).GetComponent<tk2dTextMesh>().text = count.ToString();
			}				
					
			weapon.transform.FindChild("PriceTextMesh/Range_" + index.ToString()).GetComponent<tk2dTextMesh> ().Commit ();				
			weapon.transform.FindChild("BulletCount/Range_" + index.ToString()).GetComponent<tk2dTextMesh> ().Commit ();				
		}
	}
	
	/// <summary>
	/// The bar and percentage follow the life parameter, or the saved life when it is -1, while the
	/// first-aid blind always uses saved life and money. The percentage is truncated: 57 of 80
	/// gives 0.7125, shown as "71%".
	/// </summary>
	private void SetLifeBarState(int life)
	{
		float ratio;
		
		if (life == -1)
		{
			ratio = (float)data.playerLife / (float)DefineClass.playerMaxLife;
		}
		else {
			ratio = (float)life / (float)DefineClass.playerMaxLife;
		}
		
		weapon.transform.FindChild("LifeBar").gameObject.GetComponent<EventLifeBarScript>().SetLifeBar(ratio);
		
		if (data.money < DefineClass.firstAidPrice) {
			weapon.transform.FindChild("Button/FirstAid/blind").gameObject.SetActive(true);
			weapon.transform.FindChild("PriceTextMesh/FirstAid").GetComponent<tk2dTextMesh>().color = Color.red;
		}
		else if (data.playerLife >= DefineClass.playerMaxLife)
		{
			weapon.transform.FindChild("Button/FirstAid/blind").gameObject.SetActive(true);
			weapon.transform.FindChild("PriceTextMesh/FirstAid").GetComponent<tk2dTextMesh>().color = Color.red;
		}
		else {
			weapon.transform.FindChild("Button/FirstAid/blind").gameObject.SetActive(false);
			weapon.transform.FindChild("PriceTextMesh/FirstAid").GetComponent<tk2dTextMesh>().color = Color.white;
		}
					
		weapon.transform.FindChild("PriceTextMesh/FirstAid").GetComponent<tk2dTextMesh>().Commit();
		weapon.transform.FindChild("BulletCount/FirstAid").GetComponent<tk2dTextMesh>().text = ((int)(ratio * 100.0f)).ToString() + "%";		
		weapon.transform.FindChild("BulletCount/FirstAid").GetComponent<tk2dTextMesh>().Commit();		
	}
	
	/// <summary>
	/// The name must match a child of faces and a prefab under Resources/Prefabs/NamedCharacters.
	/// The old face is dimmed to 40% grey before recentCharacter changes, and the new one is then
	/// drawn at full color.
	/// </summary>
	public void SelectCharacter(string name, bool sfx)
	{
		if (!isFadeOn) {
			GetFaceObject(data.recentCharacter).GetComponent<tk2dSprite>().color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
			data.recentCharacter = name;
			GetFaceObject(data.recentCharacter).GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);	
			
			SetPreviewCharacter();
			
			if (sfx)
			{
				AudioController.Play("click_02");
			}
		}
	}
	
	private GameObject GetFaceObject(string name)
	{
		return faces.transform.FindChild(name).gameObject;
	}
	
	private void SetPreviewCharacter()
	{			
		// Destroy takes effect at the end of the frame, so the foreach still visits every child
		// while the old preview is removed.
		foreach(Transform child in preview.transform)
		{
			if (child.tag == "character_root")
			{
				Destroy(child.gameObject);						
			}
		}				
		
		GameObject character = (GameObject)Instantiate(Resources.Load("Prefabs/NamedCharacters/" + data.recentCharacter, typeof(GameObject)));
		// Removes the "(Clone)" suffix so the name matches lookups for the label, rank and
		// description.
		character.name = character.name.Replace("(Clone)", string.Empty);
		
		character.transform.parent = preview.transform;
		character.transform.localPosition = new Vector3(-0.4808909f, -0.2363417f, 0.0f);		
		character.transform.localScale = new Vector3 (1.5f, 1.5f, 1.0f);
		// The walk animation is attached at runtime, so prefabs need no Animation component of
		// their own.
		character.AddComponent<Animation>();
		character.animation.AddClip (walkAnimationClip, walkAnimationClip.name);		
		character.animation.Play (walkAnimationClip.name);
		
		preview.transform.FindChild("Name").gameObject.GetComponent<tk2dTextMesh>().text = character.name;
		preview.transform.FindChild("Name").gameObject.GetComponent<tk2dTextMesh>().Commit();
		
		if (scoreBoard != null)
		{
			// The value from GetRank is shown plus one.
			int rank = scoreBoard.GetComponent<BBScoreBoard>().GetRank(DefineClass.GetCharacterIndex(character.name)) + 1;
			
			preview.transform.FindChild("Rank").gameObject.GetComponent<tk2dTextMesh>().text = "Rank " + rank.ToString();
			preview.transform.FindChild("Rank").gameObject.GetComponent<tk2dTextMesh>().Commit();
		}
		
		preview.transform.FindChild("description").gameObject.GetComponent<tk2dTextMesh>().text = DefineClass.GetCharacterDescription(character.name);
		preview.transform.FindChild("description").gameObject.GetComponent<tk2dTextMesh>().Commit();
	}
	
	/// <summary>
	/// Called with false before the strip moves, and by the iTween oncomplete with true once it
	/// stops. Play needs the slot to be unlocked, but stopping does not; slot lastStage + 1 has no
	/// preview and is skipped.
	/// </summary>
	public void AnimateCurrentStagePreview(bool bPlay)
	{
		if (bPlay)
		{		
			if (currentStage <= DefineClass.lastStage)
			{									
				if (currentStage <= openedStage)
				{
					stageRoot.transform.FindChild(currentStage.ToString() + "/StagePreview").gameObject.GetComponent<tk2dAnimatedSprite>().Play();					
				}
			}
			else if (currentStage == (DefineClass.lastStage + 2))
			{				
				if (openedStage >= DefineClass.lastStage + 1)
				{
					stageRoot.transform.FindChild("Ending/StagePreview").gameObject.GetComponent<tk2dAnimatedSprite>().Play();
				}
			}
		}
		else {
			if (currentStage <= DefineClass.lastStage)
			{
				stageRoot.transform.FindChild(currentStage.ToString() + "/StagePreview").gameObject.GetComponent<tk2dAnimatedSprite>().StopAndResetFrame();		
			}
			else if (currentStage == (DefineClass.lastStage + 2))
			{
				stageRoot.transform.FindChild("Ending/StagePreview").gameObject.GetComponent<tk2dAnimatedSprite>().StopAndResetFrame();
			}
		}		
	}
	
	/// <summary>
	/// Moves back one slot. The 0.1 s hold is shorter than the 0.3 s tween. The click sounds even
	/// at stage 1, but not while input is held.
	/// </summary>
	public void PrevStagePressed()
	{
		if (inputHoldTime > 0.0f)
		{
			return;
		}
						
		if (currentStage > 1)
		{
			inputHoldTime = 0.1f;
			AnimateCurrentStagePreview(false);
			
			currentStage--;
			
			// The target follows the Start formula; moving from stage 4 to 3 tweens x to -6.
			iTween.MoveTo(stageRoot, iTween.Hash("x", -3.0f * (currentStage - 1), "time", 0.3f, "oncomplete", "AnimateCurrentStagePreview", "oncompleteparams", true, "oncompletetarget", gameObject));
			
			if (currentStage == 1)
			{
				prevStageButton.SetActive(false);
			}
			
			// Leaving the last slot brings the next arrow back.
			if (!nextStageButton.activeInHierarchy)
			{
				nextStageButton.SetActive(true);
			}

			if (currentStage > DefineClass.lastStage)
			{
				if (currentStage == DefineClass.lastStage + 1)
				{
					applyButton.SetActive(false);				
				}
				else if ( int.Parse(data.openedStage) > DefineClass.lastStage)
				{
					applyButton.SetActive(true);
				}
				else {
					applyButton.SetActive(false);				
				}
			}
			else 
			{
				if (currentStage > int.Parse(data.openedStage))
				{
					applyButton.SetActive(false);
				}
				else 
				{
					applyButton.SetActive(true);
				}				
			}			
		}
		AudioController.Play ("click_03");
	}
	
	/// <summary>
	/// Mirror of PrevStagePressed, capped at lastStage + 2.
	/// </summary>
	public void NextStagePressed()
	{
		if (inputHoldTime > 0.0f)
		{
			return;
		}
		
		if (currentStage < DefineClass.lastStage + 2)
		{
			inputHoldTime = 0.1f;
			AnimateCurrentStagePreview(false);
			
			currentStage++;
			
			iTween.MoveTo(stageRoot, iTween.Hash("x", -3.0f * (currentStage - 1), "time", 0.3f, "oncomplete", "AnimateCurrentStagePreview", "oncompleteparams", true, "oncompletetarget", gameObject));
			
			if (currentStage == DefineClass.lastStage + 2)
			{
				nextStageButton.SetActive(false);
			}
			
			if (!prevStageButton.activeInHierarchy)
			{
				prevStageButton.SetActive(true);
			}			
			
			if (currentStage > DefineClass.lastStage)
			{
				if (currentStage == DefineClass.lastStage + 1)
				{
					applyButton.SetActive(false);
				}
				else if ( int.Parse(data.openedStage) > DefineClass.lastStage)
				{
					applyButton.SetActive(true);
				}
				else {
					applyButton.SetActive(false);				
				}			
			}
			else 
			{
				if (currentStage > int.Parse(data.openedStage))
				{
					applyButton.SetActive(false);
				}
				else 
				{
					applyButton.SetActive(true);
				}		
			}
		}		
		AudioController.Play ("click_03");		
	}
	
	public void ApplyPressed()
	{
		if (inputHoldTime > 0.0f)
		{
			return;
		}
	
		// Mode 0: without the full version, any stage above 1 opens the purchase window instead.
		// That call's own debounce passes because this method already returned on a positive hold.
		if (currentMode == 0)
		{
			if(!isPurchased)
			{
				if (currentStage > 1)
				{
					OpenFullVersionWindow();
					return;
				}
			}
			// Stored here and read in mode 1; the arrows are hidden next, so currentStage cannot
			// change in between.
			GameplayDataManager.selectedPlayStage = currentStage.ToString();
			
			// Animate
			prevStageButton.SetActive(false);
			nextStageButton.SetActive(false);
			
			// Backboards slide in first, then the weapon, face and preview panels scale in with
			// 0.3, 0.5 and 0.7 s delays; the last one finishes at 1.0 s, matching the input hold.
			iTween.MoveTo(backboard_L, iTween.Hash("position", new Vector3(-0.917f, 0.0f, -0.03f), "easetype", "easeOutExpo", "time", 0.3f));
			iTween.MoveTo(backboard_R, iTween.Hash("position", new Vector3(0.917f, 0.0f, -0.03f), "easetype", "easeOutExpo", "time", 0.3f));
			iTween.ScaleTo(weapon, iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1.0f), "delay", 0.3f, "time", 0.3f));
			iTween.ScaleTo(faces, iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1.0f), "delay", 0.5f, "time", 0.3f));
			iTween.ScaleTo(preview, iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1.0f), "delay", 0.7f, "time", 0.3f));
			
			currentMode = 1;
				
			inputHoldTime = 1.0f;			
		}
		else if (currentMode == 1)
		{
			// Mode 1: saves the recent stage, then picks the scene name. Slot lastStage + 2 gives
			// "Ending", stage 6 gives "Stage6", and other stages give forms such as "Stage3SideB".
			data.recentStage = currentStage.ToString();			
			GameplayDataManager.SaveData();
						
			if (int.Parse(GameplayDataManager.selectedPlayStage) == DefineClass.lastStage + 2)
			{
				PlayerPrefs.SetString("NextScene", "Ending");				
			}
			else if (GameplayDataManager.selectedPlayStage != "6")
			{
				PlayerPrefs.SetString("NextScene", "Stage" + GameplayDataManager.selectedPlayStage + "Side" + GameplayDataManager.selectedPlaySide);
			}
			else {
				PlayerPrefs.SetString("NextScene", "Stage" + GameplayDataManager.selectedPlayStage);				
			}
			
			FadeOut();
		}
		AudioController.Play ("click_02");
	}
	
	public void BackPressed()
	{
		if (inputHoldTime > 0.0f)
		{
			return;
		}
		
		// Mode 0 returns to the title; it destroys the scoreboard, audio and frame objects found
		// by name before fading out.
		if (currentMode == 0)
		{
			Destroy(GameObject.Find("AudioController"));
			Destroy(GameObject.Find("BBScore"));
			Destroy(GameObject.Find("FixedFrameObject"));
			
			PlayerPrefs.SetString("NextScene", "Title");				
			FadeOut();
		}
		else if (currentMode == 1)
		{
			// Reverses the apply animation in the opposite order; the backboards start after 0.7 s
			// and finish at 1.0 s, matching the hold.
			iTween.ScaleTo(preview, iTween.Hash("scale", new Vector3(0.0f, 0.0f, 0.0f), "time", 0.3f));
			iTween.ScaleTo(faces, iTween.Hash("scale", new Vector3(0.0f, 0.0f, 0.0f), "delay", 0.2f, "time", 0.3f));
			iTween.ScaleTo(weapon, iTween.Hash("scale", new Vector3(0.0f, 0.0f, 0.0f), "delay", 0.4f, "time", 0.3f));
			iTween.MoveTo(backboard_L, iTween.Hash("position", new Vector3(-2.76f, 0.0f, -0.01f), "easetype", "easeInExpo", "delay", 0.7f, "time", 0.3f));
			iTween.MoveTo(backboard_R, iTween.Hash("position", new Vector3(2.76f, 0.0f, -0.01f), "easetype", "easeInExpo", "delay", 0.7f, "time", 0.3f));
			
			// Restores the arrows except at the matching end of the strip.
			if (currentStage != 1)
			{
				prevStageButton.SetActive(true);
			}
			
			if (currentStage != (DefineClass.lastStage + 2))
			{
				nextStageButton.SetActive(true);
			}
			
			currentMode = 0;
				
			inputHoldTime = 1.0f;
		}
		AudioController.Play ("click_02");		
	}
	
	/// <summary>
	/// Dims the screen to alpha 0.9 behind the window and sets isFadeOn so character taps are
	/// ignored.
	/// </summary>
	public void OpenFullVersionWindow()
	{
		if (inputHoldTime > 0.0f)
		{
			return;
		}
				
		fadeObject.SetActive(true);
		SetFadeSpriteAlpah(0.9f);
		iTween.ScaleTo(fullVersionWindow, new Vector3(1.0f, 1.0f, 1.0f), 0.3f);
		inputHoldTime = 0.3f;
		isFadeOn = true;		
		AudioController.Play ("click_03");
	}
	
	/// <summary>
	/// Closes the window but leaves the dim overlay as a backdrop for the indicator; resetting the
	/// timer restarts the 20-second timeout in Update.
	/// </summary>
	public void BuyFullVersion()
	{
		AudioController.Play ("click_03");
		CloseFullVersionWindow();
		indicator.SetActive(true);
		indicatorActivateTime = 0.0f;
		GameObject.Find("InAppBillingManager").GetComponent<InAppBillingManager>().BuyFullVersion();		
	}
	
	/// <summary>
	/// Same flow as BuyFullVersion, but asks the billing manager to restore earlier transactions.
	/// </summary>
	public void CheckPurchased()
	{
		AudioController.Play ("click_03");
		CloseFullVersionWindow();
		indicator.SetActive(true);
		indicatorActivateTime = 0.0f;	
		GameObject.Find("InAppBillingManager").GetComponent<InAppBillingManager>().RequestTransactionRestore();
	}
	
	/// <summary>
	/// Persists the unlock, so later visits to this scene set isPurchased in Start and hide the
	/// button.
	/// </summary>
	public void UnlockFullVersion()
	{
		PlayerPrefs.SetInt("FullVersionPurchased", 1);
		isPurchased = true;
		indicator.SetActive(false);		
		openFullVersionWindowButton.SetActive(false);
	}
	
	/// <summary>
	/// The window close runs before inputHoldTime is set to 0.3; in the other order, its debounce
	/// check would return without closing.
	/// </summary>
	public void CloseFullVersionWindowPressed()
	{
		CloseFullVersionWindow();
		SetFadeSpriteAlpah(0.0f);
		fadeObject.SetActive(false);
		inputHoldTime = 0.3f;
		isFadeOn = false;
	}
	
	private void CloseFullVersionWindow()
	{
		if (inputHoldTime > 0.0f)
		{
			return;
		}
		
		// Shrinks x and y to zero and keeps z at 1.
		iTween.ScaleTo(fullVersionWindow, new Vector3(0.0f, 0.0f, 1.0f), 0.3f);
		AudioController.Play ("click_01");
	}
	
	/// <summary>
	/// Shows the message immediately at full scale, without a tween.
	/// </summary>
	public void OpenAlertWindow(string message)
	{
		indicator.SetActive(false);
		
		alertWindow.transform.FindChild("Message").gameObject.GetComponent<tk2dTextMesh>().text = message;
		alertWindow.transform.FindChild("Message").gameObject.GetComponent<tk2dTextMesh> ().Commit ();				
		
		alertWindow.transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// Also clears the dim overlay left by the purchase flow and restores character selection.
	/// </summary>
	public void CloseAlertWindow()
	{
		iTween.ScaleTo(alertWindow, new Vector3(0.0f, 0.0f, 1.0f), 0.3f);
		SetFadeSpriteAlpah(0.0f);
		fadeObject.SetActive(false);
		inputHoldTime = 0.3f;
		isFadeOn = false;
	}
	
	/// <summary>
	/// Money affects whether every item is affordable, so all shop panels and the life bar are
	/// redrawn after each deduction. Callers check the balance beforehand.
	/// </summary>
	private void UseMoney(int money)
	{		
		data.money -= money;
		GameplayDataManager.SaveData();
		SetMoney();		
		SetMeleeWeaponState();
		for (int i=0; i<8; i++)
		{
			SetRangeWeaponState(i);
		}		
			
		SetLifeBarState(-1);			
		
		AudioController.Play("money");
	}
	
	/// <summary>
	/// Each press upgrades one grade: 0 to 1 costs handHammerPrice and 1 to 2 costs bigHammerPrice;
	/// this method has no debounce.
	/// </summary>
	public void BuyMeleePressed()
	{
		if (data.meleeWeaponGrade == 0 && data.money >= DefineClass.handHammerPrice)
		{
			data.meleeWeaponGrade = 1;
			UseMoney(DefineClass.handHammerPrice);
		}
		else if (data.meleeWeaponGrade == 1 && data.money >= DefineClass.bigHammerPrice)
		{
			data.meleeWeaponGrade = 2;
			UseMoney(DefineClass.bigHammerPrice);
		}		
	}
	
	/// <summary>
	/// Fixed-index entry points for range slots 0 to 7.
	/// </summary>
	public void BuyRange0Pressed()
	{
		BuyRange (0);						
	}
	
	public void BuyRange1Pressed()
	{
		BuyRange (1);						
	}
	
	public void BuyRange2Pressed()
	{
		BuyRange (2);						
	}
	
	public void BuyRange3Pressed()
	{
		BuyRange (3);						
	}
	
	public void BuyRange4Pressed()
	{
		BuyRange (4);						
	}
	
	public void BuyRange5Pressed()
	{
		BuyRange (5);						
	}
	
	public void BuyRange6Pressed()
	{
		BuyRange (6);						
	}
	
	public void BuyRange7Pressed()
	{
		BuyRange (7);						
	}
	
	/// <summary>
	/// An opened slot buys bulletBaseCount more bullets while under the max, so the total can pass
	/// the max. With a max of 30, a base of 10 and 25 held, the count becomes 35. A locked slot is
	/// opened and gets its first batch for the weapon price.
	/// </summary>
	private void BuyRange(int index)
	{
		if (data.rangeWeaponOpen[index])
		{
			if (data.money >= DefineClass.bulletPrice[index] && data.rangeWeaponBulletCount[index] < DefineClass.bulletMaxCount[index])
			{
				data.rangeWeaponBulletCount[index] += DefineClass.bulletBaseCount[index];
				UseMoney(DefineClass.bulletPrice[index]);
			}
		}
		else 
		{
			if (data.money >= DefineClass.rangeWeaponPrice[index])
			{
				data.rangeWeaponOpen[index] = true;
				data.rangeWeaponBulletCount[index] += DefineClass.bulletBaseCount[index];
				UseMoney(DefineClass.rangeWeaponPrice[index]);
			}			
		}
	}
	
	public void FirstAidPressed()
	{
		// Saved life jumps to the maximum at once, while the displayed bar catches up through an
		// 0.8 s linear tween that calls UpdateLifeBar.
		if (data.playerLife < DefineClass.playerMaxLife && data.money >= DefineClass.firstAidPrice)
		{
			iTween.ValueTo(gameObject, iTween.Hash("from", data.playerLife, "to", DefineClass.playerMaxLife, "onupdate", "UpdateLifeBar", "easetype", "linear", "time", 0.8f));			
			data.playerLife = DefineClass.playerMaxLife;
			UseMoney(DefineClass.firstAidPrice);
		}
	}
	
	/// <summary>
	/// iTween passes a float; it is truncated before drawing.
	/// </summary>
	public void UpdateLifeBar(float life)
	{
		SetLifeBarState((int)life);		
	}
	
	private void FadeIn()
	{
		// Takes the overlay from opaque to clear in 1 s.
		iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "onupdate", "SetFadeSpriteAlpah", "oncomplete", "OnFadeInEnd", "time", 1.0f));
	}
	
	private void FadeOut()
	{
		// Re-enables the overlay, which OnFadeInEnd or the window handlers may have disabled.
		fadeObject.SetActive(true);		
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "onupdate", "SetFadeSpriteAlpah", "oncomplete", "OnFadeOutEnd", "time", 1.0f));
	}
	
	/// <summary>
	/// Target of the iTween onupdate callbacks, so it stays public with one float parameter; only
	/// alpha varies, and the color stays white.
	/// </summary>
	public void SetFadeSpriteAlpah(float alpha)
	{
		fadeObject.GetComponent<tk2dSlicedSprite>().color = new Color(1.0f, 1.0f, 1.0f, alpha);
	}
	
	public void OnFadeInEnd()
	{
		fadeObject.SetActive(false);
	}
	
	public void OnFadeOutEnd()
	{			
		// NextScene, written before each FadeOut, is left in PlayerPrefs when the Loading scene
		// starts.
		Application.LoadLevel("Loading");
	}
}
