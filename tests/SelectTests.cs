/*
 * Tests of the stage select screen for side A. OpenSelect sets the opened stage, the money and, if
 * asked, the full-version flag before Select loads, and Next slides one slot and waits for the
 * slide to finish. The screen has seven stage slots and an Ending slot. Tests cover locks and the
 * apply button, the full-version store flow, character picking and dragging, the shop, and leaving
 * either to the loading scene or back to the title.
 */
using UnityEngine;
using Xunit;

public class SelectTests {

	// The stage select screen for side A, after the title, with the save and purchase given.
	static void OpenSelect(string openedStage, int money, bool purchased) {
		Play.Start("Title");
		GameplayDataManager.sideAData.openedStage = openedStage;
		GameplayDataManager.sideAData.money = money;
		if(purchased) {
			PlayerPrefs.SetInt("FullVersionPurchased", 1);
		}
		Play.Load("Select");
	}

	static bool Active(string path) {
		// activeInHierarchy is used so that an object under a hidden parent counts as hidden.
		return Play.Obj(path).activeInHierarchy;
	}

	static void Next(int times) {
		for(int i = 0; i < times; i++) {
			Play.Press("StageSelect", "NextStagePressed");
			Engine.Run(0.4f);
		}
	}

	[Fact]
	public void BrowsingShowsLocksAndTheApplyButtonOnlyWhereItMayBeUsed() {
		OpenSelect("2", 100, false);
		Assert.False(Active("StageSelect/prevStageButton"));
		Assert.False(Active("StageSelect/stageRoot/2/Lock"));
		Assert.True(Active("StageSelect/stageRoot/3/Lock"));
		Assert.True(Active("StageSelect/stageRoot/Ending/Lock"));

		Next(1);
		Assert.True(Active("StageSelect/prevStageButton"));
		Assert.True(Active("StageSelect/applyButton"));
		// Each slot is 3 units wide, so the strip moves from 0 to -3 when it reaches stage 2.
		Assert.Equal(-3f, Play.Obj("StageSelect/stageRoot").transform.position.x, 3);
		Assert.True(Play.Obj("StageSelect/stageRoot/2/StagePreview").GetComponent<tk2dAnimatedSprite>().isPlaying);

		Next(1);
		// Stage 3 is beyond the opened stage 2, so it cannot be applied.
		Assert.False(Active("StageSelect/applyButton"));
		Next(5);
		// Seven Nexts from stage 1 reach the Ending slot, and there is no slot after it.
		Assert.False(Active("StageSelect/nextStageButton"));
		Assert.False(Active("StageSelect/applyButton"));
		Play.Press("StageSelect", "PrevStagePressed");
		Assert.True(Active("StageSelect/nextStageButton"));
	}

	[Fact]
	public void TheEndingSlotOpensAfterTheLastStage() {
		OpenSelect("7", 100, true);
		Assert.False(Active("StageSelect/stageRoot/Ending/Lock"));
		Next(7);
		Assert.True(Active("StageSelect/applyButton"));
	}

	[Fact]
	public void BuyingAndRestoringTheFullVersionEndInTheStoresAlerts() {
		OpenSelect("2", 100, false);
		Play.Press("StageSelect", "OpenFullVersionWindow");
		Engine.Run(0.4f);
		Play.Press("StageSelect", "BuyFullVersion");
		Assert.Equal("Purchase failed.", Play.Text("StageSelect/alertWindow/Message"));
		Assert.False(Active("StageSelect/indicator"));

		Play.Press("StageSelect", "CloseAlertWindow");
		Engine.Run(0.4f);
		Play.Press("StageSelect", "OpenFullVersionWindow");
		Engine.Run(0.4f);
		Play.Press("StageSelect", "CheckPurchased");
		// The indicator is still on at 9.8 s, and by 10.1 s the alert has replaced it.
		Engine.Run(9.8f);
		Assert.True(Active("StageSelect/indicator"));
		Engine.Run(0.3f);
		Assert.Equal("Purchase could not be completed.", Play.Text("StageSelect/alertWindow/Message"));
		Assert.False(Active("StageSelect/indicator"));
		Assert.Equal(0, PlayerPrefs.GetInt("FullVersionPurchased"));
	}

