// Stand-in for the audio toolkit (AudioController, AudioObject, AudioCategory, AudioItem): keeps
// what is playing, per category, with category and global volumes, and a music playlist with
// next, previous, loop and shuffle. Every sound played prints one line with its id, category and
// volume (category volume * global volume; a muted category plays at volume 0).
// It makes no sound and knows no clip lengths: a sound plays until it is stopped (Stop, StopMusic,
// a new PlayMusic, AudioObject.Stop); playing an id that is already playing restarts that same
// AudioObject. Fades are not timed: FadeIn plays at once, a fade-out stops at once. Music does
// not move on by itself at the end of a track. Categories, items and volumes are the live
// controller's data: a new AudioController starts them afresh (SFX and Music at volume 1).
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class AudioCategory {
	public readonly string Name;

	public AudioCategory(string name) {
		Name = name;
		Volume = 1f;
	}

	public float Volume { get; set; }
}

public class AudioItem {
	public AudioCategory category;
	public AudioClip clip;
}

public class AudioObject : MonoBehaviour {
	public string audioID { get; internal set; }
	public AudioCategory category { get; internal set; }

	// Category volume * global volume, as it is now.
	public float volume {
		get { return category.Volume * AudioController.GetGlobalVolume(); }
	}

	public void FadeIn(float fadeInTime) {
	}

	public void Stop(float fadeOutLength, float startToFadeTime) {
		AudioController.StopObject(this);
	}
}

public class AudioController : MonoBehaviour {
	public bool loopPlaylist;
	public bool shufflePlaylist;
	// Filled by the host as the inspector would.
	public string[] musicPlaylist = new string[0];

	static AudioController instance;
	static Dictionary<string, AudioCategory> categories;
	static Dictionary<string, AudioItem> items;
	static List<AudioObject> playing = new List<AudioObject>();
	static float globalVolume;
	static AudioObject music;
	static bool playlistPlaying;
	static int playlistIndex;

	static AudioController() {
		ResetData();
	}

	public static AudioController Instance {
		get { return instance; }
	}

	void Awake() {
		instance = this;
		ResetData();
	}

	static void ResetData() {
		categories = new Dictionary<string, AudioCategory>();
		categories["SFX"] = new AudioCategory("SFX");
		categories["Music"] = new AudioCategory("Music");
		items = new Dictionary<string, AudioItem>();
		globalVolume = 1f;
		foreach (AudioObject obj in playing) {
			if (obj != null) {
				Destroy(obj.gameObject);
			}
		}
		playing.Clear();
		music = null;
		playlistPlaying = false;
		playlistIndex = 0;
	}

	// For the host and tests: the id of the music playing, or null.
	public static string PlayingMusic {
		get { return music != null ? music.audioID : null; }
	}

	// For the host and tests: the ids playing in a category, in the order they were started.
	public static string[] Playing(string categoryName) {
		List<string> ids = new List<string>();
		foreach (AudioObject obj in Live()) {
			if (obj.category.Name == categoryName) {
				ids.Add(obj.audioID);
			}
		}
		return ids.ToArray();
	}

	// For the host and tests: the line printed for the last sound played, e.g. "hit (SFX) volume 1".
	public static string LastPlayed { get; private set; }

	public static AudioObject Play(string audioID) {
		AudioItem item;
		AudioCategory category = items.TryGetValue(audioID, out item) ? item.category : categories["SFX"];
		return StartSound(audioID, category);
	}

	public static AudioObject PlayMusic(string audioID) {
		playlistPlaying = false;
		return StartMusic(audioID);
	}

	public static AudioObject PlayMusicPlaylist() {
		string[] list = Playlist();
		if (list.Length == 0) {
			return null;
		}
		playlistIndex = instance.shufflePlaylist ? UnityEngine.Random.Range(0, list.Length) : 0;
		playlistPlaying = true;
		return StartMusic(list[playlistIndex]);
	}

	public static AudioObject PlayNextMusicOnPlaylist() {
		return StepPlaylist(1);
	}

	public static AudioObject PlayPreviousMusicOnPlaylist() {
		return StepPlaylist(-1);
	}

	public static bool IsPlaylistPlaying() {
		return playlistPlaying && music != null;
	}

