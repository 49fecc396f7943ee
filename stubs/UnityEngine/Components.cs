// Stand-in for Unity's built-in components: colliders and rigidbodies (flags only: no physics and
// no trigger messages), renderers, an orthographic Camera that maps screen to world, GUITexture,
// Animation (clips kept by name and which one plays; clips never advance and fire no events) and
// AudioSource (prints what it plays; there is no sound device).
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class Rigidbody : Component {
		public bool isKinematic;
		public bool useGravity = true;
	}

	public class Renderer : Component {
		public bool enabled = true;
	}

	public class MeshRenderer : Renderer {
	}

	public class GUITexture : Behaviour {
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public class Camera : Behaviour {
		public float orthographicSize = 5.0f;
		public Color backgroundColor;

		public static Camera main {
			get {
				foreach(GameObject go in Engine.SceneObjects()) {
					// A camera counts as main here when its object is named "Main Camera" even
					// without the tag, and the camera's own enabled flag is not checked, while
					// Unity's Camera.main returns only an enabled camera tagged MainCamera.
					if(go.activeInHierarchy && (go.tag == "MainCamera" || go.name == "Main Camera")) {
						return go.GetComponent<Camera>();
					}
				}
				return null;
			}
		}

		[Obsolete("use Camera.main instead.")]
		public static Camera mainCamera { get { return main; } }

		float UnitsPerPixel { get { return 2.0f * orthographicSize / Screen.height; } }

		// Screen points have their origin at the bottom left; z is the distance from the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			// This stub ignores the camera's rotation and treats every camera as orthographic,
			// while Unity applies the camera's rotation and its projection mode.
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x - Screen.width * 0.5f) * UnitsPerPixel, c.y + (position.y - Screen.height * 0.5f) * UnitsPerPixel, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 c = transform.position;
			return new Vector3((position.x - c.x) / UnitsPerPixel + Screen.width * 0.5f, (position.y - c.y) / UnitsPerPixel + Screen.height * 0.5f, position.z - c.z);
		}

		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0));
			return new Ray(origin, new Vector3(0, 0, 1));
		}
	}

	public class AnimationClip : Object {
	}

	public class AnimationState {
		public float speed = 1.0f;
	}

	public class Animation : Behaviour {
		Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		List<string> playing = new List<string>();

		protected override void OnCloned() {
			clips = new Dictionary<string, AnimationClip>(clips);
			states = new Dictionary<string, AnimationState>();
			playing = new List<string>(playing);
		}

		public AnimationState this[string name] {
			get {
				if(!clips.ContainsKey(name)) {
					return null;
				}
				if(!states.ContainsKey(name)) {
					states[name] = new AnimationState();
				}
				return states[name];
			}
		}

		public void AddClip(AnimationClip clip, string newName) {
			clips[newName] = clip;
		}

		public AnimationClip GetClip(string name) {
			AnimationClip clip;
			return clips.TryGetValue(name, out clip) ? clip : null;
		}

		public bool Play(string animation) {
			if(!clips.ContainsKey(animation)) {
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			playing.Clear();
			playing.Add(animation);
			return true;
		}

		public void CrossFade(string animation) {
			// This stub switches to the clip at once, with none of the fade that Unity's CrossFade
			// gives.
			Play(animation);
		}

		public void Blend(string animation, float targetWeight, float fadeLength) {
			if(clips.ContainsKey(animation) && !playing.Contains(animation)) {
				playing.Add(animation);
			}
		}

		public void Stop() {
			playing.Clear();
		}

		public bool IsPlaying(string name) {
			return playing.Contains(name);
		}
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;

		public bool isPlaying { get; private set; }

		public void Play() {
			isPlaying = true;
			Console.WriteLine("[audio] " + name + " plays " + (clip == null ? "nothing" : clip.name) + (loop ? " (loop)" : ""));
		}

		public void Stop() {
			if(isPlaying) {
				Console.WriteLine("[audio] " + name + " stops " + (clip == null ? "nothing" : clip.name));
			}
			isPlaying = false;
		}
	}
}
