/*
 * Exercises each enemy and civilian controller inside a stage that StageScene sets up, using
 * either spawned prefabs or objects the stage already holds. Time moves by Engine.Run and
 * Engine.Frame, contacts are sent by hand through SendMessage trigger calls, and damage comes
 * through S.Hit. The checks read positions, the sign of x scale, playing clips, shown children,
 * sprite names, life, money and HUD bar scales. Some tests call S.Begin again to move to another
 * stage partway through, and every test ends by requiring Debug.errors to be empty.
 */
using UnityEngine;
using Xunit;
using S = StageScene;

// The enemies and civilians of the stages, one test a controller family. Their attacks are let go
// by the event in their clip, sent here as the animation would send it.
public class EnemyTests {

	static Transform Player() {
		return Play.Obj("Player").transform;
	}

	// An enemy of a prefab, spawned under the enemy root as the stage spawns it.
	static GameObject Spawn(string prefab, float x) {
		// The parent setter keeps world position, so the enemy stays at (x, 0, 0) whatever
		// EnemyRoot's own position and scale are.
		GameObject go = (GameObject)Object.Instantiate(Resources.Load(prefab), new Vector3(x, 0, 0), Quaternion.identity);
		go.transform.parent = Play.Obj("EnemyRoot").transform;
		return go;
	}

	// Stage 1 after the walk-in, with no enemy spawning by itself.
	static void Stage1() {
		S.Begin("Stage1SideA", "1", typeof(Stage1SideAEvent), S.Stage1SideA);
		// With the enemy cap at zero, the only enemies present are the ones a test spawns itself.
		S.Manager().enemyMaxCount = 0;
		Engine.Run(2.5f);
	}

	static bool Shown(GameObject go, string child) {
		// Reads activeSelf, the child's own flag. FindChild makes a blank, active child for a name
		// it cannot find, so a wrong name reads as shown rather than failing.
		return go.transform.FindChild(child).gameObject.activeSelf;
	}

	static string Sprite(GameObject go, string child) {
		return tk2dBaseSprite.GetSpriteName(go.transform.FindChild(child).GetComponent<tk2dSprite>().spriteId);
	}

	static GameObject Damage(GameObject weapon) {
		return weapon.GetComponent<WeaponAttribute>().damageObject;
	}

