/*
 * Builds each known level by hand, as its scene would. Register gives Engine one builder per
 * screen. Each builder looks up objects by path with Obj, adds the scene's scripts, fills their
 * fields with other looked-up objects, and sets positions, scales, sprites and text.
 * PersistentRoots is shared: Title calls it, and Program calls it before starting at Select or
 * Credit, so those screens begin as if reached through the title.
 */
using UnityEngine;

/// <summary>
/// The levels the player knows, each built as the scripts its scene carries on named objects and
/// nothing more. Where a script looks an object up, a blank one stands at that path. The stages and
/// the ending need scene and prefab content that is not in this source: loading one leaves the
/// running level as it is.
/// </summary>
public static class Levels {

	public static readonly string[] stages = { "Stage1SideA", "Stage1SideB", "Stage2SideA", "Stage2SideB", "Stage3SideA", "Stage3SideB",
		"Stage4SideA", "Stage4SideB", "Stage5SideA", "Stage5SideB", "Stage6", "Ending" };

	public static void Register() {
		Engine.RegisterLevel("Splash", Splash);
		Engine.RegisterLevel("Loading", Loading);
		Engine.RegisterLevel("Title", Title);
		Engine.RegisterLevel("Select", Select);
		Engine.RegisterLevel("Credit", Credit);
		Engine.RegisterLevel("SoundTest", SoundTest);
		// Stages get no builder: Register passes null for each of the twelve names.
		foreach(string stage in stages) {
			Engine.RegisterLevel(stage, null);
		}
	}

	// The object at that path, made blank where the scene would have held it.
	static GameObject Obj(string path) {
		return GameObject.Find(path);
	}

	/// <summary>
	/// Places the object at local (x, y, 0) and scales it evenly in x and y, keeping z scale 1. A
	/// scale of 0 collapses it to nothing on screen, which is how the score board and the windows
	/// below start hidden.
	/// </summary>
	static GameObject Obj(string path, float x, float y, float scale) {
		GameObject go = GameObject.Find(path);
		go.transform.localPosition = new Vector3(x, y, 0);
		go.transform.localScale = new Vector3(scale, scale, 1);
		return go;
	}

