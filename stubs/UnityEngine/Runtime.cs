// Stand-in for Unity's runtime statics: Time, Debug (prints), Application (levels through Engine),
// PlayerPrefs (in memory, written to the file the host names), Resources (assets the host or a
// test registered, else a blank placeholder), Input, GUI and Screen (state the host sets; nothing
// is drawn).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

	public static class Time {
		static float delta;
		static float fixedDelta = 0.02f;
		internal static bool inFixedStep;

		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1.0f;

		public static float deltaTime {
			get { return inFixedStep ? fixedDelta : delta; }
			internal set { delta = value; }
		}

		public static float fixedDeltaTime {
			get { return fixedDelta; }
			set { fixedDelta = value; }
		}

		internal static void Reset() {
			time = 0;
			delta = 0;
			frameCount = 0;
			fixedDelta = 0.02f;
			timeScale = 1.0f;
		}
	}

	public static class Debug {
		// What was logged as an error (exceptions included), for a test to read.
		public static readonly List<string> errors = new List<string>();

		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void LogWarning(object message) {
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message) {
			errors.Add(message.ToString());
			Console.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception) {
			LogError(exception.ToString());
		}
	}

	public static class Application {
		public static bool isEditor { get { return false; } }

		public static string loadedLevelName { get { return Engine.loadedLevel; } }

		public static void LoadLevel(string name) {
			Engine.LoadLevel(name);
		}

		public static AsyncOperation LoadLevelAsync(string levelName) {
			return Engine.LoadLevelAsync(levelName);
		}

		public static void OpenURL(string url) {
			Console.WriteLine("[url] " + url);
		}
	}

	public static class PlayerPrefs {
		static Dictionary<string, string> strings = new Dictionary<string, string>();
		static Dictionary<string, int> ints = new Dictionary<string, int>();

		// Set by the host; Save and the host's exit write here, and the host reads it at start.
		public static string filePath;

		public static bool HasKey(string key) {
			return strings.ContainsKey(key) || ints.ContainsKey(key);
		}

		public static string GetString(string key) {
			string value;
			return strings.TryGetValue(key, out value) ? value : "";
		}

		public static int GetInt(string key) {
			int value;
			return ints.TryGetValue(key, out value) ? value : 0;
		}

		public static void SetString(string key, string value) {
			ints.Remove(key);
			strings[key] = value;
		}

		public static void SetInt(string key, int value) {
			strings.Remove(key);
			ints[key] = value;
		}

		public static void DeleteAll() {
			strings.Clear();
			ints.Clear();
		}

		public static void Save() {
			if(filePath != null) {
				File.WriteAllText(filePath, JsonSerializer.Serialize(new object[] { strings, ints }));
			}
		}

		public static void Load() {
			DeleteAll();
			if(filePath != null && File.Exists(filePath)) {
				JsonElement[] saved = JsonSerializer.Deserialize<JsonElement[]>(File.ReadAllText(filePath));
				strings = saved[0].Deserialize<Dictionary<string, string>>();
				ints = saved[1].Deserialize<Dictionary<string, int>>();
			}
		}

		public static IEnumerable<KeyValuePair<string, string>> All() {
			foreach(KeyValuePair<string, string> pair in strings) {
				yield return pair;
			}
			foreach(KeyValuePair<string, int> pair in ints) {
				yield return new KeyValuePair<string, string>(pair.Key, pair.Value.ToString());
			}
		}
	}

	public static class Resources {
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// Registers an asset. A GameObject becomes a prefab: it leaves the scene, and its scripts
		// wake only in the copies Instantiate makes.
		public static void Register(string path, Object asset) {
			if(asset is GameObject) {
				((GameObject)asset).isAsset = true;
			}
			assets[path] = asset;
		}

		public static void Clear() {
			assets.Clear();
		}

		// Without a type, the asset folders the scripts load from tell what kind of asset it is.
		public static Object Load(string path) {
			return Load(path, path.StartsWith("Animations/") ? typeof(AnimationClip) : path.StartsWith("Music/") ? typeof(AudioClip) : typeof(GameObject));
		}

		// Missing art is a blank placeholder named after the last part of the path.
		public static Object Load(string path, Type systemTypeInstance) {
			Object asset;
			if(!assets.TryGetValue(path, out asset) || asset == null) {
				asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
				asset.name = path.Substring(path.LastIndexOf('/') + 1);
				if(asset is GameObject) {
					((GameObject)asset).blank = true;
				}
				Register(path, asset);
			}
			return asset;
		}

		public static AsyncOperation UnloadUnusedAssets() {
			AsyncOperation op = new AsyncOperation();
			op.isDone = true;
			return op;
		}
	}

	public enum KeyCode { None, A, D, Space, UpArrow, LeftArrow, RightArrow }

	public static class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static bool clicked;

		public static Vector3 mousePosition { get; private set; }

		public static bool GetKey(KeyCode key) {
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key) {
			return down.Contains(key);
		}

		public static bool GetMouseButtonDown(int button) {
			return button == 0 && clicked;
		}

		// Set by the host: a key held from now on, or let go.
		public static void SetKey(KeyCode key, bool isHeld) {
			if(isHeld && held.Add(key)) {
				down.Add(key);
			}
			else if(!isHeld) {
				held.Remove(key);
			}
		}

		// Set by the host: a click on the next frame at a screen point (origin bottom left).
		public static void Click(Vector3 screenPoint) {
			mousePosition = screenPoint;
			clicked = true;
		}

		internal static void EndFrame() {
			down.Clear();
			clicked = false;
		}

		internal static void ReleaseAll() {
			held.Clear();
		}
	}

	public static class Screen {
		public static int width { get; set; } = 960;
		public static int height { get; set; } = 640;
	}

	// Immediate-mode GUI: nothing is drawn; a click inside a control's rectangle works it.
	public static class GUI {
		static int usedFrame = -1;

		// GUI rectangles have their origin at the top left. Only the first control under a click
		// takes it.
		static bool Hit(Rect position) {
			if(!Input.GetMouseButtonDown(0) || usedFrame == Time.frameCount || !position.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0))) {
				return false;
			}
			usedFrame = Time.frameCount;
			return true;
		}

		public static void Label(Rect position, string text) {
		}

		public static bool Button(Rect position, string text) {
			if(Hit(position)) {
				Console.WriteLine("[gui] " + text);
				return true;
			}
			return false;
		}

		public static bool Toggle(Rect position, bool value, string text) {
			if(Hit(position)) {
				Console.WriteLine("[gui] " + text + ": " + !value);
				return !value;
			}
			return value;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) {
			if(Hit(position)) {
				value = leftValue + (rightValue - leftValue) * Mathf.Clamp01((Input.mousePosition.x - position.x) / position.width);
				Console.WriteLine("[gui] slider: " + value.ToString("0.00"));
			}
			return value;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute {
	}
}