	[Fact]
	public void AMeleeEnemyWalksUpSwingsHitsWithItsSwingIsKnockedBackAndLaughsOverTheDeadPlayer() {
		Stage1();
		GameObject enemy = Spawn("Prefabs/Enemys/Service", 1.5f);
		EnemyMeleeController melee = enemy.GetComponent<EnemyMeleeController>();
		Engine.Run(1);
		// Spawned at 1.5, the enemy is expected at 1.0 after one second of walking, with a
		// negative x scale.
		Assert.Equal(1f, enemy.transform.position.x, 2);
		Assert.True(enemy.transform.localScale.x < 0);
		Assert.True(S.Playing(enemy, "enemy_walk"));
		Engine.Run(2);
		Assert.True(S.Playing(enemy, "enemy_swing"));
		// The swing clip is playing, but its damage object stays off until the clip event is
		// fired. It is still on one frame later and off again after 0.6 s.
		Assert.False(Damage(melee.weaponObject).activeSelf);
		S.Fire(enemy);
		Assert.True(Damage(melee.weaponObject).activeSelf);
		Engine.Frame();
		Assert.True(S.Playing(enemy, "enemy_swing"));
		Engine.Run(0.6f);
		Assert.False(Damage(melee.weaponObject).activeSelf);

		float x = enemy.transform.position.x;
		S.Hit(enemy, "club", "player_attack", 10, 0.1f);
		// A hit passed as 10 is expected to leave 20 life. After 0.1 s the enemy sits 0.08 further
		// along +x than before the hit.
		Assert.Equal(20, melee.life);
		Engine.Run(0.1f);
		Assert.Equal(x + 0.08f, enemy.transform.position.x, 3);

		// A 1000 hit on the enemy attack layer kills the player. One frame later the enemy laughs,
		// and its controller and BoxCollider are disabled.
		S.Hit(Play.Obj("Player"), "club", "enemy_attack", 1000, 0.1f);
		Engine.Frame();
		Assert.True(S.Playing(enemy, "enemy_laugh"));
		Assert.False(melee.enabled);
		Assert.False(enemy.GetComponent<BoxCollider>().enabled);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ATaserShocksAnEnemyAndThoseItTouchesFireBurnsOneToDeathForMoneyAndOneLeftBehindGoesUnpaid() {
		Stage1();
		GameObject a = Spawn("Prefabs/Enemys/Service", 1), b = Spawn("Prefabs/Enemys/Service", 1.1f), c = Spawn("Prefabs/Enemys/Service", 1.2f);
		Engine.Frame();
		S.Hit(a, "bullet_taiser", "player_attack", 5, 0.9f);
		Assert.False(Shown(a, "character"));
		Assert.True(Shown(a, "shocked"));
		// b's collider is sent to a's OnTriggerStay by hand, as a lasting contact would send it,
		// and b must then show its shocked child too.
		a.SendMessage("OnTriggerStay", b.GetComponent<Collider>());
		Assert.True(Shown(b, "shocked"));
		float x = a.transform.position.x;
		Engine.Run(0.95f);
		// The shocked enemy does not move for 0.95 s and shows its character again by 1.05 s, so
		// the shock ends inside that window.
		Assert.Equal(x, a.transform.position.x);
		Engine.Run(0.1f);
		Assert.True(Shown(a, "character"));
		Assert.False(Shown(a, "shocked"));

		int money = S.Player().money;
		// The flame hit swaps c's character for a burning clone. c is still alive at 0.4 s and
		// burned by 0.6 s, and the kill pays between 8 and 22.
		S.Hit(c, "bullet_Flame", "player_attack", 25, 0.9f);
		Assert.True(Shown(c, "burning(Clone)"));
		Assert.False(Shown(c, "character"));
		Engine.Run(0.4f);
		Assert.False(c.GetComponent<EnemyBaseController>().IsDead());
		Engine.Run(0.2f);
		Assert.True(Shown(c, "burned(Clone)"));
		Assert.InRange(S.Player().money - money, 8, 22);
		Engine.Run(1.5f);
		// This holds once c is destroyed, because the stub's == makes a destroyed object equal
		// null.
		Assert.True(c == null);

		money = S.Player().money;
		// Moving the player to x = -4 leaves a behind. On the next frame a dies without paying,
		// and 2.6 s later it is gone and a _SOUL effect remains.
		Player().position = new Vector3(-4, 0, 0);
		Engine.Frame();
		Assert.True(a.GetComponent<EnemyBaseController>().IsDead());
		Assert.True(S.Playing(a, "enemy_die"));
		Assert.Equal(money, S.Player().money);
		Engine.Run(2.6f);
		Assert.True(a == null);
		Assert.NotNull(Play.Obj("FXManager/_SOUL(Clone)"));

		// A first taser hit that kills shows the body dying, not shocked.
		GameObject d = Spawn("Prefabs/Enemys/Service", -3.5f);
		Engine.Frame();
		S.Hit(d, "bullet_taiser", "player_attack", 100, -3.4f);
		Assert.True(Shown(d, "character"));
		Assert.False(Shown(d, "shocked"));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ASwitchingEnemyBacksOffToShootAndTakesItsBatonWhenThePlayerComesClose() {
		Stage1();
		GameObject police = Spawn("Prefabs/Enemys/RiotPolice", 2.5f);
		EnemySwitchController s = police.GetComponent<EnemySwitchController>();
		// The shoot range is 3 and the spawn is at 2.5. The enemy backs off past 2.7 in 0.5 s and
		// is expected at 3.0, compared to one decimal, by 1.2 s, where it shoots; its bullet then
		// moves toward smaller x.
		s.shootRange = 3;
		Engine.Frame();
		Assert.Equal("riotpolice_arm_f_gun", Sprite(police, "character/Arm_F"));
		Engine.Run(0.5f);
		Assert.True(police.transform.position.x > 2.7f);
		Engine.Run(0.7f);
		Assert.Equal(3f, police.transform.position.x, 1);
		Assert.True(S.Playing(police, "enemy_shoot"));
		S.Fire(police);
		Transform bullet = Play.Obj("BulletRoot/bullet(Clone)").transform;
		float from = bullet.position.x;
		Engine.Run(0.2f);
		Assert.True(bullet.position.x < from);

		// The player's collider is sent to OnTriggerEnter by hand, as contact would send it. The
		// next frame brings the shield sprite, the back arm, a hidden gun and a swing.
		police.SendMessage("OnTriggerEnter", Play.Obj("Player").GetComponent<Collider>());
		Engine.Frame();
		Assert.Equal("riotpolice_arm_f_shield", Sprite(police, "character/Arm_F"));
		Assert.True(Shown(police, "character/Arm_B"));
		Assert.False(s.rangeWeaponObject.activeSelf);
		Assert.True(S.Playing(police, "enemy_swing"));
		S.Fire(police);
		Assert.True(Damage(s.meleeWeaponObject).activeSelf);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ThrowersThrowOnTheEventsCallFirebombsBurnTheStunnedWaitAndSideBsShrugOffHits() {
		S.Begin("Stage1SideB", "1", typeof(Stage1SideBEvent), S.Stage1SideB, "B");
		Engine.Run(1);
		GameObject thrower = Play.Obj("molotov0");
		// SetThrow starts the throw on the next frame. With a negative x scale, the bottle must
		// travel left and upward over 0.3 s, and its contact must set the player burning.
		thrower.GetComponent<Stage1MolotovController>().SetThrow();
		Engine.Frame();
		Assert.True(S.Playing(thrower, "throw"));
		Assert.True(thrower.transform.localScale.x < 0);
		S.Fire(thrower);
		Transform bottle = Play.Obj("BulletRoot/cocktail(Clone)").transform;
		Vector3 from = bottle.position;
		Engine.Run(0.3f);
		Assert.True(bottle.position.x < from.x && bottle.position.y > from.y);
		Play.Obj("Player").SendMessage("OnTriggerEnter", bottle.GetComponent<Collider>());
		Assert.True(Play.Obj("Player/burning").activeSelf);

		// Side A's throwers aim at the water cannon man; his water stuns them for 5 s.
		S.Begin("Stage4SideA", "4", typeof(Stage4SideAEvent), S.Stage4SideA, "A");
		Engine.Frame();
		thrower = Play.Obj("molotov0");
		// After a water hit, SetThrow must wait between 4.9 and 5.1 s before throwing. The thrower
		// then faces +x and its bottle sits on the player_attack layer.
		S.Hit(thrower, "drop", "enemy_attack", 1, 17, "water");
		thrower.GetComponent<Stage4MolotovAController>().SetThrow();
		Engine.Run(4.9f);
		Assert.False(S.Playing(thrower, "throw"));
		Engine.Run(0.2f);
		Assert.True(S.Playing(thrower, "throw"));
		Assert.True(thrower.transform.localScale.x > 0);
		S.Fire(thrower);
		Assert.Equal("player_attack", LayerName(Play.Obj("BulletRoot/cocktail(Clone)")));

		S.Begin("Stage4SideB", "4", typeof(Stage4SideBEvent), S.Stage4SideB, "B");
		Engine.Frame();
		thrower = Play.Obj("molotov0");
		// On side B, a hit passed as 100 is expected to leave this thrower 30 life.
		S.Hit(thrower, "club", "player_attack", 100, 22.4f);
		Assert.Equal(30, thrower.GetComponent<EnemyBaseController>().life);
		thrower.GetComponent<Stage4MolotovBController>().SetThrow();
		Engine.Frame();
		Assert.True(S.Playing(thrower, "throw"));
		Assert.True(thrower.transform.localScale.x < 0);
		Assert.Empty(Debug.errors);
	}

	static string LayerName(GameObject go) {
		// Only two names are told apart: any layer other than player_attack reads as enemy_attack.
		return go.layer == LayerMask.NameToLayer("player_attack") ? "player_attack" : "enemy_attack";
	}

	[Fact]
	public void WorkersPaceAndThrowAtAPlayerCloseByAndBombersGuardTheirRockAndThrowBombs() {
		S.Begin("Stage2SideB", "2", typeof(Stage2SideBEvent), S.Stage2SideB, "B");
		Engine.Run(13.5f);
		GameObject worker = Play.Obj("workers/worker0");
		float x = worker.transform.position.x;
		// Worker0 must move more than 0.3 toward -x in 1.5 s, and later move toward +x over 0.5 s.
		Engine.Run(1.5f);
		Assert.True(worker.transform.position.x < x - 0.3f);
		Engine.Run(1);
		x = worker.transform.position.x;
		Engine.Run(0.5f);
		Assert.True(worker.transform.position.x > x);
		// With the player placed 0.3 to its right, the worker must start throwing within 0.05 s.
		Player().position = worker.transform.position + new Vector3(0.3f, 0, 0);
		Engine.Run(0.05f);
		Assert.True(S.Playing(worker, "throw"));
		S.Fire(worker);
		Assert.NotNull(Play.Obj("BulletRoot/wrench(Clone)"));

		S.Begin("Stage3SideA", "3", typeof(Stage3SideAEvent), S.Stage3SideA);
		Engine.Run(12);
		Transform rock = Play.Obj("BombSettedRock(Clone)").transform;
		GameObject bomber = Play.Obj("BomberRoot").transform.GetChild(1).gameObject;
		Assert.InRange(bomber.transform.position.x - rock.position.x, -1, 1);
		// The bomber is BomberRoot's second child and is expected within 1 of the rock. With the
		// player 1.2 right of the rock, it throws facing +x, and the bomb's contact brings the
		// life bar's x scale down to 0.99.
		Player().position = rock.position + new Vector3(1.2f, 0, 0);
		Engine.Run(0.05f);
		Assert.True(S.Playing(bomber, "throw"));
		Assert.True(bomber.transform.localScale.x > 0);
		S.Fire(bomber);
		GameObject bomb = Play.Obj("BulletRoot/bomb(Clone)");
		Play.Obj("Player").SendMessage("OnTriggerEnter", bomb.GetComponent<Collider>());
		Assert.NotNull(Play.Obj("FXManager/_EXPLOSION_SMALL(Clone)"));
		Assert.Equal(0.99f, Play.Obj("HUD/Base/Left/Player_life").transform.localScale.x, 3);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void EODsWalkToTheBombCrawlAtItUntilKnockedBackAndEveryTenthSecondABigOneComes() {
		S.Begin("Stage3SideB", "3", typeof(Stage3SideBEvent), S.Stage3SideB, "B");
		Engine.Run(6.5f);
		GameObject eod = Play.Obj("EODRoot").transform.GetChild(0).gameObject;
		Assert.True(S.Playing(eod, "walk"));
		Engine.Run(3);
		Assert.True(S.Playing(eod, "craw"));
		Assert.InRange(eod.transform.position.x, 21.4f, 21.5f);
		Player().position = new Vector3(22, 0, 0);
		float x = eod.transform.position.x;
		// The EOD is crawling at x 21.4 to 21.5. A hit of 1 with the player at 22 pushes it back
		// more than 0.05 within 0.04 s, and it walks again.
		S.Hit(eod, "club", "player_attack", 1, 22);
		Engine.Run(0.04f);
		Assert.True(eod.transform.position.x < x - 0.05f);
		Assert.True(S.Playing(eod, "walk"));
		// 28 rounds of 0.25 s make 7 s in all. Each round gives 100 damage to every living EOD
		// past x = 21, so the EODs that arrive are killed as they get there.
		for(int i = 0; i < 28; i++) {
			foreach(EnemyBaseController e in Play.Obj("EODRoot").GetComponentsInChildren<EnemyBaseController>()) {
				if(!e.IsDead() && e.transform.position.x > 21) {
					S.Hit(e.gameObject, "club", "player_attack", 100, 22);
				}
			}
			Engine.Run(0.25f);
		}
		int big = 0;
		// Iterating a Transform walks a copy of its children. A big EOD is one whose character
		// child has an x scale of exactly 1.5; exactly one is expected, with 200 life.
		foreach(Transform child in Play.Obj("EODRoot").transform) {
			if(child.FindChild("character").localScale.x == 1.5f) {
				big++;
				Assert.Equal(200, child.GetComponent<EnemyBaseController>().life);
			}
		}
		Assert.Equal(1, big);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void WaterCannonMenShootWaterLoseTheirCannonToAShotAndAreStunnedByThePlayersWater() {
		S.Begin("Stage4SideA", "4", typeof(Stage4SideAEvent), S.Stage4SideA, "A");
		Engine.Run(5.5f);
		GameObject man = Play.Obj("FieldWaterCanonMan");
		// With the player 1.5 to its left, the man must shoot within 0.05 s while facing -x.
		// Firing spawns water and a _WATERCANON_LEFT effect.
		Player().position = man.transform.position + new Vector3(-1.5f, 0, 0);
		Engine.Run(0.05f);
		Assert.True(S.Playing(man, "shoot"));
		Assert.True(man.transform.localScale.x < 0);
		S.Fire(man);
		Assert.NotNull(Play.Obj("BulletRoot/water(Clone)"));
		Assert.NotNull(Play.Obj("FXManager/_WATERCANON_LEFT(Clone)"));
		// A range shot of 15 hides the weapon object and removes watertank/sprite. The man then
		// retreats more than 0.5 in 1 s and is dead 4 s later.
		S.Hit(man, "bullet", "player_attack", 15, 0, "range");
		Assert.False(man.GetComponent<Stage4FieldWaterCanonManController>().weaponObject.activeSelf);
		Assert.Null(Play.Obj("watertank/sprite"));
		float x = man.transform.position.x;
		Engine.Run(1);
		Assert.True(man.transform.position.x < x - 0.5f);
		Engine.Run(4);
		Assert.True(man.GetComponent<EnemyBaseController>().IsDead());

		// The water cannon man on the container, from the play on.
		S.Stage4Play("A");
		GameObject wcMan = Play.Obj("container/wcMan");
		Engine.Run(2.2f);
		Assert.True(S.Playing(wcMan, "shoot"));
		S.Fire(wcMan);
		Assert.NotNull(Play.Obj("FXManager/_WATERCANON_RIGHT(Clone)"));
		Engine.Run(0.5f);
		S.Hit(wcMan, "spray", "player_attack", 1, 19, "water");
		// localPosition is read because wcMan is a child of the container. After the water hit it
		// stays put for 2.9 s and has moved by 3.2 s.
		x = wcMan.transform.localPosition.x;
		Engine.Run(2.9f);
		Assert.Equal(x, wcMan.transform.localPosition.x);
		Engine.Run(0.3f);
		Assert.NotEqual(x, wcMan.transform.localPosition.x);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void CopsCatchTheNearestCivilianWhoRunsCrouchesAndIsBeatenToDeathAndTheNextRunsFromIt() {
		S.Begin("Stage5SideA", "5", typeof(Stage5SideAEvent), S.Stage5SideA);
		GameObject civil = Play.Obj("CivilRoot/civil0"), next = Play.Obj("CivilRoot/civil1");
		// civil0 walks at 3 s. By 15.5 s there is one cop and civil0 runs, and by 20.5 s it
		// crouches with life below 100. By 22.5 s it dies while civil1 runs, and by 25 s it is
		// destroyed.
		Engine.Run(3);
		Assert.True(S.Playing(civil, "civil_walk"));
		Engine.Run(12.5f);
		Assert.Equal(1, Play.Obj("CopRoot").transform.childCount);
		Assert.True(S.Playing(civil, "civil_run"));
		Engine.Run(5);
		Assert.True(S.Playing(civil, "civil_crouch"));
		Assert.True(civil.GetComponent<Stage5CivilAController>().life < 100);
		Engine.Run(2);
		Assert.True(S.Playing(civil, "enemy_die"));
		Assert.True(S.Playing(next, "civil_run"));
		Engine.Run(2.5f);
		Assert.True(civil == null);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void AHitCivilianRunsOrTurnsOnThePlayerAndKillingOneStillCalmBringsTenEnemies() {
		S.Begin("Stage5SideB", "5", typeof(Stage5SideBEvent), S.Stage5SideB, "B");
		Engine.Run(15);
		Stage5CivilBController[] civils = Play.Obj("CivilRoot").GetComponentsInChildren<Stage5CivilBController>();
		foreach(Stage5CivilBController civil in civils) {
			// Each civilian is hit for 1 at its x + 0.1. civils[0] must turn angry with 129 life,
			// and civils[2] must move more than 0.2 toward +x in 0.5 s.
			S.Hit(civil.gameObject, "club", "player_attack", 1, civil.transform.position.x + 0.1f);
		}
		GameObject turned = civils[0].gameObject, ran = civils[2].gameObject;
		float x = ran.transform.position.x;
		Engine.Run(0.5f);
		Assert.Equal("character_head_anger", Sprite(turned, "character/Head"));
		Assert.Equal(129, civils[0].life);
		Assert.True(ran.transform.position.x > x + 0.2f);

		int enemies = Play.Obj("EnemyRoot").transform.childCount;
		S.Hit(ran, "club", "player_attack", 100, x);
		// The ten new EnemyRoot children appear within the Hit call itself, before any frame runs.
		Assert.Equal(enemies + 10, Play.Obj("EnemyRoot").transform.childCount);

		Engine.Run(6);
		Assert.Equal("character_arm_f_anger", Sprite(turned, "character/Arm_F"));
		// Beside the turned civilian, the player gets swung at, and the life bar ends between 0.9
		// and 0.99.
		Player().position = turned.transform.position + new Vector3(0.1f, 0, 0);
		Engine.Run(0.5f);
		Assert.True(S.Playing(turned, "enemy_swing"));
		Assert.InRange(Play.Obj("HUD/Base/Left/Player_life").transform.localScale.x, 0.9f, 0.99f);
		Assert.Empty(Debug.errors);
	}

	// The player stays by the escorted civilian for some frames.
	static void StayBy(Transform civil, int frames) {
		for(int i = 0; i < frames; i++) {
			// The player is moved onto the civilian before each frame, so it keeps up even as the
			// civilian moves.
			Player().position = civil.position;
			Engine.Frame();
		}
	}

	[Fact]
	public void TheEscortedCivilianLeftBehindPanicsComesBackWhenThePlayerStaysByItAndAtLastRunsOffToDie() {
		Transform civil = EventTests.Escort();
		Player().position = new Vector3(17, 0, 0);
		Engine.Run(3);
		Assert.InRange(civil.position.x, 14.8f, 15.5f);
		StayBy(civil, 100);
		// 100 frames beside the civilian fill the mentalRecovery bar to an x scale of 0.75 to 0.9,
		// and 30 more frames hide it.
		Assert.InRange(Play.Obj("HUD/Base/mentalRecovery").transform.localScale.x, 0.75f, 0.9f);
		StayBy(civil, 30);
		Assert.False(Play.Obj("HUD/Base/mentalRecovery").activeSelf);
		float x = civil.position.x;
		Engine.Run(0.5f);
		// 0.075 is 25 steps of 0.003, one step per 0.02 s over 0.5 s.
		Assert.Equal(x + 25 * 0.003f, civil.position.x, 3);

		Player().position = new Vector3(17, 0, 0);
		Engine.Run(7);
		// After 7 s alone there is no game over yet. The civilian then runs more than 0.4 toward
		// -x in 1 s, and one second later the game-over text shows.
		Assert.False(Play.Obj("HUD/Alert/Text_Gameover").activeSelf);
		x = civil.position.x;
		Engine.Run(1);
		Assert.True(civil.position.x < x - 0.4f);
		Engine.Run(1);
		Assert.True(Play.Obj("HUD/Alert/Text_Gameover").activeSelf);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheEndingsCharactersWanderRunFromAHitForThreeSecondsAndPayWhenKilled() {
		S.Begin("Ending", "8", typeof(EndingEvent), S.Ending);
		Engine.Run(3);
		GameObject npc = Play.Obj("NPC/npc4");
		S.Hit(npc, "club", "player_attack", 5, npc.transform.position.x + 0.1f);
		// A hit at x + 0.1 sends npc4 more than 0.8 toward -x in 1 s. By 3.5 s after the hit it
		// moves at most 0.26 in 0.5 s, and a hit of 50 kills it and pays 8 to 22.
		float x = npc.transform.position.x;
		Engine.Run(1);
		Assert.True(x - npc.transform.position.x > 0.8f);
		Engine.Run(2.5f);
		x = npc.transform.position.x;
		Engine.Run(0.5f);
		Assert.InRange(x - npc.transform.position.x, -0.26f, 0.26f);
		int money = S.Player().money;
		S.Hit(npc, "club", "player_attack", 50, x);
		Assert.True(npc.GetComponent<EnemyBaseController>().IsDead());
		Assert.InRange(S.Player().money - money, 8, 22);
		Assert.Empty(Debug.errors);
	}
}
