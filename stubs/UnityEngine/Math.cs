// Stand-in for UnityEngine's value types: vectors, quaternion, colour, rect, bounds, ray.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public override string ToString() { return "(" + x.ToString("0.0") + ", " + y.ToString("0.0") + ")"; }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) : this(x, y, 0) { }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		/// <summary>
		/// Internal here, unlike Unity's public magnitude; Scale and LerpUnclamped below are
		/// internal too, though public in Unity.
		/// </summary>
		internal float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public void Normalize()
		{
			float m = magnitude;
			this = m > 1e-5f ? this * (1 / m) : zero;
		}
		public static float Angle(Vector3 from, Vector3 to)
		{
			double d = Math.Sqrt((double)from.magnitude * from.magnitude * to.magnitude * to.magnitude);
			if (d < 1e-15) return 0;
			double dot = (from.x * to.x + from.y * to.y + from.z * to.z) / d;
			return (float)(Math.Acos(Math.Clamp(dot, -1, 1)) * 180 / Math.PI);
		}
		public static Vector3 Lerp(Vector3 from, Vector3 to, float t) { return LerpUnclamped(from, to, Math.Clamp(t, 0, 1)); }
		internal static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
		internal static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		internal static Vector3 Unscale(Vector3 a, Vector3 b) { return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public override string ToString() { return "(" + x.ToString("0.0") + ", " + y.ToString("0.0") + ", " + z.ToString("0.0") + ")"; }
	}

	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;
	}

	public struct Quaternion
	{
		/// <summary>
		/// Unlike Unity, where these fields and the four-float constructor are public, game code
		/// cannot read or build a quaternion's components.
		/// </summary>
		internal float x, y, z, w;
		internal Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }
		// Unity order: z, then x, then y (degrees).
		public static Quaternion Euler(float x, float y, float z) { return Mul(Axis(0, 1, 0, y), Mul(Axis(1, 0, 0, x), Axis(0, 0, 1, z))); }
		static Quaternion Axis(float ax, float ay, float az, float degrees)
		{
			double h = degrees * Math.PI / 360, s = Math.Sin(h);
			return new Quaternion((float)(ax * s), (float)(ay * s), (float)(az * s), (float)Math.Cos(h));
		}
		internal static Quaternion Mul(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		internal Quaternion Inverse() { return new Quaternion(-x, -y, -z, w); }
		internal Vector3 Rotate(Vector3 v)
		{
			Quaternion r = Mul(Mul(this, new Quaternion(v.x, v.y, v.z, 0)), Inverse());
			return new Vector3(r.x, r.y, r.z);
		}
		// Component-wise blend, renormalised (nothing is drawn, so no slerp is needed).
		internal static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			if (a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			Quaternion q = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
			float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return m < 1e-6f ? b : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}
	}

	public struct Color
	{
		/// <summary>
		/// Internal here, whereas Unity's r, g, b and a are public fields.
		/// </summary>
		internal float r, g, b, a;
		public Color(float r, float g, float b) : this(r, g, b, 1) { }
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		internal static Color LerpUnclamped(Color x, Color y, float t) { return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t); }
	}

	public struct Rect
	{
		public Rect(float left, float top, float width, float height) { x = left; y = top; this.width = width; this.height = height; }
		/// <summary>
		/// Settable in Unity, but read-only here once constructed.
		/// </summary>
		public float x { get; private set; }
		public float y { get; private set; }
		public float width { get; private set; }
		public float height { get; private set; }
		public static Rect MinMaxRect(float left, float top, float right, float bottom) { return new Rect(left, top, right - left, bottom - top); }
	}

	public struct Bounds
	{
		/// <summary>
		/// Unity's Bounds is built from a center and a size; this one keeps only the size.
		/// </summary>
		internal Bounds(Vector3 size) { this.size = size; }
		public Vector3 size { get; private set; }
	}

	/// <summary>
	/// Empty, unlike Unity's Ray, which carries an origin and a direction.
	/// </summary>
	public struct Ray
	{
	}

	public struct RaycastHit
	{
		public Collider collider { get; private set; }
		public Vector3 point { get; private set; }
	}
}
