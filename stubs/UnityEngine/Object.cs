// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform). No serialization, no prefabs on disk, no rotation of
// positions: a child's world position follows its parent's position and scale only.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class Object {
		internal bool destroyed;
		string objectName;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object x, Object y) {
			bool xNull = (object)x == null || x.destroyed;
			bool yNull = (object)y == null || y.destroyed;
			if(xNull || yNull) {
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) {
			return !(x == y);
		}

		public static implicit operator bool(Object exists) {
			return exists != null;
		}

		public override bool Equals(object other) {
			return other is Object ? this == (Object)other : other == null && destroyed;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public override string ToString() {
			return name;
		}

		internal Object ShallowCopy() {
			return (Object)MemberwiseClone();
		}

		public static void Destroy(Object obj) {
			Engine.Destroy(obj);
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			go.transform.root.gameObject.keepOnLoad = true;
		}

		// The first live component of that type on an active object of the scene.
		public static Object FindObjectOfType(Type type) {
			foreach(GameObject go in Engine.SceneObjects()) {
				foreach(Component c in go.components) {
					if(type.IsInstanceOfType(c) && go.activeInHierarchy) {
						return c;
					}
				}
			}
			return null;
		}

		public static Object Instantiate(Object original) {
			return Engine.Instantiate(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Object copy = Engine.Instantiate(original);
			Transform t = copy is Component ? ((Component)copy).transform : ((GameObject)copy).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool selfActive = true;
		internal bool isAsset;
		internal bool keepOnLoad;
		// Made by the stand-in where the scene would have held the object: engine and plug-in
		// components are added to it on first request.
		internal bool blank;
		readonly Transform ownTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) {
			this.name = name;
			ownTransform = new Transform();
			ownTransform.owner = this;
			components.Add(ownTransform);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public bool activeSelf { get { return selfActive; } }

		public bool activeInHierarchy {
			get {
				Transform p = ownTransform.parent;
				return selfActive && !destroyed && (p == null ? !isAsset : p.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value) {
			if(selfActive == value) {
				return;
			}
			bool was = activeInHierarchy;
			selfActive = value;
			if(was != activeInHierarchy) {
				Engine.ActivationChanged(this, !was);
			}
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			if(activeInHierarchy) {
				Engine.Awaken(c);
			}
			return c;
		}

		public T GetComponent<T>() where T : Component {
			foreach(Component c in components) {
				if(c is T && !c.destroyed) {
					return (T)c;
				}
			}
			// Unlike Unity, whose GetComponent gives null when no such component exists, a blank
			// object here gets the component added when Engine.AddsOnRequest allows the type, and
			// a request for Collider adds a BoxCollider.
			if(blank && Engine.AddsOnRequest(typeof(T))) {
				return (T)AddComponent(typeof(T) == typeof(Collider) ? typeof(BoxCollider) : typeof(T));
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component {
			List<T> found = new List<T>();
			foreach(Component c in components) {
				if(c is T && !c.destroyed) {
					found.Add((T)c);
				}
			}
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>() where T : Component {
			List<T> found = new List<T>();
			foreach(GameObject go in Engine.Subtree(this)) {
				if(go.activeInHierarchy) {
					found.AddRange(go.GetComponents<T>());
				}
			}
			return found.ToArray();
		}

		public void SendMessage(string methodName) {
			Engine.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value) {
			Engine.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			Engine.Send(this, methodName, value, true, options);
		}

		// Only active objects are found. Where no object of that path exists at all, a blank one is
		// made at that path, as the scene would have held it.
		public static GameObject Find(string name) {
			GameObject inactive = null;
			foreach(GameObject go in Engine.SceneObjects()) {
				if(Engine.PathMatches(go.transform, name)) {
					if(go.activeInHierarchy) {
						return go;
					}
					inactive = go;
				}
			}
			// A matching object that is inactive gives null, as in Unity. Only a path matching
			// nothing at all reaches the code below, where Unity's GameObject.Find would return
			// null.
			if(inactive != null) {
				return null;
			}
			string[] parts = name.Trim('/').Split('/');
			GameObject root = null;
			foreach(GameObject go in Engine.SceneObjects()) {
				if(go.transform.parent == null && go.name == parts[0]) {
					root = go;
					break;
				}
			}
			if(root == null) {
				root = new GameObject(parts[0]);
				root.blank = true;
			}
			return parts.Length == 1 ? root : root.transform.FindChild(string.Join("/", parts, 1, parts.Length - 1)).gameObject;
		}
	}

	public class Component : Object {
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public Animation animation { get { return owner.GetComponent<Animation>(); } }
		public AudioSource audio { get { return owner.GetComponent<AudioSource>(); } }

		public override string name {
			get { return owner.name; }
			set { owner.name = value; }
		}

		public string tag {
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public T GetComponent<T>() where T : Component {
			return owner.GetComponent<T>();
		}

		public void SendMessage(string methodName) {
			owner.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value) {
			owner.SendMessage(methodName, value);
		}

		// Called on the copy that Instantiate makes, so a component can stop sharing its
		// collections with the original.
		protected virtual void OnCloned() {
		}

		internal void Cloned() {
			OnCloned();
		}
	}

	public class Behaviour : Component {
		bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set {
				if(isEnabled == value) {
					return;
				}
				isEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if(mb != null && mb.awoken && gameObject.activeInHierarchy) {
					Engine.Call(mb, value ? "OnEnable" : "OnDisable");
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;
	}

	public class Transform : Component, IEnumerable {
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Vector3 localSc = Vector3.one;
		Quaternion localRot = Quaternion.identity;

		public Vector3 localPosition {
			get { return localPos; }
			set { localPos = value; }
		}

		public Vector3 localScale {
			get { return localSc; }
			set { localSc = value; }
		}

		public Quaternion localRotation {
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 lossyScale {
			get { return parentTransform == null ? localSc : Vector3.Scale(parentTransform.lossyScale, localSc); }
		}

		public Vector3 position {
			get { return parentTransform == null ? localPos : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPos); }
			set { localPos = parentTransform == null ? value : Divide(value - parentTransform.position, parentTransform.lossyScale); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		// Setting the parent keeps the world position, scale and rotation, as in Unity.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 worldPos = position;
				Vector3 worldScale = lossyScale;
				Quaternion worldRot = rotation;
				bool was = gameObject.activeInHierarchy;
				if(parentTransform != null) {
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if(value != null) {
					value.children.Add(this);
				}
				position = worldPos;
				localSc = value == null ? worldScale : Divide(worldScale, value.lossyScale);
				rotation = worldRot;
				if(was != gameObject.activeInHierarchy) {
					Engine.ActivationChanged(gameObject, !was);
				}
			}
		}

		public Transform root {
			get { return parentTransform == null ? this : parentTransform.root; }
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) {
			return children[index];
		}

		public IEnumerator GetEnumerator() {
			return new List<Transform>(children).GetEnumerator();
		}

		public bool IsChildOf(Transform parent) {
			for(Transform t = this; t != null; t = t.parentTransform) {
				if(t == parent) {
					return true;
				}
			}
			return false;
		}

		// Finds a child by name or a/b path, active or not. Where it is missing, a blank object is
		// made at that path, as the scene would have held it.
		public Transform FindChild(string name) {
			Transform current = this;
			foreach(string part in name.Split('/')) {
				Transform next = null;
				foreach(Transform child in current.children) {
					if(child.name == part && !child.destroyed) {
						next = child;
						break;
					}
				}
				// Unity returns null for a missing child. This stub instead links a new blank
				// child straight into children, bypassing the parent setter, so it sits at local
				// zero and no activation change is reported.
				if(next == null) {
					GameObject go = new GameObject(part);
					go.blank = true;
					go.transform.parentTransform = current;
					current.children.Add(go.transform);
					next = go.transform;
				}
				current = next;
			}
			return current;
		}

		static Vector3 Divide(Vector3 a, Vector3 b) {
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}
	}
}