	[Fact]
	public void StagesAfterTheFirstNeedTheFullVersion() {
		OpenSelect("2", 100, false);
		Next(1);
		Play.Press("StageSelect", "ApplyPressed");
		Engine.Run(0.7f);
		Assert.Equal(Vector3.one, Play.Obj("StageSelect/fullVersionWindow").transform.localScale);
		// A faces strip at zero scale shows that the character step was not opened; the
		// full-version window was opened instead.
		Assert.Equal(0f, Play.Obj("StageSelect/CharacterSelect/FacesFrame/faces").transform.localScale.x);

		// Only a test's own call makes the store answer paid.
		Play.Press("StageSelect", "BuyFullVersion");
		IABAndroidManager.SimulatePurchaseSucceeded("badboysfullversion");
		Assert.Equal(1, PlayerPrefs.GetInt("FullVersionPurchased"));
		Assert.False(Active("StageSelect/openFullVersionWindowButton"));
	}

	[Fact]
	public void TappingAFaceSelectsThatCharacterAndTheStripCanBeDragged() {
		OpenSelect("1", 100, false);
		Play.Press("StageSelect", "ApplyPressed");
		Engine.Run(1.1f);
		GameObject doctor = Play.Obj("StageSelect/CharacterSelect/FacesFrame/faces/Doctor");
		EasyTouch.RaiseSimpleTap(doctor, doctor.transform.position);
		Engine.Frame();
		Assert.Equal("Doctor", Play.Text("StageSelect/preview/Name"));
		Assert.Equal("Rank 1", Play.Text("StageSelect/preview/Rank"));
		Assert.Equal("do you have some VIRUS?", Play.Text("StageSelect/preview/description"));
		// A white tint marks the face that is currently picked.
		Assert.Equal(Color.white, doctor.GetComponent<tk2dSprite>().color);
		Assert.Equal("Doctor", GameplayDataManager.sideAData.recentCharacter);
		Assert.Single(Play.Obj("StageSelect/preview").GetComponentsInChildren<Animation>());

		EasyTouch.RaiseDragStart(doctor, new Vector3(0, 0, 0));
		EasyTouch.RaiseDrag(doctor, new Vector3(-0.1f, 0, 0));
		Assert.Equal(-0.1f, Play.Obj("StageSelect/CharacterSelect/FacesFrame/faces").transform.position.x, 3);
		EasyTouch.RaiseDragEnd(doctor, new Vector3(-0.5f, 0, 0));
		Engine.Run(1.0f);
		// The strip does not stop at the release point of -0.5; after 1 s it has settled at -0.25.
		Assert.Equal(-0.25f, Play.Obj("StageSelect/CharacterSelect/FacesFrame/faces").transform.position.x, 3);
	}

