/*
 * Tests run a stage 1 side A scene, built by StageScene, through player input and hits. Enter
 * starts at the title and hands the side A save to a callback, so each test can set money, weapons
 * or life before the stage loads. The small helpers read back what the tests check: the player's
 * transform, the number of live attack objects under BulletRoot, a HUD sprite's clip and the
 * Doctor's animation. Each test then feeds touches, keys, OnTriggerEnter messages and time, checks
 * the HUD, positions and saved prefs, and ends by asserting that nothing was logged as an error.
 */
using UnityEngine;
using Xunit;

public class PlayerTests {

	// Stage 1 of side A with the Doctor, after the walk-in.
	static void Enter(System.Action<SIDEDATA> save) {
		Play.Start("Title");
		GameplayDataManager.sideAData.recentCharacter = "Doctor";
		// The callback runs after the character is set and before the level loads, so whatever it
		// writes is already in place when the stage starts.
		save(GameplayDataManager.sideAData);
		StageScene.Enter("Stage1SideA", "1", typeof(Stage1SideAEvent), StageScene.Stage1SideA);
		Engine.Run(2.5f);
	}

	static Transform Player() {
		return Play.Obj("Player").transform;
	}

	static int Bullets() {
		// Every swing and bullet clone is parented under BulletRoot, so this child count is the
		// number of attacks alive right now.
		return Play.Obj("BulletRoot").transform.childCount;
	}

	static string Clip(string path) {
		// This gives the name of the clip the tk2d sprite is set to, for example pistol_nohand for
		// the HUD's ranged weapon icon.
		return tk2dAnimatedSprite.GetClipName(Play.Obj(path).GetComponent<tk2dAnimatedSprite>().clipId);
	}

	static bool Playing(string clip) {
		return Player().FindChild("Doctor").GetComponent<Animation>().IsPlaying(clip);
	}

