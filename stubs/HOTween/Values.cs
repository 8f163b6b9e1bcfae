// Stand-in for HOTween's value plug-ins and ease equations: the arithmetic of tweened values.
using System;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	internal static class Values
	{
		// The end value in the member's type; null when the member's type can't be tweened.
		internal static object Convert(object value, Type type)
		{
			if (value is PlugDouble plug) value = plug.endValue;
			if (value is Vector2 v2) value = (Vector3)v2;
			try
			{
				if (type == typeof(float)) return System.Convert.ToSingle(value);
				if (type == typeof(double)) return System.Convert.ToDouble(value);
				if (type == typeof(int)) return System.Convert.ToInt32(value);
			}
			catch (Exception e) when (e is InvalidCastException || e is FormatException)
			{
				return null;
			}
			return value != null && value.GetType() == type && (value is Vector3 || value is Quaternion || value is Color) ? value : null;
		}

		internal static object Add(object a, object b)
		{
			switch (a)
			{
				case float f: return f + (float)b;
				case double d: return d + (double)b;
				case int i: return i + (int)b;
				case Vector3 v: return v + (Vector3)b;
				case Quaternion q: return Quaternion.Mul(q, (Quaternion)b);
				default:
					Color c = (Color)a, e = (Color)b;
					return new Color(c.r + e.r, c.g + e.g, c.b + e.b, c.a + e.a);
			}
		}

		// Unclamped, so that overshooting eases overshoot.
		internal static object Lerp(object a, object b, float t)
		{
			switch (a)
			{
				case float f: return f + ((float)b - f) * t;
				case double d: return d + ((double)b - d) * t;
				case int i: return (int)Math.Round(i + ((int)b - i) * (double)t);
				case Vector3 v: return Vector3.LerpUnclamped(v, (Vector3)b, t);
				case Quaternion q: return Quaternion.LerpUnclamped(q, (Quaternion)b, t);
				default: return Color.LerpUnclamped((Color)a, (Color)b, t);
			}
		}

		// What a speed-based tween's speed is measured in: units, or degrees for rotations.
		internal static float Distance(object a, object b)
		{
			switch (a)
			{
				case float f: return Math.Abs((float)b - f);
				case double d: return (float)Math.Abs((double)b - d);
				case int i: return Math.Abs((int)b - i);
				case Vector3 v: return ((Vector3)b - v).magnitude;
				case Quaternion q:
					Quaternion r = (Quaternion)b;
					return (float)(2 * Math.Acos(Math.Min(1, Math.Abs(q.x * r.x + q.y * r.y + q.z * r.z + q.w * r.w))) * 180 / Math.PI);
				default:
					Color c = (Color)a, e = (Color)b;
					return (float)Math.Sqrt((c.r - e.r) * (c.r - e.r) + (c.g - e.g) * (c.g - e.g) + (c.b - e.b) * (c.b - e.b) + (c.a - e.a) * (c.a - e.a));
			}
		}
	}

	internal static class Eases
	{
		internal static float Apply(EaseType ease, float t)
		{
			switch (ease)
			{
				case EaseType.Linear: return t;
				case EaseType.EaseInQuad: return t * t;
				case EaseType.EaseOutQuad: return -t * (t - 2);
				case EaseType.EaseInOutSine: return (float)(-0.5 * (Math.Cos(Math.PI * t) - 1));
				case EaseType.EaseInExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
				case EaseType.EaseOutBack:
					float s = 1.70158f, u = t - 1;
					return u * u * ((s + 1) * u + s) + 1;
				// Every ease type not named above, whatever it is, gives this out-bounce curve
				// here; HOTween computes each ease type with its own equation.
				default: return Bounce(t);
			}
		}

		static float Bounce(float t)
		{
			if (t < 1 / 2.75f) return 7.5625f * t * t;
			if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}