	/// <summary>
	/// Camera.main finds the camera by the MainCamera tag. Orthographic size 1 makes the view 2
	/// units tall; at the 1280x800 screen Program sets, it is 3.2 units wide, from x -1.6 to 1.6.
	/// </summary>
	static void MainCamera() {
		GameObject camera = Obj("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
		camera.GetComponent<Camera>().orthographicSize = 1.0f;
		camera.GetComponent<AudioSource>();
	}

	static void Sprite(string path, string spriteName) {
		tk2dSprite sprite = Obj(path).GetComponent<tk2dSprite>();
		sprite.spriteId = sprite.GetSpriteIdByName(spriteName);
	}

	/// <summary>
	/// Commit rebuilds the mesh; setting text alone leaves the old text showing.
	/// </summary>
	static void Text(string path, string text) {
		tk2dTextMesh textMesh = Obj(path).GetComponent<tk2dTextMesh>();
		textMesh.text = text;
		textMesh.Commit();
	}

	static void Splash() {
		MainCamera();
		Obj("Splash").AddComponent<SplashSceneScript>();
	}

	/// <summary>
	/// Unlike Splash, Title and Select, Loading sets up no camera.
	/// </summary>
	static void Loading() {
		Text("Loading", "Loading");
		Obj("Loading").AddComponent<LoadingSceneScript>();
	}

	// The roots that live across levels. The title scene holds them.
	public static void PersistentRoots() {
		Obj("BBScore").AddComponent<DontDestroy>();
		// Hidden at scale 0 until BBScoreBoard.Open sets its scale to one; Close sets it back to
		// zero.
		Obj("BBScore/BBScoreBoard", 0, 0, 0).AddComponent<BBScoreBoard>();
		Obj("AudioController").AddComponent<AudioController>();
		Obj("AudioController").AddComponent<DontDestroy>();
		Obj("FixedFrameObject").AddComponent<FixedFrameManager>();
		Obj("FixedFrameObject").AddComponent<DontDestroy>();
	}

	static void Title() {
		MainCamera();
		Obj("Main Camera/Fade").GetComponent<tk2dSlicedSprite>();
		PersistentRoots();

		TitleSceneScript title = Obj("Title").AddComponent<TitleSceneScript>();
		title.buttons = Obj("Title/buttons");
		title.startButton = Obj("Title/buttons/startButton");
		// The option button sits 0.4 below the buttons root. Both panels start at x 1.6, the right
		// edge of the 3.2-unit view.
		title.optionButton = Obj("Title/buttons/optionButton", 0, -0.4f, 1);
		title.sidaSelectPanel = Obj("Title/buttons/sidaSelectPanel", 1.6f, 0, 1);
		title.optionPanel = Obj("Title/buttons/optionPanel", 1.6f, 0, 1);
		title.rankBoard = Obj("BBScore/BBScoreBoard");
		Sprite("Title/buttons/optionPanel/BGM", "bgm_on");
		Sprite("Title/buttons/optionPanel/SFX", "sfx_on");
	}

	static void Select() {
		MainCamera();
		Obj("Main Camera/Fade").GetComponent<tk2dSlicedSprite>();
		StageSelectSceneScript select = Obj("StageSelect").AddComponent<StageSelectSceneScript>();
		select.leftRoot = Obj("StageSelect/leftRoot");
		select.rightRoot = Obj("StageSelect/rightRoot");
		select.sideTextMesh = Obj("StageSelect/sideTextMesh");
		select.stageRoot = Obj("StageSelect/stageRoot");
		// One slot per stage up to lastStage + 1, then one named Ending. Were lastStage 2, i would
		// run 1 to 4, giving slots 1, 2, 3 and Ending at x 0, 3, 6 and 9. Every preview starts
		// dimmed to 40% grey.
		for(int i = 1; i <= DefineClass.lastStage + 2; i++) {
			string slot = i > DefineClass.lastStage + 1 ? "Ending" : i.ToString();
			Obj("StageSelect/stageRoot/" + slot, 3 * (i - 1), 0, 1);
			Obj("StageSelect/stageRoot/" + slot + "/StagePreview").GetComponent<tk2dAnimatedSprite>().color = new Color(0.4f, 0.4f, 0.4f, 1);
			Obj("StageSelect/stageRoot/" + slot + "/Lock");
		}
		select.prevStageButton = Obj("StageSelect/prevStageButton");
		select.nextStageButton = Obj("StageSelect/nextStageButton");
		select.applyButton = Obj("StageSelect/applyButton");
		select.openFullVersionWindowButton = Obj("StageSelect/openFullVersionWindowButton");
		select.fullVersionWindow = Obj("StageSelect/fullVersionWindow", 0, 0, 0);
		select.alertWindow = Obj("StageSelect/alertWindow", 0, 0, 0);
		select.indicator = Obj("StageSelect/indicator");
		select.backboard_L = Obj("StageSelect/backboard_L", -2.76f, 0, 1);
		select.backboard_R = Obj("StageSelect/backboard_R", 2.76f, 0, 1);
		select.faces = Obj("StageSelect/CharacterSelect/FacesFrame/faces", 0, 0, 0);
		select.faces.AddComponent<FacesControll>();
		// Faces for indices 1 to 10 sit 0.3 apart: i = 1 at x -1.2, i = 5 at 0, i = 10 at 1.5.
		// Each name also gets an empty object tagged character_root, registered with Resources
		// under Prefabs/NamedCharacters/ plus the name.
		for(int i = 1; i <= 10; i++) {
			string name = DefineClass.GetCharacterName(i);
			Obj("StageSelect/CharacterSelect/FacesFrame/faces/" + name, 0.3f * (i - 5), 0, 1).GetComponent<tk2dSprite>().color = new Color(0.4f, 0.4f, 0.4f, 1);
			GameObject character = new GameObject(name);
			character.tag = "character_root";
			Resources.Register("Prefabs/NamedCharacters/" + name, character);
		}
		select.preview = Obj("StageSelect/preview", 0, 0, 0);
		select.weapon = Obj("StageSelect/weapon", 0, 0, 0);
		Obj("StageSelect/weapon/LifeBar").AddComponent<EventLifeBarScript>().lifeBar = Obj("StageSelect/weapon/LifeBar/Bar");
		Text("StageSelect/weapon/PriceTextMesh/FirstAid", "$ " + DefineClass.firstAidPrice);
		select.currentMoneyTextMesh = Obj("StageSelect/currentMoneyTextMesh");
		select.walkAnimationClip = (AnimationClip)Resources.Load("walkAnimationClip", typeof(AnimationClip));
		select.indicator.SetActive(false);
		Obj("InAppBillingManager").AddComponent<InAppBillingManager>().root = select.gameObject;
	}

	static void Credit() {
		CreditSceneScript credit = Obj("Credit").AddComponent<CreditSceneScript>();
		credit.companyInfo = Obj("Credit/companyInfo");
		credit.spotlight = Obj("Credit/spotlight");
		credit.spriteFight = Obj("Credit/spriteFight");
		credit.spriteHair = Obj("Credit/spriteHair");
		credit.spriteBack = Obj("Credit/spriteBack");
		credit.spriteFight.GetComponent<tk2dAnimatedSprite>().color = new Color(1, 1, 1, 0);
		credit.spriteHair.GetComponent<tk2dAnimatedSprite>().color = new Color(1, 1, 1, 0);
	}

	static void SoundTest() {
		// The playlist is set on this instance, the one PlayMusicPlaylist reads. With an empty
		// list, PlayMusicPlaylist plays nothing and returns null.
		AudioController audio = Obj("AudioController").AddComponent<AudioController>();
		audio.musicPlaylist = new string[] { "Music(Arcade05)", "Music(Arcade06)" };
		Obj("SoundTest").AddComponent<SoundTestScript>().customAudioClip = (AudioClip)Resources.Load("customAudioClip", typeof(AudioClip));
	}
}