	[Fact]
	public void ThePlayerMovesJumpsAttacksWithItsDelaysAndChangesWeaponsAsTheHUDShows() {
		Enter(save => {
			save.meleeWeaponGrade = 1;
			// Weapon 2 is opened with no bullets and weapon 3 with 20, while weapon 1 stays
			// locked, so a change from the pistol (0) has to pass both 1 and 2 to reach 3.
			save.rangeWeaponOpen[2] = save.rangeWeaponOpen[3] = true;
			save.rangeWeaponBulletCount[3] = 20;
		});
		// These are the defaults: $100, 50 pistol bullets and a full life bar at scale 1.
		Assert.Equal("$ 100", Play.Text("HUD/Base/Left/Money"));
		Assert.Equal("50", Play.Text("HUD/Base/Left/BulletCount"));
		Assert.Equal("pistol_nohand", Clip("HUD/Base/Left/RangeWeapon"));
		Assert.Equal(1f, Play.Obj("HUD/Base/Left/Player_life").transform.localScale.x);

		StageScene.Hold("Left/Move_Right", 0.5f);
		Assert.True(Player().position.x > 0.2f);
		Assert.True(Playing("walk"));
		float x = Player().position.x;
		StageScene.Key(KeyCode.A, 1);
		// A negative x scale means the player faces left.
		Assert.True(Player().localScale.x < 0);
		Assert.True(Player().position.x < x);
		Engine.Run(0.5f);
		Assert.True(Playing("idle"));

		// No ground is hit here, so the jump lands at the top of its first step.
		StageScene.Key(KeyCode.Space, 0.1f);
		Assert.Equal(0.07f, Player().position.y, 3);
		StageScene.Key(KeyCode.Space, 0.1f);
		// The second press starts from 0.07 and ends at 0.14, so each press rises by 0.07 from
		// wherever the last one stopped.
		Assert.Equal(0.14f, Player().position.y, 3);

		// The melee swing hits after its pre-delay; a press during its after-delay is dropped.
		StageScene.Touch("Right/First");
		Assert.True(Playing("swing"));
		// The melee weapons have a 0.1 s pre-delay, so no swing exists yet.
		Assert.Equal(0, Bullets());
		Engine.Run(0.1f);
		Assert.Equal("swing(Clone)", Play.Obj("BulletRoot").transform.GetChild(0).name);
		StageScene.Touch("Right/First");
		Engine.Run(0.2f);
		// This press came inside the 0.2 s after-delay, so there is still only one swing.
		Assert.Equal(1, Bullets());
		StageScene.Touch("Right/First");
		Engine.Run(0.15f);
		// By now 0.45 s have passed since the first swing, which is under its 0.5 s active time,
		// so both swings are alive.
		Assert.Equal(2, Bullets());
		Engine.Run(0.6f);
		// Both swings have passed their 0.5 s active time and are gone.
		Assert.Equal(0, Bullets());

		// The ranged button takes the weapon first, then shoots, one bullet each, with a cooldown.
		StageScene.Touch("Right/Second");
		Assert.Equal(0, Bullets());
		StageScene.Touch("Right/Second");
		Assert.Equal("bullet_pistol(Clone)", Play.Obj("BulletRoot").transform.GetChild(0).name);
		Assert.Equal("49", Play.Text("HUD/Base/Left/BulletCount"));
		Assert.Contains("pistol", AudioController.Playing("SFX"));
		StageScene.Touch("Right/Second");
		// This press comes inside the 0.3 s fire rate, so the count stays at 49.
		Assert.Equal("49", Play.Text("HUD/Base/Left/BulletCount"));
		Engine.Run(0.3f);
		StageScene.Touch("Right/Second");
		Assert.Equal("48", Play.Text("HUD/Base/Left/BulletCount"));

		// A change skips the locked weapon and the empty one, and is saved.
		Engine.Run(0.3f);
		StageScene.Touch("Right/Change");
		Assert.Equal("shotgun_nohand", Clip("HUD/Base/Left/RangeWeapon"));
		Assert.Equal("20", Play.Text("HUD/Base/Left/BulletCount"));
		Assert.Equal("ShotGun(Clone)", StageScene.Player().GetCurrentWeaponName());
		// The save now ends with the index of the weapon in hand, 3, followed by the life.
		Assert.EndsWith(",3,1000", PlayerPrefs.GetString("SidaASavaData"));
		StageScene.Touch("Right/Change");
		// Weapons 4 to 7 are locked, so the next change wraps around to the pistol.
		Assert.Equal("pistol_nohand", Clip("HUD/Base/Left/RangeWeapon"));

		// A narrower screen moves a side panel from where it stands by the change of ratio only.
		Transform left = Play.Obj("HUD/Base/Left").transform;
		left.position = new Vector3(8, 9.5f, 0);
		Screen.width = 1024;
		Engine.Frame();
		Assert.Equal(8.32f, left.position.x, 3);
		// The test moves the panel by hand first, so the 0.32 shift is measured from where it was
		// placed, and y does not change.
		Assert.Equal(9.5f, left.position.y);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void HidingInAManholeHealsThreeLifeASecondUntilThePlayerClimbsOut() {
		Enter(save => save.playerLife = 500);
		// The manhole sits at x 0.4 on the hole layer. Its cap is given empty Open and Close clips
		// so that IsPlaying can be checked on it.
		GameObject manhole = StageScene.Thing("Stage/FIXED/manhole", "hole", 0.4f);
		Animation cap = manhole.transform.FindChild("Cap").GetComponent<Animation>();
		cap.AddClip(new AnimationClip(), "Open");
		cap.AddClip(new AnimationClip(), "Close");
		// This stands in for the player's trigger touching the manhole, which brings up the HoleIn
		// button.
		Play.Obj("Player").SendMessage("OnTriggerEnter", manhole.GetComponent<Collider>());
		Assert.True(Play.Obj("HUD/Base/Left/HoleIn").activeSelf);
		StageScene.Touch("Left/HoleIn");
		Engine.Run(0.7f);
		Assert.Equal(0.4f, Player().position.x, 3);
		Assert.False(Player().FindChild("Doctor").gameObject.activeSelf);
		Assert.True(Play.Obj("HUD/Base/Left/HoleOut").activeSelf);
		Assert.True(cap.IsPlaying("Close"));
		Engine.Run(10);
		// 500 life plus 3 a second over the 10 s run gives 530 of 1000, a bar scale of 0.53.
		Assert.Equal(0.53f, Play.Obj("HUD/Base/Left/Player_life").transform.localScale.x, 3);

		StageScene.Touch("Left/HoleOut");
		Engine.Run(0.7f);
		Assert.True(Player().FindChild("Doctor").gameObject.activeSelf);
		Assert.True(StageScene.Player().isControlEnable);
		Assert.True(Play.Obj("Player").GetComponent<BoxCollider>().enabled);

		// Hidden again, a move key climbs out as the button does.
		Play.Obj("Player").SendMessage("OnTriggerEnter", manhole.GetComponent<Collider>());
		StageScene.Touch("Left/HoleIn");
		Engine.Run(0.7f);
		StageScene.Key(KeyCode.D, 0.1f);
		Engine.Run(0.7f);
		Assert.True(Player().FindChild("Doctor").gameObject.activeSelf);
		Assert.True(StageScene.Player().isControlEnable);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void HitsHurtBleedKnockBackAndBurn() {
		Enter(save => { });
		// EnemySwingHitsPlayer takes the first melee enemy under EnemyRoot, so one has to exist by
		// this point.
		Engine.Run(2);
		StageScene.EnemySwingHitsPlayer();
		Engine.Frame();
		// The enemy's club does 20, so life goes from 1000 to 980, a scale of 0.98.
		Assert.Equal(0.98f, Play.Obj("HUD/Base/Left/Player_life").transform.localScale.x, 3);
		Assert.Equal("Doctor_head_hit", Play.Sprite("Player/Doctor/Head"));
		Assert.NotNull(Play.Obj("FXManager/_BLOOD_NO_PUDDLE(Clone)"));

		// A bomb going off just right of the player throws it to the left.
		float x = Player().position.x;
		GameObject bomb = StageScene.Thing("BulletRoot/bomb", "enemy_attack", x + 0.1f, 30);
		Play.Obj("Player").SendMessage("OnTriggerEnter", bomb.GetComponent<Collider>());
		Engine.Run(0.1f);
		Assert.True(Player().position.x < x - 0.1f);
		Assert.NotNull(Play.Obj("FXManager/_EXPLOSION_SMALL(Clone)"));
		// The bomb's 30 damage takes life from 980 to 950.
		Assert.Equal(0.95f, Play.Obj("HUD/Base/Left/Player_life").transform.localScale.x, 3);

		// A firebomb burns for half a second, a life a fixed frame, with the character hidden.
		GameObject cocktail = StageScene.Thing("BulletRoot/cocktail", "enemy_attack", x, 10);
		Play.Obj("Player").SendMessage("OnTriggerEnter", cocktail.GetComponent<Collider>());
		Engine.Frame();
		Assert.True(Play.Obj("Player/burning").activeSelf);
		Assert.False(Player().FindChild("Doctor").gameObject.activeSelf);
		Engine.Run(0.6f);
		Assert.False(Play.Obj("Player/burning").activeSelf);
		Assert.True(Player().FindChild("Doctor").gameObject.activeSelf);
		// Life falls from 950 to 915, so 35 is lost over the burn.
		Assert.Equal(0.915f, Play.Obj("HUD/Base/Left/Player_life").transform.localScale.x, 3);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void AnEnemyKilledByTheSwingPaysMoneyShownOnTheHUD() {
		// Grade 2 is the third melee weapon, which does 30 damage and so matches the 30 life every
		// enemy is given.
		Enter(save => save.meleeWeaponGrade = 2);
		Engine.Run(2);
		EnemyMeleeController enemy = Play.Obj("EnemyRoot").GetComponentsInChildren<EnemyMeleeController>()[0];
		StageScene.Touch("Right/First");
		Engine.Run(0.15f);
		GameObject swing = Play.Obj("BulletRoot/swing(Clone)");
		enemy.SendMessage("OnTriggerEnter", swing.GetComponent<Collider>());
		Assert.True(enemy.IsDead());
		Assert.Equal("$ " + StageScene.Player().money, Play.Text("HUD/Base/Left/Money"));
		// The kill adds between 8 and 22 to the starting $100.
		Assert.InRange(StageScene.Player().money, 108, 122);
		Engine.Run(2.6f);
		// Unity's == treats a destroyed object as null.
		Assert.True(enemy == null);
		Assert.NotNull(Play.Obj("FXManager/_SOUL(Clone)"));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ARocketAtTheEndOfItsRangeExplodesAsAShortAreaHit() {
		Enter(save => {
			save.rangeWeaponOpen[5] = true;
			save.rangeWeaponBulletCount[5] = 5;
			save.lastUsedRangeWeaponIndex = 5;
		});
		StageScene.Touch("Right/Second");
		// The first press takes weapon 5 into hand and the second fires it.
		StageScene.Touch("Right/Second");
		Engine.Run(0.55f);
		GameObject rocket = Play.Obj("BulletRoot/bullet_rpg(Clone)");
		Assert.True(rocket.activeSelf);
		// The rocket was built with 90 damage (15 × 6); at the end of its range it holds 70.
		Assert.Equal(70, rocket.GetComponent<DamageAttribute>().minDamage);
		Assert.NotNull(Play.Obj("FXManager/_EXPLOSION_SMALL(Clone)"));
		Engine.Run(0.2f);
		Assert.True(rocket == null);
		Assert.Empty(Debug.errors);
	}
}
