// Stand-in for Unity's value types and maths (Vector2, Vector3, Quaternion, Matrix4x4, Color, Rect,
// Bounds, Mathf, Random): Unity's arithmetic, only the members that src/ calls.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 one { get { return new Vector2(1, 1); } }

		public static Vector2 operator *(Vector2 v, float f) { return new Vector2(v.x * f, v.y * f); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		/// <summary>
		/// Compares each component exactly, while Unity's == on Vector3 also counts vectors that
		/// differ by a tiny amount as equal.
		/// </summary>
		public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector3 v && v == this; }
		public override int GetHashCode() { return (x, y, z).GetHashCode(); }
	}

	public struct Quaternion
	{
		/// <summary>
		/// The struct holds no components, so identity is the only value. Unity's identity is (0,
		/// 0, 0, 1), and a default Quaternion there is all zeros.
		/// </summary>
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Matrix4x4
	{
		System.Numerics.Matrix4x4 m;

		public float this[int row, int column]
		{
			get { return m[row, column]; }
			set { m[row, column] = value; }
		}

		public static Matrix4x4 identity { get { return new Matrix4x4 { m = System.Numerics.Matrix4x4.Identity }; } }

		/// <summary>
		/// Translation and scale; the only rotation src/ passes is the identity.
		/// </summary>
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			// q is ignored, where Unity would rotate. Scale goes on the diagonal and position in
			// the last column, which MultiplyPoint3x4 adds as M14, M24 and M34.
			Matrix4x4 t = identity;
			t[0, 0] = s.x;
			t[1, 1] = s.y;
			t[2, 2] = s.z;
			t[0, 3] = pos.x;
			t[1, 3] = pos.y;
			t[2, 3] = pos.z;
			return t;
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) { return new Matrix4x4 { m = a.m * b.m }; }

		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(m.M11 * p.x + m.M12 * p.y + m.M13 * p.z + m.M14,
				m.M21 * p.x + m.M22 * p.y + m.M23 * p.z + m.M24,
				m.M31 * p.x + m.M32 * p.y + m.M33 * p.z + m.M34);
		}

		public static bool operator ==(Matrix4x4 a, Matrix4x4 b) { return a.m == b.m; }
		public static bool operator !=(Matrix4x4 a, Matrix4x4 b) { return a.m != b.m; }
		public override bool Equals(object o) { return o is Matrix4x4 t && t == this; }
		public override int GetHashCode() { return m.GetHashCode(); }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color blue { get { return new Color(0, 0, 1, 1); } }
		public static Color clear { get { return new Color(0, 0, 0, 0); } }

		public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
		public static Color operator -(Color x, Color y) { return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); }
		public static Color operator *(Color x, Color y) { return new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a); }
		public static Color operator *(Color x, float f) { return new Color(x.r * f, x.g * f, x.b * f, x.a * f); }
		public static Color operator /(Color x, float f) { return new Color(x.r / f, x.g / f, x.b / f, x.a / f); }
		public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
		public static bool operator !=(Color x, Color y) { return !(x == y); }
		public override bool Equals(object o) { return o is Color c && c == this; }
		public override int GetHashCode() { return (r, g, b, a).GetHashCode(); }

		public static Color Lerp(Color x, Color y, float t)
		{
			t = Mathf.Clamp01(t);
			return x + (y - x) * t;
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public static bool operator ==(Rect p, Rect q) { return p.x == q.x && p.y == q.y && p.width == q.width && p.height == q.height; }
		public static bool operator !=(Rect p, Rect q) { return !(p == q); }
		public override bool Equals(object o) { return o is Rect r && r == this; }
		public override int GetHashCode() { return (x, y, width, height).GetHashCode(); }
	}

	public struct Bounds
	{
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
	}

	public static class Mathf
	{
		public const float Deg2Rad = (float)(Math.PI / 180);
		public const float Rad2Deg = (float)(180 / Math.PI);

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Clamp(float f, float min, float max) { return f < min ? min : f > max ? max : f; }
		public static float Clamp01(float f) { return Clamp(f, 0, 1); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (Math.Abs(target - current) <= maxDelta)
				return target;
			return current + Math.Sign(target - current) * maxDelta;
		}

		public static float DeltaAngle(float current, float target)
		{
			float delta = target - current;
			delta = Clamp(delta - Floor(delta / 360) * 360, 0, 360);
			return delta > 180 ? delta - 360 : delta;
		}
	}

	/// <summary>
	/// As Unity's: value lies in [0, 1] with 1 included; the int Range leaves the maximum out.
	/// </summary>
	public static class Random
	{
		const int Steps = 1 << 24;
		static System.Random s_Random = new System.Random();
		static int s_iSeed;

		public static int seed
		{
			get { return s_iSeed; }
			// Reseeding makes the sequence repeatable, but it comes from System.Random, so a seed
			// gives different numbers than the same seed gives in Unity.
			set { s_iSeed = value; s_Random = new System.Random(value); }
		}

		public static float value { get { return s_Random.Next(Steps + 1) / (float)Steps; } }

		public static int Range(int min, int max) { return max <= min ? min : min + s_Random.Next(max - min); }
	}
}
