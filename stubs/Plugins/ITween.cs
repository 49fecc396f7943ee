// Stand-in for iTween: Hash and the tweens the game's scripts call (MoveTo, MoveAdd, RotateAdd,
// ScaleTo, ScaleAdd, ShakePosition, ValueTo, Stop), run on the frame loop by an iTween component
// on the target that removes itself when done. Callbacks (onstart, onupdate, oncomplete) go by
// SendMessage without requiring a receiver.
// It does not ease: every easetype runs linear (start and end values are exact). Only the
// looptype "loop" is known (restart forever). No paths, no "islocal", no other tween kinds or
// keys. Positions are world positions; shakes use UnityEngine.Random. A new tween of the same
// kind on the same object (ValueTo excepted) stops the running one when it starts, unless it is
// the same tween again, which is dropped (at once when it is issued while that one runs, so one
// issued on the frame the running one ends does not start over, whichever script updates first).
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public float runningTime;

	string type;
	Vector3 arg;
	bool hasX, hasY, hasZ;
	float from, to;
	float time = 1f;
	float delay;
	bool loop;
	string onStart, onUpdate, onComplete;
	GameObject onCompleteTarget;
	object onCompleteParams;

	bool running, finished;
	Vector3 start, end, applied;

	public static Hashtable Hash(params object[] args) {
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) {
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) {
		Launch(target, "move", args);
	}

	public static void MoveAdd(GameObject target, Hashtable args) {
		Launch(target, "moveadd", args);
	}

	public static void MoveAdd(GameObject target, Vector3 amount, float time) {
		Launch(target, "moveadd", Hash("amount", amount, "time", time));
	}

	public static void RotateAdd(GameObject target, Hashtable args) {
		Launch(target, "rotateadd", args);
	}

	public static void ScaleTo(GameObject target, Hashtable args) {
		Launch(target, "scale", args);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time) {
		Launch(target, "scale", Hash("scale", scale, "time", time));
	}

	public static void ScaleAdd(GameObject target, Hashtable args) {
		Launch(target, "scaleadd", args);
	}

	public static void ShakePosition(GameObject target, Hashtable args) {
		Launch(target, "shake", args);
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time) {
		Launch(target, "shake", Hash("amount", amount, "time", time));
	}

	public static void ValueTo(GameObject target, Hashtable args) {
		Launch(target, "value", args);
	}

	public static void Stop(GameObject target) {
		foreach (iTween tween in target.GetComponents<iTween>()) {
			tween.finished = true;
			Destroy(tween);
		}
	}

	static void Launch(GameObject target, string type, Hashtable args) {
		iTween t = target.AddComponent<iTween>();
		t.type = type;
		object v = args["position"] ?? args["scale"] ?? args["amount"];
		if (v is Vector3) {
			t.arg = (Vector3)v;
			t.hasX = t.hasY = t.hasZ = true;
		}
		if (args.Contains("x")) { t.arg.x = F(args["x"]); t.hasX = true; }
		if (args.Contains("y")) { t.arg.y = F(args["y"]); t.hasY = true; }
		if (args.Contains("z")) { t.arg.z = F(args["z"]); t.hasZ = true; }
		t.from = F(args["from"]);
		t.to = F(args["to"]);
		if (args.Contains("time")) t.time = F(args["time"]);
		if (args.Contains("delay")) t.delay = F(args["delay"]);
		t.loop = "loop".Equals(args["looptype"]);
		t.onStart = args["onstart"] as string;
		t.onUpdate = args["onupdate"] as string;
		t.onComplete = args["oncomplete"] as string;
		t.onCompleteTarget = args["oncompletetarget"] as GameObject;
		t.onCompleteParams = args["oncompleteparams"];
		foreach (iTween other in target.GetComponents<iTween>()) {
			if (other != t && other.running && !other.finished && other.type == type && type != "value" && t.Same(other)) {
				t.finished = true;
				Destroy(t);
			}
		}
	}

	bool Same(iTween other) {
		return other.arg == arg && other.time == time && other.onComplete == onComplete;
	}

	// int, double and float values are all accepted; a missing value is 0.
	static float F(object value) {
		return System.Convert.ToSingle(value);
	}

	void Update() {
		if (finished) {
			return;
		}
		if (!running) {
			delay -= Time.deltaTime;
			if (delay > 0f) {
				return;
			}
			Begin();
			if (finished) {
				return;
			}
		}
		runningTime += Time.deltaTime;
		if (runningTime < time) {
			Apply(runningTime / time);
			return;
		}
		Apply(1f);
		if (loop) {
			runningTime -= time;
			applied = Vector3.zero;
			return;
		}
		finished = true;
		Destroy(this);
		if (onComplete != null) {
			GameObject receiver = onCompleteTarget != null ? onCompleteTarget : gameObject;
			receiver.SendMessage(onComplete, onCompleteParams, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Begin() {
		running = true;
		if (type != "value") {
			foreach (iTween other in gameObject.GetComponents<iTween>()) {
				if (other != this && other.running && !other.finished && other.type == type) {
					// The same tween again leaves the running one alone; another one replaces it.
					iTween dropped = Same(other) ? this : other;
					dropped.finished = true;
					Destroy(dropped);
					if (dropped == this) {
						return;
					}
				}
			}
		}
		if (onStart != null) {
			gameObject.SendMessage(onStart, null, SendMessageOptions.DontRequireReceiver);
		}
		Transform tr = gameObject.transform;
		if (type == "move" || type == "shake") {
			start = tr.position;
		} else if (type == "scale") {
			start = tr.localScale;
		} else if (type == "rotateadd") {
			start = tr.localRotation.eulerAngles;
		}
		end = new Vector3(hasX ? arg.x : start.x, hasY ? arg.y : start.y, hasZ ? arg.z : start.z);
		applied = Vector3.zero;
	}

	void Apply(float t) {
		Transform tr = gameObject.transform;
		if (type == "move") {
			tr.position = Vector3.Lerp(start, end, t);
		} else if (type == "scale") {
			tr.localScale = Vector3.Lerp(start, end, t);
		} else if (type == "moveadd") {
			tr.position = tr.position + (arg * t - applied);
			applied = arg * t;
		} else if (type == "scaleadd") {
			tr.localScale = tr.localScale + (arg * t - applied);
			applied = arg * t;
		} else if (type == "rotateadd") {
			tr.localRotation = Quaternion.Euler(start + arg * t);
		} else if (type == "shake") {
			if (t >= 1f) {
				tr.position = start;
			} else {
				Vector3 offset = new Vector3(UnityEngine.Random.Range(-arg.x, arg.x), UnityEngine.Random.Range(-arg.y, arg.y), UnityEngine.Random.Range(-arg.z, arg.z));
				tr.position = start + offset * (1f - t);
			}
		} else if (type == "value") {
			if (onUpdate != null) {
				gameObject.SendMessage(onUpdate, from + (to - from) * t, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
