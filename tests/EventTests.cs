/*
 * Each stage's scripted event is played through the test engine to a clear or a fail, and the test
 * then checks the HUD, saved progress and logged errors. The small helpers read scene objects by
 * path through Play.Obj. Kill, ThrowAtTheContainer and Defend act on the scene between time steps.
 * Each test starts its stage with S.Begin or S.Stage4Play, advances time with Engine.Run or
 * Engine.Frame, and ends each part by requiring Debug.errors to be empty or to hold one exact
 * message. Tests that cover both outcomes start the stage again before the second part.
 */
using System;
using UnityEngine;
using Xunit;
using S = StageScene;

// Each stage's event, from its opening to its clear and, where the event has one, its fail.
public class EventTests {

	static Transform Player() {
		return Play.Obj("Player").transform;
	}

	/// <summary>
	/// Reads activeSelf, the object's own flag, so a child counts as shown even while a parent
	/// above it is hidden.
	/// </summary>
	static bool Shown(string path) {
		return Play.Obj(path).activeSelf;
	}

	/// <summary>
	/// Counts direct children only; grandchildren are not included.
	/// </summary>
	static int Count(string root) {
		return Play.Obj(root).transform.childCount;
	}

	/// <summary>
	/// Returns the loaded prefab asset itself, not a copy, so a field set on it is seen by clones
	/// made after the change.
	/// </summary>
	static GameObject Prefab(string path) {
		return (GameObject)Resources.Load(path);
	}

	// Kills every live character under a root with a heavy hit.
	static void Kill(string root) {
		// GetComponentsInChildren with no argument skips inactive objects, so hidden characters
		// are neither hit nor checked.
		foreach(EnemyBaseController e in Play.Obj(root).GetComponentsInChildren<EnemyBaseController>()) {
			// Characters already dead are skipped so they are not hit a second time.
			if(!e.IsDead()) {
				// The hit lands at the character's own x, and 5000 damage is far beyond the 500
				// that empties the civilian's bar elsewhere in these tests.
				S.Hit(e.gameObject, "club", "player_attack", 5000, e.transform.position.x);
			}
		}
	}

	static void AssertFail() {
		// A fail shows the game-over text, hides the clear text and sets the next scene to Select.
		Assert.True(Shown("HUD/Alert/Text_Gameover"));
		Assert.False(Shown("HUD/Alert/Text_Clear"));
		Assert.Equal("Select", PlayerPrefs.GetString("NextScene"));
	}

