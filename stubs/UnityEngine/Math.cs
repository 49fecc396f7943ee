// Stand-in for Unity's value types and small statics: Vector2, Vector3, Quaternion (kept as Euler
// angles, which is all a 2D game turns by), Color, Rect, Mathf, Random (seeded, so a run repeats),
// Ray, RaycastHit, Physics (there is no physics world: a ray hits nothing) and LayerMask.
using System;

namespace UnityEngine {

	public struct Vector2 {
		public float x;
		public float y;
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator -(Vector3 a) {
			return new Vector3(-a.x, -a.y, -a.z);
		}

		public static Vector3 operator *(Vector3 a, float d) {
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator *(float d, Vector3 a) {
			return a * d;
		}

		public static bool operator ==(Vector3 a, Vector3 b) {
			return (a - b).magnitude < 1e-5f;
		}

		public static bool operator !=(Vector3 a, Vector3 b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			return other is Vector3 && this == (Vector3)other;
		}

		public override int GetHashCode() {
			return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2;
		}

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public static Vector3 Scale(Vector3 a, Vector3 b) {
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
			t = Mathf.Clamp01(t);
			return a + (b - a) * t;
		}

		public override string ToString() {
			return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
		}
	}

	public struct Quaternion {
		Vector3 euler;

		public static Quaternion identity { get { return new Quaternion(); } }

		public Vector3 eulerAngles { get { return euler; } }

		public static Quaternion Euler(Vector3 euler) {
			Quaternion q = new Quaternion();
			q.euler = new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z));
			return q;
		}

		public static Quaternion Euler(float x, float y, float z) {
			return Euler(new Vector3(x, y, z));
		}

		public static Quaternion Inverse(Quaternion q) {
			return Euler(-q.euler);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) {
			// Adding Euler angles composes rotations correctly only when both turn about the same
			// single axis; Unity's quaternion product composes any two rotations.
			return Euler(a.euler + b.euler);
		}

		static float Wrap(float angle) {
			angle %= 360f;
			return angle < 0 ? angle + 360f : angle;
		}
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }

		public override string ToString() {
			return string.Format("RGBA({0:0.00}, {1:0.00}, {2:0.00}, {3:0.00})", r, g, b, a);
		}
	}

	public struct Rect {
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float left, float top, float width, float height) {
			x = left;
			y = top;
			this.width = width;
			this.height = height;
		}

		public bool Contains(Vector3 point) {
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}
	}

	public struct Mathf {
		public static float Abs(float f) {
			return Math.Abs(f);
		}

		public static float Clamp01(float value) {
			return value < 0 ? 0 : value > 1 ? 1 : value;
		}
	}

	public static class Random {
		static System.Random generator = new System.Random(0);

		public static int seed {
			set { generator = new System.Random(value); }
		}

		public static float Range(float min, float max) {
			// The result never reaches max, since NextDouble stays below 1, while Unity's float
			// Range includes max.
			return min + (float)generator.NextDouble() * (max - min);
		}

		// The upper bound is excluded, as in Unity's integer Range.
		public static int Range(int min, int max) {
			return max <= min ? min : generator.Next(min, max);
		}
	}

	public struct Ray {
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit {
		public Collider collider { get { return null; } }
		public float distance { get { return 0; } }
		public Vector3 point { get { return Vector3.zero; } }
	}

	public static class Physics {
		public static bool Raycast(Ray ray) {
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public struct LayerMask {
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "",
			"player", "enemy", "player_attack", "enemy_attack", "field", "field_object", "hole", "item", "car", "bar" };

		// Layer names are scene settings; these are the ones the scripts use.
		public static int NameToLayer(string layerName) {
			return layerName == "" ? -1 : Array.IndexOf(names, layerName);
		}
	}
}
