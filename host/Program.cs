/*
 * Runs the game from a command loop. Main reads --prefs and --level, loads saved prefs, sets a
 * 1280x800 screen, registers the levels, loads the chosen one and runs one frame. It then reads
 * lines until quit or end of input and saves prefs. Each line loses its # comment, is split into
 * words by Split and is dispatched by Run. Commands that act on objects go through Lookup first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: does the Unity player's part. Registers the levels, loads the first one, runs frames
/// and turns typed commands into the input a player gives. Each command is echoed, so a run can be
/// piped in.
/// </summary>
public static class Program {

	const string help = "commands: wait SECONDS | press OBJECT MESSAGE [ARG] | tap OBJECT | touch OBJECT start|down|up|dragstart|drag|dragend [X Y]"
		+ " | key KEY SECONDS | click X Y | show OBJECT | prefs | level | quit   (quote names with spaces: \"Main Camera\")";

	public static int Main(string[] args) {
		string level = "Splash";
		// Options come in flag-value pairs. Unknown flags and a last flag with no value are
		// ignored: --level Title --x sets only the level.
		for(int i = 0; i + 1 < args.Length; i += 2) {
			if(args[i] == "--prefs") {
				PlayerPrefs.filePath = args[i + 1];
			}
			else if(args[i] == "--level") {
				level = args[i + 1];
			}
		}
		// Loaded before any level is built, so everything built afterwards reads the saved values.
		PlayerPrefs.Load();
		// click flips y against this height, and the camera's view width follows from this ratio.
		Screen.width = 1280;
		Screen.height = 800;
		Levels.Register();
		if(level == "Select" || level == "Credit") {
			// As if the player had come through the title, which makes the roots that live across levels.
			Engine.BuildScene(Levels.PersistentRoots);
		}
		Engine.LoadLevelNow(level);
		Engine.Frame();
		Console.WriteLine(help);

		string line;
		while((line = Console.ReadLine()) != null) {
			// Everything from the first # on is dropped, even inside quotes. A line that is then
			// empty is skipped without an echo.
			line = line.Split('#')[0];
			List<string> words = Split(line);
			if(words.Count == 0) {
				continue;
			}
			Console.WriteLine("> " + line.Trim());
			if(words[0] == "quit") {
				break;
			}
			try {
				Run(words);
			}
			catch(Exception e) when (e is FormatException || e is ArgumentOutOfRangeException || e is ArgumentException) {
				Console.WriteLine(help);
			}
		}
		// Prefs are written only here, after quit or end of input.
		PlayerPrefs.Save();
		return 0;
	}

	static void Run(List<string> w) {
		switch(w[0]) {
		case "wait":
			Engine.Run(Number(w[1]));
			return;
		case "press":
			GameObject target = Lookup(w[1]);
			if(target == null) {
				return;
			}
			// A message named UnlockFullVersion to any object is refused, and so is any message to
			// an object with the billing manager.
			if(w[2] == "UnlockFullVersion" || target.GetComponent<InAppBillingManager>() != null) {
				// These answer the store; only the store stand-in may make them.
				Console.WriteLine("refused: only the store sends " + w[2]);
				return;
			}
			// A fourth word is typed by Argument: 3 is sent as an int, 0.5 as a float, true as a
			// bool.
			if(w.Count > 3) {
				target.SendMessage(w[2], Argument(w[3]));
			}
			else {
				target.SendMessage(w[2]);
			}
			Engine.Frame();
			return;
		case "tap":
			Touch(w[1], "tap", w);
			return;
		case "touch":
			Touch(w[1], w[2], w);
			return;
		case "key":
			// Key names match KeyCode ignoring case, so space and Space both work. The key stays
			// held for the whole run of frames and is released after it.
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
			Input.SetKey(key, true);
			Engine.Run(Number(w[2]));
			Input.SetKey(key, false);
			return;
		// click 100 50 becomes screen point (100, 750), since screen y counts up from the bottom.
		case "click":
			// x and y are read from the top left of the screen, as a person reads it.
			Input.Click(new Vector3(Number(w[1]), Screen.height - Number(w[2]), 0));
			Engine.Frame();
			return;
		case "show":
			GameObject shown = Lookup(w[1]);
			if(shown != null) {
				Show(shown.transform, "");
			}
			return;
		case "prefs":
			foreach(KeyValuePair<string, string> pair in PlayerPrefs.All()) {
				Console.WriteLine(pair.Key + " = " + pair.Value);
			}
			return;
		case "level":
			Console.WriteLine("level: " + Application.loadedLevelName + ", time " + Time.time.ToString("0.00") + " s");
			return;
		}
		Console.WriteLine(help);
	}

	// Touches go to the object at its position, or at a world point given after the phase.
	static void Touch(string path, string phase, List<string> w) {
		GameObject pick = Lookup(path);
		if(pick == null) {
			return;
		}
		// Coordinates come from the fourth and fifth words, as in touch OBJECT drag 0.5 -0.2. With
		// fewer than five words, the object's world position is used. The finger is always 0.
		Vector3 point = w.Count > 4 ? new Vector3(Number(w[3]), Number(w[4]), 0) : pick.transform.position;
		switch(phase) {
		case "tap": EasyTouch.RaiseSimpleTap(pick, point); break;
		case "start": EasyTouch.RaiseTouchStart(pick, point); break;
		case "down": EasyTouch.RaiseTouchDown(pick, point); break;
		case "up": EasyTouch.RaiseTouchUp(pick, point); break;
		case "dragstart": EasyTouch.RaiseDragStart(pick, point); break;
		case "drag": EasyTouch.RaiseDrag(pick, point); break;
		case "dragend": EasyTouch.RaiseDragEnd(pick, point); break;
		default: Console.WriteLine(help); return;
		}
		Engine.Frame();
	}

	/// <summary>
	/// A found but inactive object is reported and returned as null, so no command acts on it.
	/// </summary>
	static GameObject Lookup(string path) {
		GameObject go = Engine.Lookup(path);
		if(go == null) {
			Console.WriteLine("no object " + path);
		}
		else if(!go.activeInHierarchy) {
			Console.WriteLine(path + " is not active");
			return null;
		}
		return go;
	}

	static void Show(Transform t, string indent) {
		GameObject go = t.gameObject;
		string line = indent + go.name + (go.activeSelf ? "" : " (inactive)") + " pos " + t.position + " scale " + t.localScale;
		// Only the first tk2d sprite is described. A sprite id with no name prints as its number.
		tk2dBaseSprite sprite = go.GetComponents<tk2dBaseSprite>().Length > 0 ? go.GetComponents<tk2dBaseSprite>()[0] : null;
		if(sprite != null) {
			line += " sprite " + (tk2dBaseSprite.GetSpriteName(sprite.spriteId) ?? sprite.spriteId.ToString()) + " color " + sprite.color;
			tk2dAnimatedSprite animated = sprite as tk2dAnimatedSprite;
			if(animated != null) {
				line += " clip " + tk2dAnimatedSprite.GetClipName(animated.clipId) + (animated.isPlaying ? " playing" : " stopped");
			}
		}
		foreach(tk2dTextMesh text in go.GetComponents<tk2dTextMesh>()) {
			// Newlines are escaped so each object stays on one output line.
			line += " text \"" + text.shownText.Replace("\n", "\\n") + "\"";
		}
		foreach(MonoBehaviour script in go.GetComponents<MonoBehaviour>()) {
			// Components from Engine's own assembly are left out, so the bracketed names are
			// scripts from other assemblies, such as the game's.
			if(script.GetType().Assembly != typeof(Engine).Assembly) {
				line += " [" + script.GetType().Name + "]";
			}
		}
		Console.WriteLine(line);
		// Children follow, each depth indented two more spaces.
		foreach(Transform child in t) {
			Show(child, indent + "  ");
		}
	}

	static float Number(string word) {
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Tried in order int, float, bool: 3 gives int 3, 2.5 and 1e3 give floats, True gives a bool,
	/// and anything else stays a string.
	/// </summary>
	static object Argument(string word) {
		int i;
		float f;
		bool b;
		if(int.TryParse(word, out i)) {
			return i;
		}
		if(float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) {
			return f;
		}
		if(bool.TryParse(word, out b)) {
			return b;
		}
		return word;
	}

	static List<string> Split(string line) {
		List<string> words = new List<string>();
		bool quoted = false;
		string word = "";
		// The appended space flushes the last word. Quotes group words and are not kept: press
		// "Main Camera" Foo gives press, Main Camera, Foo. An empty pair "" yields no word.
		foreach(char c in line.Trim() + " ") {
			if(c == '"') {
				quoted = !quoted;
			}
			else if(c == ' ' && !quoted) {
				if(word != "") {
					words.Add(word);
				}
				word = "";
			}
			else {
				word += c;
			}
		}
		return words;
	}
}