	// Pause, then Exit: the stage is lost, even while its clear is still playing out.
	static void Quit() {
		// The four progress fields are joined into one string so a single comparison before and
		// after the exit covers them all.
		Func<string> stages = () => GameplayDataManager.sideAData.openedStage + GameplayDataManager.sideAData.recentStage + GameplayDataManager.sideBData.openedStage + GameplayDataManager.sideBData.recentStage;
		string before = stages();
		S.Touch("Right/Pause");
		Play.Press("HUD/PauseMenu", "ExitButtonPressed");
		// The 2.5 s wait lets the fail text and the NextScene value appear before they are
		// checked.
		Engine.Run(2.5f);
		AssertFail();
		Assert.Equal(before, stages());
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void Stage1SideA_CarsRushingPastThePlayerCrashIntoTheBuildingUntilItFalls() {
		S.Begin("Stage1SideA", "1", typeof(Stage1SideAEvent), S.Stage1SideA);
		// Sets the event's start position to 0 before any time runs.
		S.Manager().eventStartPosition = 0;
		Engine.Run(9.5f);
		// At 9.5 s the counter reads "01 : 40" and the APC is at x 18.
		Assert.Equal("01 : 40", Play.Text("HUD/Base/timeCounter"));
		Assert.Equal(18, Play.Obj("Stage/FIXED/APC").transform.position.x, 1);
		Player().position = new Vector3(21.15f, 0, 0);
		Engine.Run(14);
		// The expected x is 18 + 0.0014 × 50 × 14 = 18.98, checked to one decimal after the 14 s
		// step.
		Assert.Equal(18 + 0.0014f * 50 * 14, Play.Obj("Stage/FIXED/APC").transform.position.x, 1);
		// The life bar is checked to three decimals, 0.759, the same value the side B test expects
		// after its wait.
		Assert.Equal(0.759f, Play.Obj("HUD/Base/lifeBar/Bar").transform.localScale.x, 3);
		Assert.Null(Play.Obj("Car(Clone)"));
		Assert.NotNull(Play.Obj("FXManager/_GROUNDEXPLOSION(Clone)"));
		Engine.Run(30);
		Assert.True(Shown("Stage/FIXED/eventBuilding/Crack05"));
		Engine.Run(10.5f);
		AssertFail();
		// After the fail, the counter is hidden and the APC controller is disabled.
		Assert.False(Shown("HUD/Base/timeCounter"));
		Assert.False(Play.Obj("Stage/FIXED/APC").GetComponent<Stage1APCController>().enabled);
		Engine.Run(3);
		// The destroyed building sprite shows only after 3 more seconds, once the fail has already
		// been shown.
		Assert.Equal("event_building_destroyed", Play.Sprite("Stage/FIXED/eventBuilding"));
		Assert.False(Shown("Stage/FIXED/eventBuilding/Demonstrators"));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void Stage1SideB_CarsCrashingIntoTheBuildingBringItDownForTheClear() {
		S.Begin("Stage1SideB", "1", typeof(Stage1SideBEvent), S.Stage1SideB, "B");
		Engine.Run(10.5f);
		Assert.True(Shown("HUD/Base/lifeBar"));
		Player().position = new Vector3(21.15f, 0, 0);
		Engine.Run(15);
		// Standing at 21.15 for 15 s leaves the bar at 0.759, as on side A.
		Assert.Equal(0.759f, Play.Obj("HUD/Base/lifeBar/Bar").transform.localScale.x, 3);
		Engine.Run(40);
		Assert.True(Shown("HUD/Alert/Text_Clear"));
		Assert.False(Shown("HUD/Base/lifeBar"));
		// The clear opens side B's stage 2 in the save data.
		Assert.Equal("2", GameplayDataManager.sideBData.openedStage);
		Engine.Run(3);
		Assert.Equal("event_building_destroyed", Play.Sprite("Stage/FIXED/eventBuilding"));
		Assert.False(Shown("Stage/FIXED/molotov0"));
		Assert.Empty(Debug.errors);
	}

	// The escort starts when the player comes back left to the civilian.
	internal static Transform Escort() {
		S.Begin("Stage2SideA", "2", typeof(Stage2SideAEvent), S.Stage2SideA);
		// Runs 2.5 s, moves the player to x 16, then waits 4.5 s for the civilian to appear.
		Engine.Run(2.5f);
		Player().position = new Vector3(16, 0, 0);
		Engine.Run(4.5f);
		Assert.True(Shown("Civil"));
		// Stepping back to 15.2 and running one frame is what starts the escort.
		Player().position = new Vector3(15.2f, 0, 0);
		Engine.Frame();
		return Play.Obj("Civil").transform;
	}

	[Fact]
	public void Stage2SideA_TheEscortedCivilianReachingTheBuildingClearsAndItsDeathFails() {
		Transform civil = Escort();
		// The loop is capped at 900 frames and stops early once the clear text shows.
		for(int i = 0; i < 900 && !Shown("HUD/Alert/Text_Clear"); i++) {
			// Each frame the player is placed 0.2 to the right of the civilian, so the player
			// follows the civilian along the street.
			Player().position = civil.position + new Vector3(0.2f, 0, 0);
			Engine.Frame();
		}
		// The civilian must stop between 21.18 and 21.2.
		Assert.InRange(civil.position.x, 21.18f, 21.2f);
		Assert.True(Shown("HUD/Alert/Text_Clear"));
		Assert.True(Shown("Civil/package"));
		Assert.True(Count("EnemyRoot") > 6);
		Assert.Empty(Debug.errors);

		// A second Escort call starts a fresh stage for the fail case.
		civil = Escort();
		// One 500-damage hit from x 15.5 empties the civilian's bar at once; the fail shows after
		// one more frame.
		S.Hit(civil.gameObject, "club", "enemy_attack", 500, 15.5f);
		Assert.Equal(0f, Play.Obj("HUD/Base/civilLife/Bar").transform.localScale.x);
		Engine.Frame();
		AssertFail();
		Assert.Equal("raincoat_body_crying", Play.Sprite("Civil/character/Body"));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void Stage2SideB_PackagesTakenFromCiviliansAndSetBlowTheMachinesPartsOffUntilTheLastFalls() {
		S.Begin("Stage2SideB", "2", typeof(Stage2SideBEvent), S.Stage2SideB, "B");
		for(int round = 0; round < 2; round++) {
			GameObject civil = null;
			// Each round waits up to 1200 frames for a civilian clone to spawn.
			for(int i = 0; i < 1200 && civil == null; i++) {
				Engine.Frame();
				civil = Play.Obj("CivilB(Clone)");
			}
			Assert.Equal(18.62f, civil.transform.position.x, 2);
			// A swing at offset -0.3 on the civilian, then taking the package, puts the package
			// icon on the HUD.
			S.Swing(civil, -0.3f);
			S.Take("package");
			Assert.True(Shown("HUD/Base/package"));
			// Moving to x 21.9 sets the package: the icon goes away and a countdown starting at
			// "3" shows.
			Player().position = new Vector3(21.9f, 0, 0);
			Engine.Frame();
			Assert.False(Shown("HUD/Base/package"));
			Assert.Equal("3", Play.Text("Stage/FIXED/settedPackage/countdown"));
			// After 4 s the set package is gone.
			Engine.Run(4);
			Assert.False(Shown("Stage/FIXED/settedPackage"));
			// The dropped package sprite is told to destroy itself so the next round's spawn can
			// be found by name.
			Play.Obj("package/sprite").SendMessage("Destroy");
			Engine.Run(0.1f);
			Assert.Null(Play.Obj("CivilB(Clone)"));
		}
		// After two rounds the machine keeps one child, named "bar", and the stage is cleared.
		Assert.Equal("bar", Play.Obj("Stage/FIXED/machine").transform.GetChild(0).name);
		Assert.Equal(1, Count("Stage/FIXED/machine"));
		Assert.True(Shown("HUD/Alert/Text_Clear"));
		Assert.True(Play.Obj("workers/worker0").GetComponent<Stage2WorkerBController>().IsDead());
		Assert.NotNull(Play.Obj("FXManager/_EXPLOSION_SMOKE(Clone)"));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void Stage3SideA_FiveRocksDisarmedClearAndABombLeftToItsTimeFails() {
		S.Begin("Stage3SideA", "3", typeof(Stage3SideAEvent), S.Stage3SideA);
		// Shortens disarming to 0.5 s before any rock is spawned, so 40 frames of contact are
		// enough.
		Prefab("Prefabs/Stage03/BombSettedRock").GetComponent<BombSettedRockAttribute>().disarmTime = 0.5f;
		for(int rock = 0; rock < 5; rock++) {
			GameObject found = null;
			for(int i = 0; i < 600 && found == null; i++) {
				Engine.Frame();
				found = Play.Obj("BombSettedRock(Clone)");
				// Rocks already disarmed keep their clone name, so they are passed over to wait
				// for a new one.
				found = found != null && !found.GetComponent<BombSettedRockAttribute>().Disarmed() ? found : null;
			}
			// The bomber count grows by two per rock: 2 before the first, 10 before the fifth.
			Assert.Equal(2 * rock + 2, Count("BomberRoot"));
			Player().position = found.transform.position;
			for(int i = 0; i < 40; i++) {
				// OnTriggerStay is sent by hand each frame with the player's collider, standing in
				// for contact with the rock.
				found.SendMessage("OnTriggerStay", Player().GetComponent<Collider>());
				Engine.Frame();
			}
			Assert.True(found.GetComponent<BombSettedRockAttribute>().Disarmed());
		}
		Assert.True(Shown("HUD/Alert/Text_Clear"));
		Assert.All(Play.Obj("BomberRoot").GetComponentsInChildren<Stage3BomberController>(), bomber => Assert.False(bomber.enabled));
		Assert.Empty(Debug.errors);

		S.Begin("Stage3SideA", "3", typeof(Stage3SideAEvent), S.Stage3SideA);
		// A 6 s detonation limit makes the fail fall between 15.5 s and 17 s.
		Prefab("Prefabs/Stage03/BombSettedRock").GetComponent<BombSettedRockAttribute>().detonateTimeLimit = 6;
		Engine.Run(15.5f);
		Assert.False(Shown("HUD/Alert/Text_Gameover"));
		Engine.Run(1.5f);
		AssertFail();
		// At the fail, FXManager holds 6 children.
		Assert.Equal(6, Count("FXManager"));
		Assert.Equal("bombrock-1", tk2dBaseSprite.GetSpriteName(Play.Obj("BombSettedRock(Clone)").GetComponent<tk2dSprite>().spriteId));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void Stage3SideB_EODsLetThroughDrainTheBarToAFailAndHoldingThemOffForAMinuteSetTheBombOff() {
		S.Begin("Stage3SideB", "3", typeof(Stage3SideBEvent), S.Stage3SideB, "B");
		Engine.Run(10);
		// At 10 s the counter reads "56" and the disarm bar is partly drained, between 0.5 and
		// 0.99.
		Assert.Equal("56", Play.Text("HUD/Base/timeCounter"));
		Assert.InRange(Play.Obj("HUD/Base/disarmBar/Bar").transform.localScale.x, 0.5f, 0.99f);
		Engine.Run(5.5f);
		AssertFail();
		Assert.Equal(0f, Play.Obj("HUD/Base/disarmBar/Bar").transform.localScale.x);
		// After the fail the EOD count must not change over 2 more seconds.
		int eods = Count("EODRoot");
		Engine.Run(2);
		Assert.Equal(eods, Count("EODRoot"));
		Assert.Empty(Debug.errors);

		S.Begin("Stage3SideB", "3", typeof(Stage3SideBEvent), S.Stage3SideB, "B");
		// Up to 280 steps of 0.25 s, up to 70 s in all, killing every live EOD before each step.
		for(int i = 0; i < 70 * 4 && !Shown("HUD/Alert/Text_Clear"); i++) {
			Kill("EODRoot");
			Engine.Run(0.25f);
		}
		Assert.True(Shown("HUD/Alert/Text_Clear"));
		Assert.False(Shown("Stage/FIXED/bomb"));
		Assert.Equal(1f, Play.Obj("HUD/Base/disarmBar/Bar").transform.localScale.x);
		// This path logs exactly one error, from an OnEventClear message with no receiver.
		Assert.Equal(new[] { "SendMessage OnEventClear has no receiver!" }, Debug.errors);
	}

	// Fires the throwers' firebombs as their clips let them go, for some seconds; the container
	// is hit by each.
	static void ThrowAtTheContainer(int throwers, float seconds) {
		// One frame per loop: 21.5 s gives 1290 frames and 9.5 s gives 570.
		for(int i = 0; i < seconds * 60; i++) {
			S.Throw(throwers);
			foreach(Transform bullet in Play.Obj("BulletRoot").transform) {
				// OnTriggerEnter is sent to the container for every bullet under BulletRoot each
				// frame.
				Play.Obj("Stage/FIXED/container").SendMessage("OnTriggerEnter", bullet.GetComponent<Collider>());
			}
			Engine.Frame();
		}
	}

	[Fact]
	public void Stage4SideA_TenFirebombsOnTheContainerDropItForTheClearAndOneLeftToDriftPastFails() {
		S.Stage4Play("A");
		// Side A starts with the water cannon, and the First button is hidden.
		Assert.Equal("WaterCanon(Clone)", StageScene.Player().GetCurrentWeaponName());
		Assert.False(Shown("HUD/Base/Right/First"));
		ThrowAtTheContainer(3, 21.5f);
		// After the firebombs, the container's collider is off and the clear follows within 3.5 s.
		Assert.False(Play.Obj("Stage/FIXED/container").GetComponent<BoxCollider>().enabled);
		Engine.Run(3.5f);
		Assert.True(Shown("HUD/Alert/Text_Clear"));
		Assert.True(Play.Obj("Stage/FIXED/hook").transform.position.y > 10);
		Assert.True(S.Playing(Play.Obj("molotov0"), "enemy_laugh"));
		Assert.Empty(Debug.errors);

		S.Stage4Play("A");
		ThrowAtTheContainer(3, 21.5f);
		// The same throws, then an exit from the pause menu during the clear, must still end in a
		// fail.
		Quit();

		S.Stage4Play("A");
		// With no throws, 71.5 s is not yet a fail; one more second is.
		Engine.Run(71.5f);
		Assert.False(Shown("HUD/Alert/Text_Gameover"));
		Engine.Run(1);
		AssertFail();
		Assert.True(Play.Obj("molotov0").GetComponent<Stage4MolotovAController>().IsDead());
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void Stage4SideB_TheContainerReachingTheTowerClearsAndTenFirebombsOnItFail() {
		S.Stage4Play("B");
		// Side B starts the player at x 19.8, and 71.5 s later it stands between 21.55 and 21.6.
		Assert.Equal(19.8f, Player().position.x, 2);
		Engine.Run(71.5f);
		Assert.InRange(Player().position.x, 21.55f, 21.6f);
		Assert.False(Shown("HUD/Alert/Text_Clear"));
		Engine.Run(1);
		Assert.True(Shown("HUD/Alert/Text_Clear"));
		Assert.True(Play.Obj("molotov3").GetComponent<Stage4MolotovBController>().IsDead());
		Assert.Empty(Debug.errors);

		S.Stage4Play("B");
		// Four throwers for 9.5 s are not yet a fail; the fail follows within 3.5 s.
		ThrowAtTheContainer(4, 9.5f);
		Assert.False(Shown("HUD/Alert/Text_Gameover"));
		Engine.Run(3.5f);
		AssertFail();
		Assert.True(S.Playing(Play.Obj("molotov3"), "enemy_laugh"));
		Assert.Empty(Debug.errors);

		S.Stage4Play("B");
		// Side B's opened stage is set to "4" before the clear, and Quit then requires it to come
		// through the exit unchanged.
		GameplayDataManager.sideBData.openedStage = "4";
		Engine.Run(71.5f);
		Quit();
	}

	[Fact]
	public void Stage4_ATrashHeapBlocksThePlayerCrumblesUnderHitsAndOnceBrokenLetsItThrough() {
		S.Begin("Stage4SideB", "4", typeof(Stage4SideBEvent), S.Stage4SideB, "B");
		Engine.Run(2.5f);
		GameObject heap = Play.Obj("Stage/FIXED/Trash");
		Player().position = new Vector3(11.8f, 0, 0);
		// The player is told it has touched the heap's collider before it tries to walk right.
		Play.Obj("Player").SendMessage("OnTriggerEnter", heap.GetComponent<Collider>());
		S.Key(KeyCode.D, 0.5f);
		// Holding D for 0.5 s leaves the player exactly at 11.8, blocked by the heap.
		Assert.Equal(11.8f, Player().position.x);
		// A 25 hit hides part "3" and shows part "4"; a 15 hit hides "4"; one more 15 brings the
		// total to 55.
		S.Hit(heap, "club", "player_attack", 25, 11.9f);
		Assert.False(Shown("Trash/3"));
		Assert.True(Shown("Trash/4"));
		Assert.NotNull(Play.Obj("FXManager/_SMOKE_PUFFS(Clone)"));
		S.Hit(heap, "club", "player_attack", 15, 11.9f);
		Assert.False(Shown("Trash/4"));
		S.Hit(heap, "club", "player_attack", 15, 11.9f);
		heap.SendMessage("OnTriggerStay", Player().GetComponent<Collider>());
		Engine.Frame();
		// Unity's == reports a destroyed object as null, so this passes once the heap is
		// destroyed.
		Assert.True(heap == null);
		S.Key(KeyCode.D, 0.5f);
		Assert.True(Player().position.x > 12);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void Stage5SideA_CopsBeatingEveryCivilianFailAndHoldingThemOffForThreeMinutesClears() {
		S.Begin("Stage5SideA", "5", typeof(Stage5SideAEvent), S.Stage5SideA);
		Engine.Run(5);
		// At 5 s the counter reads "03 : 00" with 3 civilians; by 39 s all are beaten and the
		// stage fails.
		Assert.Equal("03 : 00", Play.Text("HUD/Base/timeCounter"));
		Assert.Equal("3", Play.Text("HUD/Base/civilCounter"));
		Engine.Run(34);
		AssertFail();
		Assert.Equal("0", Play.Text("HUD/Base/civilCounter"));
		Assert.True(S.Playing(Play.Obj("CopRoot").transform.GetChild(0).gameObject, "enemy_laugh"));
		Assert.Empty(Debug.errors);

		S.Begin("Stage5SideA", "5", typeof(Stage5SideAEvent), S.Stage5SideA);
		// Up to 185 one-second steps, killing every live cop before each step.
		for(int i = 0; i < 185 && !Shown("HUD/Alert/Text_Clear"); i++) {
			Kill("CopRoot");
			Engine.Run(1);
		}
		Assert.True(Shown("HUD/Alert/Text_Clear"));
		// After the clear all 3 civilians are still there.
		Assert.Equal(3, Count("CivilRoot"));
		Assert.True(S.Playing(Play.Obj("CivilRoot/civil0"), "enemy_laugh"));
		Assert.All(Play.Obj("CopRoot").GetComponentsInChildren<EnemyBaseController>(), cop => Assert.True(cop.IsDead()));
		Assert.Empty(Debug.errors);
	}

	// The player, who cannot be hurt, strikes down the civilians who have turned on it.
	static void Defend(float seconds) {
		// The player cannot be hurt, so only the civilians' state decides how the stage ends.
		StageScene.Player().isInvincible = true;
		// Four 0.25 s steps per second: Defend(15) takes 60 steps.
		for(int i = 0; i < seconds * 4; i++) {
			foreach(Stage5CivilBController civil in Play.Obj("CivilRoot").GetComponentsInChildren<Stage5CivilBController>()) {
				// The front arm's sprite is read to find the angry civilians; calm ones are left
				// alone.
				int arm = civil.transform.FindChild("character/Arm_F").GetComponent<tk2dSprite>().spriteId;
				if(!civil.IsDead() && tk2dBaseSprite.GetSpriteName(arm) == "character_arm_f_anger") {
					S.Hit(civil.gameObject, "club", "player_attack", 5000, Player().position.x);
				}
			}
			Engine.Run(0.25f);
		}
	}

	[Fact]
	public void Stage5SideB_CiviliansComeThreeEveryTenSecondsAndThreeMinutesClear() {
		S.Begin("Stage5SideB", "5", typeof(Stage5SideBEvent), S.Stage5SideB, "B");
		Defend(15);
		// After 15 s the counter reads "02 : 50", and 3 civilians are present.
		Assert.Equal("02 : 50", Play.Text("HUD/Base/timeCounter"));
		Assert.Equal(3, Count("CivilRoot"));
		// Two calm bystanders killed a second apart: one penalty, which ends 10 s after the second.
		StageManager stage = Play.Obj("Stage").GetComponent<StageManager>();
		// The cap and spawn chance are saved so the penalty, +10 and -50, and its end can be
		// checked against them.
		int cap = stage.enemyMaxCount, chance = stage.enemySpawnChance;
		S.Hit(Play.Obj("CivilRoot").transform.GetChild(0).gameObject, "club", "player_attack", 5000, Player().position.x);
		Defend(1);
		S.Hit(Play.Obj("CivilRoot").transform.GetChild(1).gameObject, "club", "player_attack", 5000, Player().position.x);
		Assert.Equal(new[] { cap + 10, chance - 50 }, new[] { stage.enemyMaxCount, stage.enemySpawnChance });
		Defend(10);
		Assert.Equal(new[] { cap, chance }, new[] { stage.enemyMaxCount, stage.enemySpawnChance });
		Defend(160);
		Assert.True(Shown("HUD/Alert/Text_Clear"));
		Assert.False(Shown("HUD/Base/timeCounter"));
		Assert.All(Play.Obj("CivilRoot").GetComponentsInChildren<Stage5CivilBController>(), civil => Assert.True(civil.IsDead()));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void Stage6_TheAxeBreaksTheDoorTheMONABehindItChasesAndPassingTheHallEndsInSmoke() {
		S.Begin("Stage6", "6", typeof(Stage6Event), S.Stage6);
		Engine.Run(6);
		S.Swing(Play.Obj("AxBox"), -0.3f);
		Engine.Frame();
		// The axe box breaks from one swing and one frame, and taking the axe makes FireAx the
		// current weapon.
		Assert.Equal("axbox-broken", Play.Sprite("AxBox"));
		S.Take("fireax");
		Assert.Equal("FireAx", StageScene.Player().GetCurrentWeaponName());
		GameObject mona = Play.Obj("MONARoot/MONA");
		Engine.Run(0.5f);
		// Half a second after the axe is taken, MONA's collider is off.
		Assert.False(mona.GetComponent<BoxCollider>().enabled);
		S.Swing(Play.Obj("Gate/Door"), -0.3f);
		Engine.Frame();
		Assert.Equal("lockdoor_broken", Play.Sprite("Gate/Door"));
		Assert.True(Shown("Gate/parts"));
		Engine.Run(1);
		Assert.True(S.Playing(mona, "mona_claw"));
		// One second after the door breaks, MONA is clawing and the player's life is below full.
		Assert.True(Play.Obj("HUD/Base/Left/Player_life").transform.localScale.x < 1);
		// Reaching x 32.6 surprises MONA and throws the smoke shell; the clear follows 1.5 s
		// later.
		Player().position = new Vector3(32.6f, 0, 0);
		Engine.Run(1.2f);
		Assert.True(S.Playing(mona, "surprise"));
		Assert.True(Shown("smokeShell"));
		Engine.Run(1.5f);
		Assert.True(Shown("Stage/FIXED/smokeEffect"));
		Assert.True(Shown("HUD/Alert/Text_Clear"));
		Assert.Equal(new[] { "SendMessage OnEventClear has no receiver!" }, Debug.errors);

		S.Begin("Stage6", "6", typeof(Stage6Event), S.Stage6);
		Engine.Run(6);
		Player().position = new Vector3(32.6f, 0, 0);
		Engine.Run(1.2f);
		// Exiting 1.2 s after passing the hall, while the clear plays out, still fails.
		Quit();

		// MONAs spawning behind the player past the guards' hall claw it to death.
		S.Begin("Stage6", "6", typeof(Stage6Event), S.Stage6);
		Engine.Run(3);
		Player().position = new Vector3(24, 0, 0);
		// Waits up to 1200 frames for the game-over text.
		for(int i = 0; i < 20 * 60 && !Shown("HUD/Alert/Text_Gameover"); i++) {
			Engine.Frame();
		}
		AssertFail();
		Assert.True(S.Playing(Play.Obj("EnemyRoot").transform.GetChild(0).gameObject, "enemy_laugh"));
		Assert.True(S.Playing(Play.Obj("MONARoot/MONA"), "enemy_laugh"));
		Assert.Empty(Debug.errors);
	}
}
