/*
 * Drives stage scenes end to end through test helpers. Each test sets side A data, enters a stage
 * with its event type, advances simulated time, then checks HUD objects, player state, saved
 * PlayerPrefs strings and the loaded scene. The tests cover a normal stage 1 clear, failure by an
 * event crash or by the player's death, the ending stage's full clear, and quitting the ending
 * from pause. Every test begins from Play.Start("Title"), directly or through EnterStage1, and
 * ends by asserting no logged errors.
 */
using UnityEngine;
using Xunit;

public class StageFlowTests {

	[Fact]
	public void AStageFadesInWalksInSpawnsEnemiesStartsItsEventAndAClearSavesAndGoesBackToSelect() {
		Play.Start("Title");
		GameplayDataManager.sideAData.recentCharacter = "Doctor";
		GameplayDataManager.sideAData.meleeWeaponGrade = 2;
		StageScene.Enter("Stage1SideA", "1", typeof(Stage1SideAEvent), StageScene.Stage1SideA);
		StageManager manager = Play.Obj("Stage").GetComponent<StageManager>();
		// At 0.2 s the fade sprite's alpha is expected to be partway. By 0.5 s the fade is off and
		// the start text is shown.
		Engine.Run(0.2f);
		Assert.InRange(Play.Obj("HUD/Fade").GetComponent<tk2dSlicedSprite>().color.a, 0.1f, 0.9f);
		Engine.Run(0.3f);
		Assert.False(Play.Obj("HUD/Fade").activeSelf);
		Assert.True(Play.Obj("HUD/Alert/Text_Start").activeSelf);
		Engine.Run(1.7f);
		// At 2.2 s control is still off. By 2.5 s the player stands at x 0, to 3 decimal places,
		// and has control.
		Assert.False(StageScene.Player().isControlEnable);
		Engine.Run(0.3f);
		Assert.Equal(0f, Play.Obj("Player").transform.position.x, 3);
		Assert.True(StageScene.Player().isControlEnable);

		// Records the peak EnemyRoot child count over 60 one-second steps. The count at the last
		// step may be lower than the peak.
		int most = 0;
		for(int i = 0; i < 60; i++) {
			Engine.Run(1);
			most = System.Math.Max(most, Play.Obj("EnemyRoot").transform.childCount);
		}
		Assert.Equal(6, most);

		// A kill pays money, which the clear saves.
		StageScene.Touch("Right/First");
		Engine.Run(0.15f);
		// Delivers OnTriggerEnter to the first enemy with the swing clone's collider directly,
		// rather than waiting for physics to report the hit.
		Play.Obj("EnemyRoot").transform.GetChild(0).SendMessage("OnTriggerEnter", Play.Obj("BulletRoot/swing(Clone)").GetComponent<Collider>());
		int money = StageScene.Player().money;
		Assert.True(money > 100);

		// Set before the one-second D press, after which the event script must be enabled.
		manager.eventStartPosition = 0.5f;
		StageScene.Key(KeyCode.D, 1);
		Assert.True(manager.eventScript.enabled);
		// A limit of 1 lets the clear text be checked after a 7.6 s run.
		Play.Obj("Stage").GetComponent<Stage1SideAEvent>().limitTime = 1;
		Engine.Run(7.6f);
		Assert.True(Play.Obj("HUD/Alert/Text_Clear").activeSelf);
		Assert.Equal("2", GameplayDataManager.sideAData.openedStage);
		Assert.Equal("2", GameplayDataManager.sideAData.recentStage);
		// The save must contain the money read right after the kill, so the clear stores the
		// kill's pay.
		Assert.StartsWith("0,2,2,Doctor," + money + ",2,", PlayerPrefs.GetString("SidaASavaData"));
		Assert.StartsWith("0,1,0", PlayerPrefs.GetString("BBScoreSideA"));
		Assert.Equal("Select", PlayerPrefs.GetString("NextScene"));
		Assert.Contains("applause", AudioController.Playing("SFX"));
		Engine.Run(5);
		Assert.Equal("Stage1SideA", Application.loadedLevelName);
		// After 5 s the stage is still loaded. Single frames are stepped so the brief Loading
		// scene is seen before Select arrives within 30 frames.
		bool loading = false;
		for(int i = 0; i < 30; i++) {
			Engine.Frame();
			loading |= Application.loadedLevelName == "Loading";
		}
		Assert.True(loading);
		Assert.Equal("Select", Application.loadedLevelName);
		Assert.Empty(Debug.errors);
	}

