using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the player as the host does: a fresh engine, the host's levels, one level loaded.
/// </summary>
static class Play {

	public static void Start(string level) {
		PlayerPrefs.DeleteAll();
		Restart(level);
	}

	// A new run of the game over the PlayerPrefs the last one kept.
	public static void Restart(string level) {
		Engine.Reset();
		Debug.errors.Clear();
		typeof(GameplayDataManager).GetField("isInit", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		GameplayDataManager.selectedPlaySide = "A";
		GameplayDataManager.selectedPlayStage = "1";
		Screen.width = 1280;
		Screen.height = 800;
		Levels.Register();
		Engine.LoadLevelNow(level);
		Engine.Frame();
	}

	// Loads another level, as a scene change that has passed through loading does.
	public static void Load(string level) {
		Engine.LoadLevelNow(level);
		Engine.Frame();
	}

	public static GameObject Obj(string path) {
		return Engine.Lookup(path);
	}

	public static void Press(string path, string message) {
		Obj(path).SendMessage(message);
		Engine.Frame();
	}

	public static string Text(string path) {
		return Obj(path).GetComponent<tk2dTextMesh>().shownText;
	}

	public static string Sprite(string path) {
		return tk2dBaseSprite.GetSpriteName(Obj(path).GetComponent<tk2dSprite>().spriteId);
	}

	// A click at a screen point read from the top left, as the host's click command gives it.
	public static void Click(float x, float y) {
		Input.Click(new Vector3(x, Screen.height - y, 0));
		Engine.Frame();
	}
}