	[Fact]
	public void TheShopTakesMoneySavesAndFollowsTheMoneyWithPricesAndBlinds() {
		OpenSelect("1", 1000, false);
		GameplayDataManager.sideAData.playerLife = 500;
		Play.Press("StageSelect", "BuyRange1Pressed");
		// Weapon 1 cost $350 (1000 - 650). It now has 100 bullets, and its next price is $180.
		Assert.Equal("$ 650", Play.Text("StageSelect/currentMoneyTextMesh"));
		Assert.Equal("100", Play.Text("StageSelect/weapon/BulletCount/Range_1"));
		Assert.Equal("$ 180", Play.Text("StageSelect/weapon/PriceTextMesh/Range_1"));
		// The string reads as money 650, melee grade 0, then the pistol pair True,50 and weapon
		// 1's pair True,100.
		Assert.Contains("650,0,True,50,True,100", PlayerPrefs.GetString("SidaASavaData"));

		Play.Press("StageSelect", "FirstAidPressed");
		Engine.Run(1.0f);
		Assert.Equal(400, GameplayDataManager.sideAData.money);
		// First aid cost $250 (650 - 400) and brought life back to the full 1000.
		Assert.Equal(1000, GameplayDataManager.sideAData.playerLife);
		Assert.Equal("100%", Play.Text("StageSelect/weapon/BulletCount/FirstAid"));
		Assert.Empty(Debug.errors);

		// Not enough money: nothing is bought and the blind covers the button.
		Play.Press("StageSelect", "BuyMeleePressed");
		Assert.Equal(0, GameplayDataManager.sideAData.meleeWeaponGrade);
		Assert.Equal(400, GameplayDataManager.sideAData.money);
		Assert.True(Active("StageSelect/weapon/Button/Melee/blind"));
		Assert.True(Active("StageSelect/weapon/Button/Range_2/blind"));
		Assert.Equal(Color.red, Play.Obj("StageSelect/weapon/PriceTextMesh/Range_2").GetComponent<tk2dTextMesh>().shownColor);
		GameplayDataManager.sideAData.money = 200;
		GameplayDataManager.sideAData.playerLife = 500;
		Play.Press("StageSelect", "FirstAidPressed");
		// First aid costs 250, so with only 200 neither the money nor the 500 life changes.
		Assert.Equal(new[] { 200, 500 }, new[] { GameplayDataManager.sideAData.money, GameplayDataManager.sideAData.playerLife });
	}

	[Fact]
	public void BulletsAtTheirMaximumShowMaxUnderTheBlind() {
		OpenSelect("1", 10000, false);
		GameplayDataManager.sideAData.rangeWeaponBulletCount[0] = 250;
		Play.Press("StageSelect", "BuyRange0Pressed");
		// 250 bullets plus one purchase goes over the cap, so the count is held at 300 and shown
		// as MAX.
		Assert.Equal("MAX\n300", Play.Text("StageSelect/weapon/BulletCount/Range_0"));
		Assert.True(Active("StageSelect/weapon/Button/Range_0/blind"));
	}

	[Fact]
	public void ApplyWritesTheStagesSceneNameAndBackReturns() {
		OpenSelect("7", 100, true);
		Play.Press("StageSelect", "ApplyPressed");
		Engine.Run(1.1f);
		Play.Press("StageSelect", "BackPressed");
		Engine.Run(1.1f);
		Assert.Equal(0f, Play.Obj("StageSelect/weapon").transform.localScale.x);
		Assert.True(Active("StageSelect/nextStageButton"));

		Next(5);
		Play.Press("StageSelect", "ApplyPressed");
		Engine.Run(1.1f);
		Play.Press("StageSelect", "ApplyPressed");
		Assert.Equal("Stage6", PlayerPrefs.GetString("NextScene"));
		Assert.Equal("6", GameplayDataManager.sideAData.recentStage);
		Engine.Run(1.1f);
		Assert.Equal("Loading", Application.loadedLevelName);

		Play.Restart("Title");
		GameplayDataManager.selectedPlaySide = "A";
		Play.Load("Select");
		// Two Nexts land on the Ending slot, so after the restart the screen opened on stage 6,
		// the recent stage written above.
		Next(2);
		Play.Press("StageSelect", "ApplyPressed");
		Engine.Run(1.1f);
		Play.Press("StageSelect", "ApplyPressed");
		Assert.Equal("Ending", PlayerPrefs.GetString("NextScene"));
	}

	[Fact]
	public void BackOnTheStagePanelReturnsToAFreshTitle() {
		OpenSelect("1", 100, false);
		Play.Press("StageSelect", "BackPressed");
		Engine.Run(1.2f);
		Assert.Equal("Title", Application.loadedLevelName);
		// The title is loaded fresh, so its score board is present again.
		Assert.NotNull(Play.Obj("BBScore/BBScoreBoard").GetComponent<BBScoreBoard>());
	}
}
