// Stand-in for the Unity player loop: messages (Awake, OnEnable, Start, FixedUpdate, Update,
// coroutines, LateUpdate, OnGUI, OnDisable, OnDestroy), SendMessage, Instantiate, Destroy and
// level loading. Each frame advances time by a fixed step, not the wall clock. There is no
// renderer, no physics world and no sound device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {
		public const float frameStep = 1.0f / 60.0f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string pendingLevel;
		static AsyncOperation pendingOperation;
		static double fixedTime;
		static bool building;

		public static string loadedLevel { get; private set; }

		// A null build registers a level whose scene content is not part of this source.
		public static void RegisterLevel(string name, Action build) {
			levels[name] = build;
		}

		// Runs the code that makes a scene's objects, then wakes them as a loaded scene is woken.
		public static void BuildScene(Action build) {
			building = true;
			try {
				build();
			}
			finally {
				building = false;
			}
			foreach(GameObject go in SceneObjects()) {
				if(go.activeInHierarchy) {
					foreach(Component c in go.components.ToArray()) {
						if(c is MonoBehaviour && !((MonoBehaviour)c).awoken) {
							Awaken(c);
						}
					}
				}
			}
		}

		// Destroys every object and forgets the levels, time and input: a fresh player.
		public static void Reset() {
			foreach(GameObject go in objects.ToArray()) {
				go.keepOnLoad = false;
			}
			UnloadScene();
			objects.Clear();
			levels.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			pendingLevel = null;
			loadedLevel = null;
			fixedTime = 0;
			Time.Reset();
			Input.EndFrame();
			Input.ReleaseAll();
			Resources.Clear();
			Random.seed = 0;
		}

		internal static bool LoadLevel(string name) {
			if(!levels.ContainsKey(name)) {
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return false;
			}
			if(levels[name] == null) {
				Debug.Log("Level '" + name + "' needs scene and prefab content that is not part of this source; the running level stays.");
				return false;
			}
			pendingLevel = name;
			return true;
		}

		internal static AsyncOperation LoadLevelAsync(string name) {
			AsyncOperation op = new AsyncOperation();
			if(LoadLevel(name)) {
				pendingOperation = op;
			}
			return op;
		}

		// Loads a level now, as the player does for the first one.
		public static void LoadLevelNow(string name) {
			if(LoadLevel(name)) {
				FinishLevelLoad();
			}
		}

		static void FinishLevelLoad() {
			string name = pendingLevel;
			pendingLevel = null;
			UnloadScene();
			loadedLevel = name;
			BuildScene(levels[name]);
			if(pendingOperation != null) {
				pendingOperation.isDone = true;
				pendingOperation = null;
			}
		}

		static void UnloadScene() {
			foreach(GameObject go in objects.ToArray()) {
				if(go.transform.parent == null && !go.keepOnLoad && !go.isAsset && !go.destroyed) {
					DestroyNow(go);
				}
			}
		}

		public static void Frame() {
			Time.frameCount++;
			Time.deltaTime = frameStep * Time.timeScale;
			Time.time += Time.deltaTime;
			RunStarts();
			Time.inFixedStep = true;
			while(Time.timeScale > 0 && fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6) {
				fixedTime += Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
			}
			Time.inFixedStep = false;
			RunStarts();
			Broadcast("Update");
			RunCoroutines();
			Broadcast("LateUpdate");
			// OnGUI runs once per frame here, while Unity calls it at least twice per frame, once
			// for each GUI event such as layout and repaint.
			Broadcast("OnGUI");
			Input.EndFrame();
			foreach(Object obj in destroyQueue.ToArray()) {
				DestroyNow(obj);
			}
			destroyQueue.Clear();
			if(pendingLevel != null) {
				FinishLevelLoad();
			}
		}

		public static void Run(float seconds) {
			for(int i = (int)Math.Round(seconds / frameStep); i > 0; i--) {
				Frame();
			}
		}

		// The scene object at that path, active or not (an active one first); null where there is none.
		public static GameObject Lookup(string path) {
			GameObject found = null;
			foreach(GameObject go in SceneObjects()) {
				if(PathMatches(go.transform, path) && (found == null || go.activeInHierarchy && !found.activeInHierarchy)) {
					found = go;
				}
			}
			return found;
		}

		internal static IEnumerable<GameObject> SceneObjects() {
			foreach(GameObject go in objects.ToArray()) {
				if(!go.destroyed && !go.transform.root.gameObject.isAsset) {
					yield return go;
				}
			}
		}

		internal static List<GameObject> Subtree(GameObject root) {
			List<GameObject> list = new List<GameObject>();
			list.Add(root);
			for(int i = 0; i < list.Count; i++) {
				foreach(Transform child in list[i].transform.children) {
					list.Add(child.gameObject);
				}
			}
			return list;
		}

		internal static bool PathMatches(Transform t, string path) {
			bool rooted = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			for(int i = parts.Length - 1; i >= 0; i--, t = t.parent) {
				if(t == null || t.name != parts[i]) {
					return false;
				}
			}
			return !rooted || t == null;
		}

		internal static bool AddsOnRequest(Type type) {
			return type.Assembly == typeof(Engine).Assembly && !type.IsAbstract && type != typeof(MonoBehaviour)
				&& (type.Namespace == "UnityEngine" || type.Name.StartsWith("tk2d"));
		}

		internal static void Awaken(Component c) {
			MonoBehaviour mb = c as MonoBehaviour;
			if(building || mb == null || mb.destroyed) {
				return;
			}
			if(!mb.awoken) {
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if(mb.enabled && mb.gameObject.activeInHierarchy) {
				Call(mb, "OnEnable");
			}
		}

		internal static void ActivationChanged(GameObject root, bool active) {
			foreach(GameObject go in Subtree(root)) {
				if(!SelfActiveUpTo(go, root)) {
					continue;
				}
				foreach(Component c in go.components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if(active) {
						Awaken(c);
					}
					else if(mb != null && mb.awoken && mb.enabled) {
						Call(mb, "OnDisable");
					}
				}
			}
		}

		static bool SelfActiveUpTo(GameObject go, GameObject root) {
			for(Transform t = go.transform; t != root.transform; t = t.parent) {
				if(!t.gameObject.selfActive) {
					return false;
				}
			}
			return true;
		}

		static void RunStarts() {
			for(int pass = 0; pass < 10; pass++) {
				bool any = false;
				foreach(MonoBehaviour mb in Behaviours()) {
					if(!mb.started && Live(mb)) {
						mb.started = true;
						any = true;
						object result = Call(mb, "Start");
						if(result is IEnumerator) {
							coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(mb, (IEnumerator)result));
							Step(coroutines[coroutines.Count - 1]);
						}
					}
				}
				if(!any) {
					return;
				}
			}
		}

		static void Broadcast(string message) {
			foreach(MonoBehaviour mb in Behaviours()) {
				if(mb.started && Live(mb)) {
					Call(mb, message);
				}
			}
		}

		static List<MonoBehaviour> Behaviours() {
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach(GameObject go in SceneObjects()) {
				if(go.activeInHierarchy) {
					foreach(Component c in go.components) {
						if(c is MonoBehaviour) {
							list.Add((MonoBehaviour)c);
						}
					}
				}
			}
			return list;
		}

		static bool Live(MonoBehaviour mb) {
			return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		static void RunCoroutines() {
			foreach(KeyValuePair<MonoBehaviour, IEnumerator> co in coroutines.ToArray()) {
				// Any yielded value except an unfinished AsyncOperation resumes the coroutine on
				// the next frame, so a WaitForSeconds lasts one frame here, while Unity waits the
				// given time.
				AsyncOperation op = co.Value.Current as AsyncOperation;
				if(op == null || op.isDone) {
					Step(co);
				}
			}
		}

		static void Step(KeyValuePair<MonoBehaviour, IEnumerator> co) {
			// A coroutine is dropped once its script is disabled, unlike Unity, where disabling a
			// script leaves its coroutines running and only deactivating or destroying the object
			// stops them.
			if(!Live(co.Key) || !co.Value.MoveNext()) {
				coroutines.Remove(co);
			}
		}

		static MethodInfo Find(Type type, string name) {
			string key = type.FullName + "." + name;
			MethodInfo found;
			if(!methods.TryGetValue(key, out found)) {
				for(Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if(m.Name == name && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length > 0)) {
							found = m;
						}
					}
				}
				methods[key] = found;
			}
			return found;
		}

		// Calls a message on one script; an exception in it is logged and the game goes on, as in
		// Unity.
		internal static object Call(MonoBehaviour mb, string name) {
			MethodInfo m = Find(mb.GetType(), name);
			if(m == null) {
				return null;
			}
			return Invoke(mb, m, null, false);
		}

		static object Invoke(Component c, MethodInfo m, object value, bool hasValue) {
			ParameterInfo[] ps = m.GetParameters();
			object[] args = new object[ps.Length];
			if(ps.Length == 1) {
				if(!hasValue || (value != null && !ps[0].ParameterType.IsInstanceOfType(value))) {
					Debug.LogError("Failed to call function " + m.Name + " of class " + c.GetType().Name
						+ ": it takes a " + ps[0].ParameterType.Name + (hasValue ? ", not a " + (value == null ? "null" : value.GetType().Name) : ""));
					return null;
				}
				args[0] = value;
			}
			try {
				return m.Invoke(c, args);
			}
			catch(TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options) {
			bool received = false;
			if(go.activeInHierarchy) {
				foreach(Component c in go.components.ToArray()) {
					MethodInfo m = c is MonoBehaviour && !c.destroyed ? Find(c.GetType(), name) : null;
					if(m != null) {
						received = true;
						Invoke(c, m, value, hasValue);
					}
				}
			}
			if(!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + name + " has no receiver!");
			}
		}

		internal static void Destroy(Object obj) {
			if(obj != null && !destroyQueue.Contains(obj)) {
				destroyQueue.Add(obj);
			}
		}

		static void DestroyNow(Object obj) {
			if(obj == null) {
				return;
			}
			GameObject go = obj as GameObject;
			if(go == null) {
				Component c = (Component)obj;
				if(c is MonoBehaviour && ((MonoBehaviour)c).awoken && c.gameObject.activeInHierarchy) {
					if(((MonoBehaviour)c).enabled) {
						Call((MonoBehaviour)c, "OnDisable");
					}
					Call((MonoBehaviour)c, "OnDestroy");
				}
				if(!(c is Transform)) {
					c.destroyed = true;
					c.gameObject.components.Remove(c);
				}
				return;
			}
			List<GameObject> tree = Subtree(go);
			foreach(GameObject member in tree) {
				foreach(Component c in member.components.ToArray()) {
					if(!(c is Transform)) {
						DestroyNow(c);
					}
				}
			}
			foreach(GameObject member in tree) {
				member.destroyed = true;
				foreach(Component c in member.components) {
					c.destroyed = true;
				}
				objects.Remove(member);
			}
			if(go.transform.parent != null) {
				go.transform.parent.children.Remove(go.transform);
			}
		}

		// Copies a hierarchy and its components; references inside the copy are pointed at the copies.
		internal static Object Instantiate(Object original) {
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = Copy(source, null, map);
			copy.name = source.name + "(Clone)";
			// The clone's root keeps the source's local rotation, not its world rotation, which
			// Unity's Instantiate gives the clone.
			copy.transform.localPosition = source.transform.position;
			copy.transform.localScale = source.transform.lossyScale;
			foreach(Object c in map.Values) {
				if(c is Component) {
					Retarget(c, map);
				}
			}
			if(copy.activeInHierarchy) {
				ActivationChanged(copy, true);
			}
			return original is Component ? map[original] : copy;
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(source.name);
			map[source] = go;
			map[source.transform] = go.transform;
			go.tag = source.tag;
			go.layer = source.layer;
			go.selfActive = source.selfActive;
			go.blank = source.blank;
			go.transform.parentTransform = parent;
			if(parent != null) {
				parent.children.Add(go.transform);
			}
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localScale = source.transform.localScale;
			go.transform.localRotation = source.transform.localRotation;
			foreach(Component c in source.components) {
				if(c is Transform || c.destroyed) {
					continue;
				}
				Component clone = (Component)c.ShallowCopy();
				clone.owner = go;
				if(clone is MonoBehaviour) {
					((MonoBehaviour)clone).awoken = false;
					((MonoBehaviour)clone).started = false;
				}
				clone.Cloned();
				go.components.Add(clone);
				map[c] = clone;
			}
			foreach(Transform child in source.transform.children) {
				Copy(child.gameObject, go.transform, map);
			}
			return go;
		}

		static void Retarget(Object c, Dictionary<Object, Object> map) {
			for(Type t = c.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType) {
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object value = f.GetValue(c);
					Object mapped;
					if(value is Object && map.TryGetValue((Object)value, out mapped)) {
						f.SetValue(c, mapped);
					}
					else if(value is Object[]) {
						Array array = (Array)((Array)value).Clone();
						for(int i = 0; i < array.Length; i++) {
							Object item = (Object)array.GetValue(i);
							if(item != null && map.TryGetValue(item, out mapped)) {
								array.SetValue(mapped, i);
							}
						}
						f.SetValue(c, array);
					}
				}
			}
		}
	}

	public class AsyncOperation {
		public bool isDone;
	}
}
