// Stand-in for 2D Toolkit (tk2d): the sprite, animated sprite, sliced sprite, text mesh and
// button components, with only the members the game's scripts use.
// It does not draw anything and has no sprite collection, fonts or animation frames: a sprite or
// clip name gets the next free id the first time it is asked for (ids start at 1, so 0 is "what
// the scene set") and the name can be read back for an id. Animated sprites only keep which clip
// is set and whether it plays. A button does nothing by itself: what it sends when pressed is
// scene data (the host's "press" command does it).
using System.Collections.Generic;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour {
	static List<string> spriteNames = new List<string>();

	public Color color { get; set; } = Color.white;

	public int spriteId { get; set; }

	public int GetSpriteIdByName(string name) {
		return IdFor(spriteNames, name);
	}

	// For the host and tests: the name that was given this id, or null.
	public static string GetSpriteName(int id) {
		return NameFor(spriteNames, id);
	}

	internal static int IdFor(List<string> table, string name) {
		int index = table.IndexOf(name);
		if (index < 0) {
			table.Add(name);
			index = table.Count - 1;
		}
		return index + 1;
	}

	internal static string NameFor(List<string> table, int id) {
		if (id < 1 || id > table.Count) {
			return null;
		}
		return table[id - 1];
	}
}

public class tk2dSprite : tk2dBaseSprite {
}

public class tk2dSlicedSprite : tk2dBaseSprite {
}

public class tk2dAnimatedSprite : tk2dSprite {
	static List<string> clipNames = new List<string>();

	public int clipId;

	// For the host and tests: true between Play() and Stop()/StopAndResetFrame().
	public bool isPlaying { get; private set; }

	public int GetClipIdByName(string name) {
		return IdFor(clipNames, name);
	}

	// For the host and tests: the name that was given this clip id, or null.
	public static string GetClipName(int id) {
		return NameFor(clipNames, id);
	}

	public void Play() {
		isPlaying = true;
	}

	public void Stop() {
		isPlaying = false;
	}

	public void StopAndResetFrame() {
		isPlaying = false;
	}
}

public class tk2dTextMesh : MonoBehaviour {

	// What Commit() last made current: what the player would see.
	public string shownText = "";
	public Color shownColor = Color.white;

	public string text { get; set; } = "";

	public Color color { get; set; } = Color.white;

	public void Commit() {
		shownText = text;
		shownColor = color;
	}
}

public class tk2dButton : MonoBehaviour {
	public Camera viewCamera;
}