	/// <summary>
	/// Starts fresh as Doctor with the given life and enters stage 1. The 2.5 s run matches the
	/// walk-in time measured in the first test.
	/// </summary>
	static void EnterStage1(int life) {
		Play.Start("Title");
		GameplayDataManager.sideAData.recentCharacter = "Doctor";
		GameplayDataManager.sideAData.playerLife = life;
		StageScene.Enter("Stage1SideA", "1", typeof(Stage1SideAEvent), StageScene.Stage1SideA);
		Engine.Run(2.5f);
	}

	[Fact]
	public void AFailedEventAndThePlayersDeathSaveAndGoBackToSelect() {
		EnterStage1(700);
		Play.Obj("Stage").GetComponent<StageManager>().eventStartPosition = 0;
		Engine.Run(7);
		// The crash value is above the 700 life, yet the save below still ends in 700, the life
		// set on entry.
		Play.Obj("Stage").GetComponent<Stage1SideAEvent>().Crash(800);
		Engine.Frame();
		Assert.True(Play.Obj("HUD/Alert/Text_Gameover").activeSelf);
		Assert.False(StageScene.Player().enabled);
		Assert.Equal("Select", PlayerPrefs.GetString("NextScene"));
		Assert.StartsWith("0,1,1,Doctor,100,", PlayerPrefs.GetString("SidaASavaData"));
		Assert.EndsWith(",700", PlayerPrefs.GetString("SidaASavaData"));
		Engine.Run(5.5f);
		Assert.Equal("Select", Application.loadedLevelName);

		// Killed by an enemy's swing: the life left, 0, is saved.
		EnterStage1(15);
		Engine.Run(2);
		// With only 15 life, one enemy swing must end the game.
		StageScene.EnemySwingHitsPlayer();
		Engine.Frame();
		Assert.True(Play.Obj("HUD/Alert/Text_Gameover").activeSelf);
		Assert.EndsWith(",0", PlayerPrefs.GetString("SidaASavaData"));
		Engine.Run(5.5f);
		Assert.Equal("Select", Application.loadedLevelName);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheLastStagesClearCountsAFullClearAndStartsTheSideOver() {
		Play.Start("Title");
		SIDEDATA data = GameplayDataManager.sideAData;
		data.recentCharacter = "Doctor";
		data.openedStage = "7";
		data.money = 500;
		data.playerLife = 600;
		data.rangeWeaponOpen[3] = true;
		data.rangeWeaponBulletCount[3] = 40;
		// Opened stage, money, life and range weapon 3 are all set, so the whole save string can
		// be compared after the clear.
		StageScene.Enter("Ending", "8", typeof(EndingEvent), StageScene.Ending);
		Engine.Run(2.5f);
		StageScene.Key(KeyCode.D, 10);
		// The character played is hidden among the others, the empty slots are filled, and they wander.
		Assert.False(Play.Obj("NPC/npc2").activeSelf);
		Assert.Equal(9, Play.Obj("NPC").GetComponentsInChildren<EndingNPCController>().Length);
		Assert.NotNull(Play.Obj("NPC/Coffee Mania(Clone)"));
		Assert.NotEqual(0f, Play.Obj("NPC/npc0").transform.position.x);
		Engine.Run(7);
		Assert.True(Play.Obj("HUD/Alert/Text_Clear").activeSelf);
		Assert.Equal(1, data.clearCount);
		// Compared whole, so any change to field order or to the values written on a full clear
		// breaks this line.
		Assert.Equal("1,1,1,Doctor,0,0,True,50,False,0,False,0,False,0,False,0,False,0,False,0,False,0,0,1000", PlayerPrefs.GetString("SidaASavaData"));
		Assert.StartsWith("0,1,0", PlayerPrefs.GetString("BBScoreSideA"));
		Assert.Equal("Select", PlayerPrefs.GetString("NextScene"));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void QuittingTheEndingOnItsWayUpstairsIsNoClear() {
		Play.Start("Title");
		GameplayDataManager.sideAData.recentCharacter = "Doctor";
		GameplayDataManager.sideAData.openedStage = "7";
		StageScene.Enter("Ending", "8", typeof(EndingEvent), StageScene.Ending);
		Engine.Run(5);
		// Moves the player to x 13.8. The pause exit then yields game over, not a clear, and
		// clearCount stays 0.
		Play.Obj("Player").transform.position = new Vector3(13.8f, 0, 0);
		Engine.Run(6);
		StageScene.Touch("Right/Pause");
		Play.Press("HUD/PauseMenu", "ExitButtonPressed");
		Engine.Run(1);
		Assert.True(Play.Obj("HUD/Alert/Text_Gameover").activeSelf);
		Assert.False(Play.Obj("HUD/Alert/Text_Clear").activeSelf);
		Assert.Equal(0, GameplayDataManager.sideAData.clearCount);
		Assert.Empty(Debug.errors);
	}
}
