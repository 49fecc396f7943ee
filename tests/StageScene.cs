using System;
using UnityEngine;
using D = DamageAttribute.DAMAGE_TYPE;
using W = WeaponAttribute.WEAPON_TYPE;

/// <summary>
/// Makes the objects a stage scene would hold, named and nested as the stage scripts look them up,
/// and registers the prefabs they load (characters, weapons, enemies, effects). The values the
/// scene would set (damage, fire rate, delays, positions) are plain choices of the tests.
/// </summary>
static class StageScene {

	static readonly string[] melee = { "Pipe", "HandHammer", "BigHammer" };
	static readonly string[] ranged = { "Pistol", "Rubber", "Taiser", "ShotGun", "M16", "RPG", "FlameThrower", "IonLaser" };

	// Registers a stage level under its scene name: the stage's event script on "Stage", and a hook
	// that adds the stage's own objects.
	public static void Register(string level, Type eventScript, Action<GameObject> hook = null) {
		Engine.RegisterLevel(level, () => Build(eventScript, hook));
	}

	// After the title and the side chosen there, as the select screen leaves it: the stage, then its
	// level.
	public static void Enter(string level, string stage, Type eventScript, Action<GameObject> hook = null) {
		GameplayDataManager.selectedPlayStage = stage;
		Register(level, eventScript, hook);
		Play.Load(level);
	}

	// A touch on a HUD button and its release, as EasyTouch gives them.
	public static void Touch(string button) {
		GameObject pick = Play.Obj("HUD/Base/" + button);
		EasyTouch.RaiseTouchStart(pick, pick.transform.position);
		Engine.Frame();
		EasyTouch.RaiseTouchUp(pick, pick.transform.position);
	}

	// A HUD button held down: EasyTouch gives a touch down each frame.
	public static void Hold(string button, float seconds) {
		GameObject pick = Play.Obj("HUD/Base/" + button);
		for(int i = (int)Math.Round(seconds / Engine.frameStep); i > 0; i--) {
			EasyTouch.RaiseTouchDown(pick, pick.transform.position);
			Engine.Frame();
		}
		EasyTouch.RaiseTouchUp(pick, pick.transform.position);
	}

	// A thing of the stage on a layer, with a trigger box: a manhole, a thrown bomb or firebomb.
	public static GameObject Thing(string path, string layer, float x, int damage = 0) {
		GameObject go = Obj(path, x, 0);
		go.layer = LayerMask.NameToLayer(layer);
		go.GetComponent<BoxCollider>().isTrigger = true;
		if(damage > 0) {
			DamageAttribute hit = go.AddComponent<DamageAttribute>();
			hit.minDamage = hit.maxDamage = damage;
			hit.activeTime = -1;
		}
		return go;
	}

	public static void Key(KeyCode key, float seconds) {
		Input.SetKey(key, true);
		Engine.Run(seconds);
		Input.SetKey(key, false);
	}

	public static PlayerController Player() {
		return Play.Obj("Player").GetComponent<PlayerController>();
	}

