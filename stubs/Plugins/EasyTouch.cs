// Stand-in for EasyTouch: the static touch events the game's scripts subscribe to, the Gesture
// members they read, and GetCurrentPickedObject. The host and tests raise the events with the
// Raise* methods below, naming the object touched and the world point of the touch.
// It reads no input device, does no picking (raycasting) and detects no gestures by itself: a
// tap, a hold or a drag is whatever sequence of Raise* calls the host makes. It sends no messages
// by name (no "broadcast messages" mode). GetTouchToWordlPoint gives back the world point the
// caller raised the event with, at the asked depth as z.
using System.Collections.Generic;
using UnityEngine;

public class Gesture {
	public int fingerIndex;
	public GameObject pickObject;
	internal Vector3 worldPoint;

	public Vector3 GetTouchToWordlPoint(float z) {
		return new Vector3(worldPoint.x, worldPoint.y, z);
	}
}

public class EasyTouch : MonoBehaviour {
	public delegate void TouchStartHandler(Gesture gesture);
	public delegate void TouchDownHandler(Gesture gesture);
	public delegate void TouchUpHandler(Gesture gesture);
	public delegate void SimpleTapHandler(Gesture gesture);
	public delegate void DragStartHandler(Gesture gesture);
	public delegate void DragHandler(Gesture gesture);
	public delegate void DragEndHandler(Gesture gesture);

	public static event TouchStartHandler On_TouchStart;
	public static event TouchDownHandler On_TouchDown;
	public static event TouchUpHandler On_TouchUp;
	public static event SimpleTapHandler On_SimpleTap;
	public static event DragStartHandler On_DragStart;
	public static event DragHandler On_Drag;
	public static event DragEndHandler On_DragEnd;

	// The object each finger is on, from its touch start until its touch up or drag end.
	static Dictionary<int, GameObject> picked = new Dictionary<int, GameObject>();

	public static GameObject GetCurrentPickedObject(int fingerIndex) {
		GameObject pick;
		return picked.TryGetValue(fingerIndex, out pick) ? pick : null;
	}

	// For the host and tests: a finger goes down on pick (may be null) at a world point.
	public static void RaiseTouchStart(GameObject pick, Vector3 worldPoint, int fingerIndex = 0) {
		picked[fingerIndex] = pick;
		Gesture g = Make(pick, worldPoint, fingerIndex);
		if (On_TouchStart != null) On_TouchStart(g);
	}

	// For the host and tests: once a frame while the finger is held, on the object now under it.
	public static void RaiseTouchDown(GameObject pick, Vector3 worldPoint, int fingerIndex = 0) {
		picked[fingerIndex] = pick;
		Gesture g = Make(pick, worldPoint, fingerIndex);
		if (On_TouchDown != null) On_TouchDown(g);
	}

	// For the host and tests: the finger is lifted; it no longer holds an object afterwards.
	public static void RaiseTouchUp(GameObject pick, Vector3 worldPoint, int fingerIndex = 0) {
		Gesture g = Make(pick, worldPoint, fingerIndex);
		if (On_TouchUp != null) On_TouchUp(g);
		picked.Remove(fingerIndex);
	}

	// For the host and tests: a short touch and release on pick.
	public static void RaiseSimpleTap(GameObject pick, Vector3 worldPoint, int fingerIndex = 0) {
		Gesture g = Make(pick, worldPoint, fingerIndex);
		if (On_SimpleTap != null) On_SimpleTap(g);
	}

	// For the host and tests: a drag that began on pick starts, moves, ends at a world point.
	public static void RaiseDragStart(GameObject pick, Vector3 worldPoint, int fingerIndex = 0) {
		picked[fingerIndex] = pick;
		Gesture g = Make(pick, worldPoint, fingerIndex);
		if (On_DragStart != null) On_DragStart(g);
	}

	public static void RaiseDrag(GameObject pick, Vector3 worldPoint, int fingerIndex = 0) {
		Gesture g = Make(pick, worldPoint, fingerIndex);
		if (On_Drag != null) On_Drag(g);
	}

	public static void RaiseDragEnd(GameObject pick, Vector3 worldPoint, int fingerIndex = 0) {
		Gesture g = Make(pick, worldPoint, fingerIndex);
		if (On_DragEnd != null) On_DragEnd(g);
		picked.Remove(fingerIndex);
	}

	static Gesture Make(GameObject pick, Vector3 worldPoint, int fingerIndex) {
		Gesture g = new Gesture();
		g.fingerIndex = fingerIndex;
		g.pickObject = pick;
		g.worldPoint = worldPoint;
		return g;
	}
}