	public static bool PauseMusic() {
		return music != null;
	}

	public static bool UnpauseMusic() {
		return music != null;
	}

	public static bool StopMusic(float fadeOut) {
		playlistPlaying = false;
		if (music == null) {
			return false;
		}
		StopObject(music);
		return true;
	}

	public static bool Stop(string audioID) {
		bool found = false;
		foreach (AudioObject obj in Live()) {
			if (obj.audioID == audioID) {
				StopObject(obj);
				found = true;
			}
		}
		return found;
	}

	public static bool Stop(string audioID, float fadeOutLength) {
		return Stop(audioID);
	}

	public static AudioCategory GetCategory(string name) {
		AudioCategory category;
		return categories.TryGetValue(name, out category) ? category : null;
	}

	public static AudioCategory NewCategory(string categoryName) {
		AudioCategory category = GetCategory(categoryName);
		if (category == null) {
			category = new AudioCategory(categoryName);
			categories[categoryName] = category;
		}
		return category;
	}

	public static AudioItem AddToCategory(AudioCategory category, AudioClip audioClip, string audioID) {
		AudioItem item = new AudioItem();
		item.category = category;
		item.clip = audioClip;
		items[audioID] = item;
		return item;
	}

	public static bool RemoveAudioItem(string audioID) {
		return items.Remove(audioID);
	}

	public static void SetCategoryVolume(string name, float volume) {
		AudioCategory category = GetCategory(name);
		if (category != null) {
			category.Volume = volume;
		}
	}

	public static float GetGlobalVolume() {
		return globalVolume;
	}

	public static void SetGlobalVolume(float volume) {
		globalVolume = volume;
	}

	internal static void StopObject(AudioObject obj) {
		playing.Remove(obj);
		if (music == obj) {
			music = null;
		}
		if (obj != null) {
			Destroy(obj.gameObject);
		}
	}

	static AudioObject StartMusic(string audioID) {
		if (music != null) {
			StopObject(music);
		}
		music = StartSound(audioID, categories["Music"]);
		return music;
	}

	static AudioObject StepPlaylist(int step) {
		string[] list = Playlist();
		if (list.Length == 0) {
			return null;
		}
		int next;
		if (instance.shufflePlaylist && list.Length > 1) {
			next = UnityEngine.Random.Range(0, list.Length - 1);
			if (next >= playlistIndex) {
				next++;
			}
		} else {
			next = playlistIndex + step;
			if (next < 0 || next >= list.Length) {
				if (!instance.loopPlaylist) {
					return null;
				}
				next = (next + list.Length) % list.Length;
			}
		}
		playlistIndex = next;
		playlistPlaying = true;
		return StartMusic(list[next]);
	}

	static string[] Playlist() {
		if (instance == null || instance.musicPlaylist == null) {
			return new string[0];
		}
		return instance.musicPlaylist;
	}

	// The AudioObjects still playing; ones destroyed with their objects (e.g. by a level load) drop out.
	static List<AudioObject> Live() {
		playing.RemoveAll(obj => obj == null);
		if (music == null) {
			music = null; // drop a destroyed one
		}
		return new List<AudioObject>(playing);
	}

	static AudioObject StartSound(string audioID, AudioCategory category) {
		AudioObject obj = null;
		foreach (AudioObject live in Live()) {
			if (live.audioID == audioID) {
				obj = live;
			}
		}
		if (obj == null) {
			GameObject go = new GameObject(audioID);
			if (instance != null) {
				go.transform.parent = instance.transform;
			}
			AudioItem item;
			AudioClip clip = items.TryGetValue(audioID, out item) ? item.clip : null;
			if (clip == null) {
				clip = new AudioClip();
				clip.name = audioID;
			}
			go.AddComponent<AudioSource>().clip = clip;
			obj = go.AddComponent<AudioObject>();
			obj.audioID = audioID;
			playing.Add(obj);
		}
		obj.category = category;
		LastPlayed = audioID + " (" + category.Name + ") volume " + obj.volume.ToString(CultureInfo.InvariantCulture);
		Debug.Log("[audio] " + LastPlayed);
		return obj;
	}
}