	static GameObject Obj(string path, float x = 0, float y = 0) {
		GameObject go = GameObject.Find(path);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	static GameObject Inactive(string path) {
		GameObject go = Obj(path);
		go.SetActive(false);
		return go;
	}

	static AnimationClip Clip(string name) {
		return (AnimationClip)Resources.Load("Animations/" + name, typeof(AnimationClip));
	}

	static GameObject Prefab(string path, string name) {
		GameObject go = new GameObject(name);
		Resources.Register(path + name, go);
		return go;
	}

	static GameObject Child(GameObject parent, string name, string layer = null) {
		GameObject go = parent.transform.FindChild(name).gameObject;
		if(layer != null) {
			go.layer = LayerMask.NameToLayer(layer);
			go.GetComponent<BoxCollider>().isTrigger = true;
		}
		return go;
	}

	static void Sprite(string path, string spriteName) {
		tk2dSprite sprite = Obj(path).GetComponent<tk2dSprite>();
		sprite.spriteId = sprite.GetSpriteIdByName(spriteName);
	}

	// A weapon with its damage object: a template the weapon copies or activates to hit.
	static GameObject Weapon(string name, W type, D damageType, string damageName, string layer, int damage) {
		GameObject weapon = new GameObject(name);
		WeaponAttribute attribute = weapon.AddComponent<WeaponAttribute>();
		attribute.weaponType = type;
		attribute.jointParentName = "Arm_F";
		attribute.damageObject = Child(weapon, damageName, layer);
		attribute.tank = type == W._TANK ? Child(weapon, "tank") : null;
		DamageAttribute hit = attribute.damageObject.AddComponent<DamageAttribute>();
		hit.damageType = damageType;
		hit.minDamage = hit.maxDamage = damage;
		hit.activeTime = damageName.Contains("laser") ? -1 : 0.5f;
		hit.knockbackValue = 1;
		hit.basePositionX = 0.15f;
		hit.basePositionY = 0.2f;
		return weapon;
	}

	static void Enemy(string name, bool switching) {
		GameObject enemy = Prefab("Prefabs/Enemys/", name);
		enemy.layer = LayerMask.NameToLayer("enemy");
		GameObject character = new GameObject("character");
		character.transform.parent = enemy.transform;
		character.tag = "character_root";
		EnemyBaseController e;
		if(switching) {
			EnemySwitchController s = enemy.AddComponent<EnemySwitchController>();
			s.meleeWeaponObject = Weapon("Baton", W._MELEE, D._AREA_HIT, "swing", "enemy_attack", 20);
			s.rangeWeaponObject = Weapon("Gun", W._ONEHANDGUN, D._BULLET_FLAT, "bullet", "enemy_attack", 20);
			s.meleeWeaponObject.transform.parent = s.rangeWeaponObject.transform.parent = character.transform;
			s.walkAnimationClip = Clip("enemy_walk");
			s.swingAnimationClip = Clip("enemy_swing");
			s.shootAnimationClip = Clip("enemy_shoot");
			s.constMoveForceMin = s.constMoveForceMax = 0.01f;
			e = s;
		}
		else {
			EnemyMeleeController m = enemy.AddComponent<EnemyMeleeController>();
			m.weaponObject = Weapon("Club", W._MELEE, D._AREA_HIT, "swing", "enemy_attack", 20);
			m.weaponObject.transform.parent = character.transform;
			m.walkAnimationClip = Clip("enemy_walk");
			m.swingAnimationClip = Clip("enemy_swing");
			m.constMoveForceMin = m.constMoveForceMax = 0.01f;
			e = m;
		}
		e.shocked = Child(enemy, "shocked");
		e.FXPoint = Child(enemy, "FXPoint");
		e.FXPoint.transform.localPosition = new Vector3(0, 0.3f, 0);
		e.life = 30;
		e.isBaseEnemy = true;
		e.dieAnimationClip = Clip("enemy_die");
		e.laughAnimationClip = Clip("enemy_laugh");
	}

	static void Build(Type eventScript, Action<GameObject> hook) {
		// Prefabs are registered, so their scripts wake only in the copies Instantiate makes.
		for(int i = 1; i <= 10; i++) {
			GameObject character = Prefab("Prefabs/NamedCharacters/", DefineClass.GetCharacterName(i));
			character.tag = "character_root";
			foreach(string part in new[] { "Head", "Body", "Arm_B", "Arm_F" }) {
				character.transform.FindChild(part);
			}
		}
		Enemy("Service", false);
		Enemy("Union", false);
		Enemy("RiotPolice", true);
		Enemy("Worker", true);

		GameObject camera = Obj("Main Camera", 0, 0);
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
		camera.GetComponent<Camera>().orthographicSize = 1;
		camera.GetComponent<AudioSource>();
		CameraController cameraController = camera.AddComponent<CameraController>();
		cameraController.leftLimitPosition = 0;
		cameraController.rightLimitPosition = 20;

		GameObject stage = Obj("Stage");
		Obj("Stage/SCROLL_LAYER_1");
		Obj("Stage/SCROLL_LAYER_2");
		Obj("Stage/FIXED");
		StageManager manager = stage.AddComponent<StageManager>();
		manager.spawnAreaMin = Obj("Stage/spawnAreaMin", -3, 0);
		manager.spawnAreaMax = Obj("Stage/spawnAreaMax", 24, 0);
		manager.eventStartPosition = 20;
		manager.eventScript = (MonoBehaviour)stage.AddComponent(eventScript);
		manager.eventScript.enabled = false;
		Obj("EnemyRoot");
		Obj("BulletRoot");

		FX_NAME[] names = (FX_NAME[])Enum.GetValues(typeof(FX_NAME));
		GameObject[] effects = new GameObject[names.Length];
		for(int i = 0; i < names.Length; i++) {
			effects[(int)names[i]] = Prefab("Prefabs/FX/", names[i].ToString());
		}
		Obj("FXManager").AddComponent<FXManager>().ParticleExamples = effects;

		WeaponList weapons = Obj("Weapons").AddComponent<WeaponList>();
		weapons.meleeWeapons = new GameObject[melee.Length];
		for(int i = 0; i < melee.Length; i++) {
			weapons.meleeWeapons[i] = Weapon(melee[i], W._MELEE, D._AREA_HIT, "swing", "player_attack", 10 * (i + 1));
			Resources.Register("Prefabs/Weapons/" + melee[i], weapons.meleeWeapons[i]);
			WeaponAttribute attribute = weapons.meleeWeapons[i].GetComponent<WeaponAttribute>();
			attribute.preDelay = 0.1f;
			attribute.afterDelay = 0.2f;
		}
		W[] types = { W._ONEHANDGUN, W._ONEHANDGUN, W._ONEHANDGUN, W._LONGARM, W._LONGARM, W._LONGARM, W._TANK, W._FULLARM };
		D[] damageTypes = { D._BULLET_FLAT, D._BULLET_FLAT, D._BULLET_FLAT, D._AREA_HIT, D._BULLET_RAY, D._BULLET_FLAT, D._AREA_HIT, D._AREA_HIT };
		string[] damageNames = { "bullet_pistol", "bullet_rubber", "bullet_taiser", "bullet_shot", "bullet_m16", "bullet_rpg", "bullet_Flame", "bullet_laser" };
		weapons.rangeWeapons = new GameObject[ranged.Length];
		for(int i = 0; i < ranged.Length; i++) {
			weapons.rangeWeapons[i] = Weapon(ranged[i], types[i], damageTypes[i], damageNames[i], "player_attack", 15 * (i + 1));
			Resources.Register("Prefabs/Weapons/" + ranged[i], weapons.rangeWeapons[i]);
			WeaponAttribute attribute = weapons.rangeWeapons[i].GetComponent<WeaponAttribute>();
			attribute.infinityBulletCount = false;
			attribute.fireRate = 0.3f;
		}

		GameObject player = Obj("Player", -2, 0);
		player.layer = LayerMask.NameToLayer("player");
		PlayerController controller = player.AddComponent<PlayerController>();
		controller.idleAnimationClip = Clip("idle");
		controller.walkAnimationClips = new[] { Clip("walk"), Clip("walk_longarm"), Clip("walk_fullarm"), Clip("walk_tank") };
		controller.jumpAnimationClip = Clip("jump");
		controller.swingAnimationClip = Clip("swing");
		controller.shootAnimationClips = new[] { Clip("shoot"), Clip("shoot_longarm"), Clip("shoot_fullarm"), Clip("shoot_tank") };
		controller.dieAnimationClip = Clip("die");
		controller.cryAnimationClip = Clip("cry");
		controller.laughAnimationClip = Clip("laugh");
		controller.FXPoint_Left = Obj("Player/FXPoint_Left", -0.1f, 0.3f);
		controller.FXPoint_Right = Obj("Player/FXPoint_Right", 0.1f, 0.3f);
		Inactive("Player/burning");

		GameObject hud = Obj("HUD", 10, 10);
		Obj("HUD/Base/Camera").GetComponent<Camera>().orthographicSize = 1;
		foreach(string name in new[] { "RangeWeapon", "BulletCount", "Money", "Player_life", "HoleIn", "HoleOut", "Go", "Move_Left", "Move_Right" }) {
			Obj("HUD/Base/Left/" + name);
		}
		foreach(string name in new[] { "Go", "Pause", "First", "Second", "Jump", "Change" }) {
			Obj("HUD/Base/Right/" + name);
		}
		Obj("HUD/Fade").GetComponent<tk2dSlicedSprite>();
		foreach(string name in new[] { "Text_Start", "Text_Clear", "Text_Gameover" }) {
			Inactive("HUD/Alert/" + name);
		}
		GameObject pause = Obj("HUD/PauseMenu");
		foreach(string name in new[] { "BGM", "SFX", "Rank", "Exit", "Close" }) {
			Obj("HUD/PauseMenu/" + name);
		}
		Sprite("HUD/PauseMenu/BGM", "bgm_on");
		Sprite("HUD/PauseMenu/SFX", "sfx_on");
		pause.AddComponent<PauseMenuScript>();
		pause.SetActive(false);
		hud.AddComponent<HUDScript>();
		hud.AddComponent<HUDControlEvent>();

		if(hook != null) {
			hook(stage);
		}
	}

	// Stage 1 side A: the building to defend, its APC, the time counter and the building's life bar.
	public static void Stage1SideA(GameObject stage) {
		Stage1SideAEvent e = stage.GetComponent<Stage1SideAEvent>();
		e.eventBuilding = Obj("Stage/FIXED/eventBuilding", 21.4f, 0);
		e.APC = Obj("Stage/FIXED/APC", 18, -0.5f);
		e.APC.AddComponent<Stage1APCController>().fxPoint = Obj("Stage/FIXED/APC/fxPoint");
		e.APC.SetActive(false);
		e.limitObject = Inactive("Stage/FIXED/limitObject");
		e.timeCounter = Inactive("HUD/Base/timeCounter");
		Obj("HUD/Base/lifeBar/Bar");
		e.builingLifeBar = Obj("HUD/Base/lifeBar");
		e.builingLifeBar.AddComponent<EventLifeBarScript>().lifeBar = Obj("HUD/Base/lifeBar/Bar");
		e.builingLifeBar.SetActive(false);
	}

	// The ending: the other characters standing about, one of them hidden for the one played.
	public static void Ending(GameObject stage) {
		EndingEvent e = stage.GetComponent<EndingEvent>();
		e.NPCObjectList = new GameObject[10];
		for(int i = 0; i < 10; i++) {
			e.NPCObjectList[i] = Obj("NPC/npc" + i, i, 0);
		}
		stage.GetComponent<StageManager>().eventStartPosition = 0;
	}
}
