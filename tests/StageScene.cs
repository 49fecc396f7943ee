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
			DamageAttribute hit = go.GetComponent<DamageAttribute>() ?? go.AddComponent<DamageAttribute>();
			hit.minDamage = hit.maxDamage = damage;
			hit.activeTime = -1;
		}
		return go;
	}

	// A hit on a target by a thing of that name, layer and tag, as its trigger would give it.
	public static void Hit(GameObject target, string name, string layer, int damage, float x, string tag = "Untagged") {
		GameObject thing = Thing("BulletRoot/" + name, layer, x, damage);
		thing.tag = tag;
		target.SendMessage("OnTriggerEnter", thing.GetComponent<Collider>());
	}

	// The player, dx from a target and facing it, swings at it.
	public static void Swing(GameObject target, float dx) {
		Transform player = Play.Obj("Player").transform;
		player.position = target.transform.position + new Vector3(dx, 0, 0);
		player.localScale = new Vector3(dx < 0 ? 1 : -1, 1, 1);
		Touch("Right/First");
		Engine.Run(0.15f);
		target.SendMessage("OnTriggerEnter", Play.Obj("BulletRoot/swing(Clone)").GetComponent<Collider>());
	}

	// The player touches an item's sprite.
	public static void Take(string item) {
		Play.Obj("Player").SendMessage("OnTriggerEnter", Play.Obj(item + "/sprite").GetComponent<Collider>());
	}

	public static bool Playing(GameObject character, string clip) {
		return character.transform.FindChild("character").GetComponent<Animation>().IsPlaying(clip);
	}

	// The event in a character's clip that lets go of its attack, then the clip ends.
	public static void Fire(GameObject character) {
		Transform root = character.transform.FindChild("character");
		root.SendMessage("Fire");
		root.GetComponent<Animation>().Stop();
	}

	// The first melee enemy lets go of its swing, which lands on the player.
	public static void EnemySwingHitsPlayer() {
		EnemyMeleeController enemy = Play.Obj("EnemyRoot").GetComponentsInChildren<EnemyMeleeController>()[0];
		GameObject swing = enemy.weaponObject.GetComponent<WeaponAttribute>().damageObject;
		enemy.transform.FindChild("character").SendMessage("Fire");
		Play.Obj("Player").SendMessage("OnTriggerEnter", swing.GetComponent<Collider>());
	}

	// Throwers whose throw clip plays let go of their firebombs.
	public static void Throw(int count) {
		for(int i = 0; i < count; i++) {
			GameObject thrower = Play.Obj("Stage/FIXED/molotov" + i);
			if(Playing(thrower, "throw")) {
				Fire(thrower);
			}
		}
	}

	public static StageManager Manager() {
		return Play.Obj("Stage").GetComponent<StageManager>();
	}

	// A stage entered from the title with the Doctor, on a side.
	public static void Begin(string level, string stage, Type eventScript, Action<GameObject> hook, string side = "A") {
		Play.Start("Title");
		GameplayDataManager.selectedPlaySide = side;
		(side == "A" ? GameplayDataManager.sideAData : GameplayDataManager.sideBData).recentCharacter = "Doctor";
		Enter(level, stage, eventScript, hook);
	}

	// Stage 4 up to its play: the water cannon man, hit from behind, drops his tank; the player takes
	// it and crosses into the event, whose opening runs until the container starts.
	public static void Stage4Play(string side) {
		Begin("Stage4Side" + side, "4", side == "A" ? typeof(Stage4SideAEvent) : typeof(Stage4SideBEvent), side == "A" ? (Action<GameObject>)Stage4SideA : Stage4SideB, side);
		Engine.Run(3);
		GameObject man = Play.Obj("FieldWaterCanonMan");
		Swing(man, -0.3f * man.transform.localScale.x);
		Take("watertank");
		Play.Obj("Player").transform.position = new Vector3(17.2f, 0, 0);
		GameObject box = Play.Obj("Stage/FIXED/container");
		Behaviour container = side == "A" ? (Behaviour)box.GetComponent<Stage4ContainerAController>() : box.GetComponent<Stage4ContainerBController>();
		for(int i = 0; i < 1200 && !container.enabled; i++) {
			Engine.Frame();
		}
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
		attribute.damageObject.tag = type == W._MELEE ? "melee" : "range";
		DamageAttribute hit = attribute.damageObject.AddComponent<DamageAttribute>();
		hit.damageType = damageType;
		hit.minDamage = hit.maxDamage = damage;
		hit.activeTime = damageName.Contains("laser") ? -1 : 0.5f;
		hit.knockbackValue = 1;
		hit.basePositionX = 0.15f;
		hit.basePositionY = 0.2f;
		return weapon;
	}

	// A character: its controller, a character root that is not blank (the controllers add their
	// own clips to it when it has no Animation) and, for enemies, the parts the base enemy uses.
	static T Character<T>(GameObject go, int life = 30) where T : MonoBehaviour {
		GameObject root = new GameObject("character");
		root.tag = "character_root";
		root.transform.parent = go.transform;
		root.transform.localPosition = Vector3.zero;
		T c = go.AddComponent<T>();
		EnemyBaseController e = c as EnemyBaseController;
		if(e != null) {
			e.shocked = Child(go, "shocked");
			e.FXPoint = Child(go, "FXPoint");
			e.FXPoint.transform.localPosition = new Vector3(0, 0.3f, 0);
			e.life = life;
			e.dieAnimationClip = Clip("enemy_die");
			e.laughAnimationClip = Clip("enemy_laugh");
		}
		return c;
	}

	// A weapon held by a character.
	static GameObject Held(GameObject go, GameObject weapon) {
		weapon.transform.parent = go.transform.FindChild("character");
		return weapon;
	}

	static void Enemy(string name, bool switching, string path = "Prefabs/Enemys/") {
		GameObject enemy = Prefab(path, name);
		enemy.layer = LayerMask.NameToLayer("enemy");
		if(switching) {
			EnemySwitchController s = Character<EnemySwitchController>(enemy);
			s.meleeWeaponObject = Held(enemy, Weapon("Baton", W._MELEE, D._AREA_HIT, "swing", "enemy_attack", 20));
			s.rangeWeaponObject = Held(enemy, Weapon("Gun", W._ONEHANDGUN, D._BULLET_FLAT, "bullet", "enemy_attack", 20));
			s.walkAnimationClip = Clip("enemy_walk");
			s.swingAnimationClip = Clip("enemy_swing");
			s.shootAnimationClip = Clip("enemy_shoot");
			s.constMoveForceMin = s.constMoveForceMax = 0.01f;
			s.isBaseEnemy = true;
		}
		else {
			EnemyMeleeController m = Character<EnemyMeleeController>(enemy);
			m.weaponObject = Held(enemy, Weapon("Club", W._MELEE, D._AREA_HIT, "swing", "enemy_attack", 20));
			m.walkAnimationClip = Clip("enemy_walk");
			m.swingAnimationClip = Clip("enemy_swing");
			m.constMoveForceMin = m.constMoveForceMax = 0.01f;
			m.isBaseEnemy = true;
		}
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

	static StageManager Manager(GameObject stage, float eventStartPosition) {
		StageManager manager = stage.GetComponent<StageManager>();
		manager.eventStartPosition = eventStartPosition;
		return manager;
	}

	// A bar the event fills, hidden until the event shows it.
	static GameObject Bar(string path) {
		GameObject bar = Obj(path);
		bar.AddComponent<EventLifeBarScript>().lifeBar = Obj(path + "/Bar");
		bar.SetActive(false);
		return bar;
	}

	// An item a character drops, with the clips its sprite plays when taken or gone.
	static void Item(string name, params string[] clips) {
		GameObject item = Prefab("Prefabs/Item/", name);
		GameObject sprite = Child(item, "sprite", "item");
		sprite.AddComponent<AnimationEventListener>();
		foreach(string clip in clips) {
			sprite.GetComponent<Animation>().AddClip(new AnimationClip(), clip);
		}
	}

	// A thrown firebomb or bomb: it flies in an arc, and is gone after 3 s.
	static GameObject Lobbed<T>(string thrown, string layer) where T : CurvedBulletBaseController {
		GameObject weapon = Weapon("Thrower", W._BULLET, D._BULLET_CURVED, thrown, layer, 10);
		GameObject damage = weapon.GetComponent<WeaponAttribute>().damageObject;
		damage.tag = "molotov";
		damage.GetComponent<DamageAttribute>().curvedBulletcontroller = damage.AddComponent<T>();
		damage.GetComponent<DamageAttribute>().activeTime = 3;
		return weapon;
	}

	// A water cannon: its stream is a row of drops it lets go one by one.
	static GameObject WaterCanon(string name, string layer) {
		GameObject weapon = Weapon(name, W._LONGARM, D._WATERCANON, "water", layer, 0);
		GameObject water = weapon.GetComponent<WeaponAttribute>().damageObject;
		water.GetComponent<DamageAttribute>().waterCanonController = water.AddComponent<WaterCanonController>();
		for(int i = 0; i < 6; i++) {
			Child(water, "drop" + i, layer).tag = "water";
		}
		return weapon;
	}

	static T Thrower<T>(string path, float x, string layer) where T : EnemyBaseController {
		GameObject go = Obj(path, x, 0);
		T thrower = Character<T>(go);
		typeof(T).GetField("weaponObject").SetValue(thrower, Held(go, Lobbed<CocktailController>("cocktail", layer)));
		return thrower;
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
		e.builingLifeBar = Bar("HUD/Base/lifeBar");
		Car();
	}

	// The car that rushes at the building every 10 s.
	static void Car() {
		GameObject car = Prefab("Prefabs/Stage01/", "Car");
		car.layer = LayerMask.NameToLayer("car");
		car.AddComponent<tk2dAnimatedSprite>();
		car.AddComponent<Stage1CarController>();
	}

	// Stage 1 side B: the building to bring down, with three firebomb throwers in front of it.
	public static void Stage1SideB(GameObject stage) {
		Stage1SideBEvent e = stage.GetComponent<Stage1SideBEvent>();
		e.eventBuilding = Obj("Stage/FIXED/eventBuilding", 21.4f, 0);
		e.limitObject = Inactive("Stage/FIXED/limitObject");
		e.builingLifeBar = Bar("HUD/Base/lifeBar");
		Stage1MolotovController[] throwers = new Stage1MolotovController[3];
		for(int i = 0; i < 3; i++) {
			throwers[i] = Thrower<Stage1MolotovController>("Stage/FIXED/molotov" + i, 21.7f + 0.2f * i, "enemy_attack");
			throwers[i].idle_ClipName = "idle";
			throwers[i].animationClipName_Walk = "walk";
			throwers[i].animationClipName_Throw = "throw";
		}
		e.molotov_1 = throwers[0].gameObject;
		e.molotov_2 = throwers[1].gameObject;
		e.molotov_3 = throwers[2].gameObject;
		Car();
		Manager(stage, 0);
	}

	// Stage 2 side A: the civilian to escort, hidden until the event brings it on.
	public static void Stage2SideA(GameObject stage) {
		Stage2SideAEvent e = stage.GetComponent<Stage2SideAEvent>();
		e.limitObject = Inactive("Stage/FIXED/limitObject");
		e.HUDCivilPosition = Inactive("HUD/Base/civilPosition");
		e.civil = Obj("Civil", 15, 0);
		Stage2CivilAController civil = Character<Stage2CivilAController>(e.civil);
		civil.walkAnimationClip = Clip("civil_walk");
		civil.crouchAnimationClip = Clip("civil_crouch");
		civil.spriteArm_B = Child(e.civil, "character/Arm_B");
		civil.spriteArm_F = Child(e.civil, "character/Arm_F");
		civil.spriteBody = Child(e.civil, "character/Body");
		civil.FXPoint_L = Child(e.civil, "FXPoint_L");
		civil.FXPoint_R = Child(e.civil, "FXPoint_R");
		civil.package = Child(e.civil, "package");
		civil.HUDCivilLife = Bar("HUD/Base/civilLife");
		civil.HUDMentalRecovery = Inactive("HUD/Base/mentalRecovery");
		civil.moveForce = 0.01f;
		civil.enabled = false;
		e.civil.SetActive(false);
		Manager(stage, 0);
	}

	// Stage 2 side B: the machine whose parts fall one a blast, the workers on it, and the civilians
	// who carry the packages.
	public static void Stage2SideB(GameObject stage) {
		Stage2SideBEvent e = stage.GetComponent<Stage2SideBEvent>();
		e.limitObject = Inactive("Stage/FIXED/limitObject");
		Obj("Stage/FIXED/settedPackage/countdown");
		e.settedPackage = Inactive("Stage/FIXED/settedPackage");
		e.HUDPackage = Inactive("HUD/Base/package");
		e.FX_BombPoint = Obj("Stage/FIXED/bombPoint", 21.9f, 0);
		e.FX_Explosion = Obj("Stage/FIXED/explosion", 21.9f, 0);
		e.destroyPart = Obj("Stage/FIXED/machine", 21, 0);
		Obj("Stage/FIXED/machine/bar", 0, -1);
		Obj("Stage/FIXED/machine/part_02", 0, 0);
		Obj("Stage/FIXED/machine/part_03", 0, 0.47f);
		e.workers = Obj("Stage/FIXED/workers", 0, 1);
		for(int i = 0; i < 2; i++) {
			GameObject go = Obj("Stage/FIXED/workers/worker" + i, 20 + i, 0);
			Stage2WorkerBController worker = Character<Stage2WorkerBController>(go);
			worker.weaponObject = Held(go, Weapon("Wrench", W._BULLET, D._BULLET_FLAT, "wrench", "enemy_attack", 10));
			worker.idleAnimationClip = Clip("idle");
			worker.walkAnimationClip = Clip("walk");
			worker.throwAnimationClip = Clip("throw");
			worker.moveForce = 0.005f;
			worker.enabled = false;
		}
		GameObject civil = Prefab("Prefabs/Stage02/", "CivilB");
		Stage2CivilBController c = Character<Stage2CivilBController>(civil);
		c.walkAnimationClip = Clip("civil_walk");
		c.spriteArm_B = Child(civil, "character/Arm_B");
		c.spriteArm_F = Child(civil, "character/Arm_F");
		c.spriteBody = Child(civil, "character/Body");
		c.FXPoint_L = Child(civil, "FXPoint_L");
		c.FXPoint_R = Child(civil, "FXPoint_R");
		c.moveForce = 0.01f;
		Item("package", "Take", "Disappear");
		Manager(stage, 0);
	}

	// Stage 3 side A: the rocks a bomb is set on, and the bombers who guard them.
	public static void Stage3SideA(GameObject stage) {
		Stage3SideAEvent e = stage.GetComponent<Stage3SideAEvent>();
		e.limitObject = Inactive("Stage/FIXED/limitObject");
		e.HUDTriangle2 = Inactive("HUD/Base/triangle");
		e.HUDCountdown = Inactive("HUD/Base/countdown");
		e.HUDDisarming = Inactive("HUD/Base/disarming");
		Obj("BomberRoot");
		GameObject rock = Prefab("Prefabs/Stage03/", "BombSettedRock");
		rock.AddComponent<tk2dSprite>();
		rock.AddComponent<BombSettedRockAttribute>().bomb = Child(rock, "Bomb");
		Child(rock, "point").transform.localPosition = new Vector3(0, 0.5f, 0);
		GameObject go = Prefab("Prefabs/Stage03/", "Bomber");
		Stage3BomberController bomber = Character<Stage3BomberController>(go);
		bomber.weaponObject = Held(go, Lobbed<BombController>("bomb", "enemy_attack"));
		bomber.idleAnimationClip = Clip("idle");
		bomber.walkAnimationClip = Clip("walk");
		bomber.throwAnimationClip = Clip("throw");
		bomber.constMoveForceMin = bomber.constMoveForceMax = 0.01f;
		Manager(stage, 0);
	}

	// Stage 3 side B: the bomb the EODs come to disarm.
	public static void Stage3SideB(GameObject stage) {
		Stage3SideBEvent e = stage.GetComponent<Stage3SideBEvent>();
		e.limitObject = Inactive("Stage/FIXED/limitObject");
		e.bomb = Obj("Stage/FIXED/bomb", 21.9f, 0);
		e.timeCounter = Inactive("HUD/Base/timeCounter");
		e.disarmimgBar = Bar("HUD/Base/disarmBar");
		Obj("EODRoot");
		Stage3EODController eod = Character<Stage3EODController>(Prefab("Prefabs/Stage03/", "EOD"), 10);
		eod.walkAnimationClip = Clip("walk");
		eod.crawAnimationClip = Clip("craw");
		eod.constMoveForceMin = eod.constMoveForceMax = 0.02f;
		Manager(stage, 0);
	}

	// What both sides of stage 4 hold: the water cannon man in the field and the tank he drops, the
	// player's water cannon, a trash heap in the way, and the container on its hook.
	static GameObject Stage4(GameObject stage, Type container) {
		Item("watertank", "Take", "Disappear");
		Resources.Register("Prefabs/Weapons/WaterCanon", WaterCanon("WaterCanon", "player_attack"));
		GameObject man = Obj("FieldWaterCanonMan", 5, 0);
		man.layer = LayerMask.NameToLayer("enemy");
		Stage4FieldWaterCanonManController m = Character<Stage4FieldWaterCanonManController>(man);
		m.weaponObject = Held(man, WaterCanon("Cannon", "enemy_attack"));
		m.idleAnimationClip = Clip("idle");
		m.walkAnimationClip = Clip("walk");
		m.shootAnimationClip = Clip("shoot");
		GameObject trash = Obj("Stage/FIXED/Trash", 12, 0);
		trash.layer = LayerMask.NameToLayer("field_object");
		Stage4TrashHeapController heap = trash.AddComponent<Stage4TrashHeapController>();
		heap.FXPoint_Left = Obj("Stage/FIXED/Trash/FXPoint_Left", -0.2f, 0.2f);
		heap.FXPoint_Right = Obj("Stage/FIXED/Trash/FXPoint_Right", 0.2f, 0.2f);
		heap.maxLife = 20;
		foreach(string part in new[] { "2", "3", "4" }) {
			Obj("Stage/FIXED/Trash/" + part);
		}
		GameObject box = Obj("Stage/FIXED/container", 19, 4);
		MonoBehaviour c = (MonoBehaviour)box.AddComponent(container);
		container.GetField("hook").SetValue(c, Obj("Stage/FIXED/hook", 19, 5));
		c.enabled = false;
		Manager(stage, 0);
		return man;
	}

	// Stage 4 side A: the container to bring down with the throwers' firebombs, and the water cannon
	// man on it who puts them out.
	public static void Stage4SideA(GameObject stage) {
		Stage4SideAEvent e = stage.GetComponent<Stage4SideAEvent>();
		e.fieldWaterCanonMan = Stage4(stage, typeof(Stage4ContainerAController));
		e.buildingDoorOpen = Inactive("Stage/FIXED/doorOpen");
		e.HUDWatertank = Inactive("HUD/Base/watertank");
		e.HUDSBalloon = Inactive("HUD/Base/balloon");
		e.container = Obj("Stage/FIXED/container", 19, 4);
		e.wcManA = Obj("Stage/FIXED/container/wcMan", 0.3f, 0);
		Stage4WaterCanonAController man = Character<Stage4WaterCanonAController>(e.wcManA);
		man.weaponObject = Held(e.wcManA, WaterCanon("Cannon", "enemy_attack"));
		man.idleAnimationClip = Clip("idle");
		man.walkAnimationClip = Clip("walk");
		man.shootAnimationClip = Clip("shoot");
		man.moveForce = 0.005f;
		man.enabled = false;
		Stage4MolotovAController[] throwers = new Stage4MolotovAController[3];
		for(int i = 0; i < 3; i++) {
			throwers[i] = Thrower<Stage4MolotovAController>("Stage/FIXED/molotov" + i, 17 + 0.4f * i, "player_attack");
			throwers[i].idleAnimaiontClip = Clip("idle");
			throwers[i].WalkAnimationClip = Clip("walk");
			throwers[i].throwAnimationClip = Clip("throw");
			throwers[i].waterCanonMan = e.wcManA;
		}
		e.molotov1 = throwers[0].gameObject;
		e.molotov2 = throwers[1].gameObject;
		e.molotov3 = throwers[2].gameObject;
	}

	// Stage 4 side B: the container to guard, with the player on it, and four throwers aiming at him.
	public static void Stage4SideB(GameObject stage) {
		Stage4SideBEvent e = stage.GetComponent<Stage4SideBEvent>();
		e.fieldWaterCanonMan = Stage4(stage, typeof(Stage4ContainerBController));
		e.buildingOpenDoor = Inactive("Stage/FIXED/doorOpen");
		e.HUDWatertank = Inactive("HUD/Base/watertank");
		e.HUDSBalloon = Inactive("HUD/Base/balloon");
		e.container = Obj("Stage/FIXED/container", 19, 4);
		GameObject[] throwers = new GameObject[4];
		for(int i = 0; i < 4; i++) {
			Stage4MolotovBController thrower = Thrower<Stage4MolotovBController>("Stage/FIXED/molotov" + i, 22.5f + 0.4f * i, "enemy_attack");
			thrower.idleAnimaiontClip = Clip("idle");
			thrower.WalkAnimationClip = Clip("walk");
			thrower.throwAnimationClip = Clip("throw");
			throwers[i] = thrower.gameObject;
		}
		e.molotov1 = throwers[0];
		e.molotov2 = throwers[1];
		e.molotov3 = throwers[2];
		e.molotov4 = throwers[3];
	}

	static GameObject[] Navigators(string side) {
		GameObject[] list = new GameObject[5];
		for(int i = 0; i < 5; i++) {
			list[i] = Obj("HUD/Base/" + side + i);
		}
		return list;
	}

	// Stage 5 side A: the civilians the cops come for.
	public static void Stage5SideA(GameObject stage) {
		Stage5SideAEvent e = stage.GetComponent<Stage5SideAEvent>();
		e.timeCounter = Inactive("HUD/Base/timeCounter");
		e.civilCounter = Inactive("HUD/Base/civilCounter");
		e.leftNavigator = Navigators("left");
		e.rightNavigator = Navigators("right");
		e.downNavigator = Navigators("down");
		Obj("CopRoot");
		for(int i = 0; i < 3; i++) {
			GameObject go = Obj("CivilRoot/civil" + i, 4 * i - 4, 0);
			Stage5CivilAController civil = Character<Stage5CivilAController>(go);
			civil.FXPoint = Child(go, "FXPoint");
			civil.life = 100;
			civil.walkAnimationClip = Clip("civil_walk");
			civil.runAnimationClip = Clip("civil_run");
			civil.crouchAnimationClip = Clip("civil_crouch");
			civil.dieAnimationClip = Clip("enemy_die");
			civil.laughAnimationClip = Clip("enemy_laugh");
		}
		Stage5CopController cop = Character<Stage5CopController>(Prefab("Prefabs/Stage05/", "Cop"));
		cop.walkAnimationClip = Clip("enemy_walk");
		cop.swingAnimationClip = Clip("enemy_swing");
		Manager(stage, 0);
	}

	// Stage 5 side B: the three kinds of civilian who come every 10 s.
	public static void Stage5SideB(GameObject stage) {
		stage.GetComponent<Stage5SideBEvent>().timeCounter = Inactive("HUD/Base/timeCounter");
		Obj("CivilRoot");
		foreach(string kind in new[] { "HW", "OW", "ST" }) {
			Stage5CivilBController civil = Character<Stage5CivilBController>(Prefab("Prefabs/Stage05/", "Civil5B_" + kind));
			civil.idleAnimationClip = Clip("idle");
			civil.walkAnimationClip = Clip("civil_walk");
			civil.swingAnimationClip = Clip("enemy_swing");
		}
		Manager(stage, 0);
	}

	static Stage6MONAController Mona(GameObject go) {
		go.layer = LayerMask.NameToLayer("enemy");
		Stage6MONAController mona = Character<Stage6MONAController>(go, 20);
		mona.walkAnimationClip = Clip("mona_walk");
		mona.clawAnimationClip = Clip("mona_claw");
		return mona;
	}

	// Stage 6: the hall, the guards and MONAs it spawns, the axe box, and the door a MONA waits
	// behind.
	public static void Stage6(GameObject stage) {
		Stage6Event e = stage.GetComponent<Stage6Event>();
		e.hallWall = Obj("Stage/FIXED/hallWall", 10.8f, 0);
		e.guardSpawnAreaMin = Obj("Stage/guardMin", -2, 0);
		e.guardSpawnAreaMax = Obj("Stage/guardMax", 18, 0);
		e.MONASpawnAreaMin = Obj("Stage/MONAMin", 18, 0);
		e.MONASpawnAreaMax = Obj("Stage/MONAMax", 34, 0);
		e.smokeShell = Inactive("Stage/FIXED/smokeShell");
		e.smokeEffect = Inactive("Stage/FIXED/smokeEffect");
		Obj("Stage/FIXED/AxBox", 20, 0).AddComponent<Stage06AxBoxController>();
		Inactive("Stage/FIXED/Gate/parts");
		Obj("Stage/FIXED/Gate/Door/block");
		GameObject door = Obj("Stage/FIXED/Gate/Door", 24, 0);
		door.AddComponent<Stage06LockDoorController>().maxLife = 100;
		Mona(Obj("MONARoot/MONA", 25, 0)).lockDoor = door;
		Enemy("Guard", false, "Prefabs/Stage06/");
		Mona(Prefab("Prefabs/Stage06/", "MONA"));
		Item("fireax", "Take2");
		GameObject ax = Weapon("FireAx", W._MELEE, D._AREA_HIT, "swing", "player_attack", 10);
		ax.GetComponent<WeaponAttribute>().preDelay = 0.1f;
		ax.GetComponent<WeaponAttribute>().afterDelay = 0.2f;
		Resources.Register("Prefabs/Weapons/FireAx", ax);
		Manager(stage, 0);
	}

	static GameObject Npc(GameObject go) {
		EndingNPCController npc = Character<EndingNPCController>(go);
		npc.idleAnimationClip = Clip("idle");
		npc.walkAnimationClip = Clip("npc_walk");
		return go;
	}

	// The ending: the other characters standing about, one of them hidden for the one played. Half
	// of them stand in the scene; the event fills the empty slots from their prefabs.
	public static void Ending(GameObject stage) {
		string[] names = { "Accusation Man", "D.O.G.", "doctor", "Governor", "White Wizard", "CEO", "Princess", "Psychic", "Special Force", "Coffee Mania" };
		EndingEvent e = stage.GetComponent<EndingEvent>();
		e.NPCObjectList = new GameObject[10];
		for(int i = 0; i < 10; i++) {
			if(i % 2 == 0) {
				e.NPCObjectList[i] = Npc(Obj("NPC/npc" + i, i, 0));
			}
			else {
				Npc(Prefab("Prefabs/Ending/", names[i]));
			}
		}
		Manager(stage, 0);
	}
}
