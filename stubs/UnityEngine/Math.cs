// Stands in for the Unity engine: vectors, Rect, Color, Quaternion, Mathf, SystemLanguage.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero => new Vector2(0f, 0f);

		public static Vector2 one => new Vector2(1f, 1f);

		public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);

		/// <summary>
		/// Exact comparison here, unlike Unity, whose Vector2 equality is approximate in the same
		/// way as Vector3's below.
		/// </summary>
		public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;

		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);

		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

		public override bool Equals(object other) => other is Vector2 v && this == v;

		public override int GetHashCode() => HashCode.Combine(x, y);

		public override string ToString() => $"({x:F2}, {y:F2})";
	}

	[Serializable]
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0f, 0f, 0f);

		public static Vector3 one => new Vector3(1f, 1f, 1f);

		public void Set(float newX, float newY, float newZ)
		{
			x = newX;
			y = newY;
			z = newZ;
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return a + (b - a) * t;
		}

		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

		public static Vector3 operator *(float d, Vector3 a) => a * d;

		// Approximate, as Unity's.
		public static bool operator ==(Vector3 lhs, Vector3 rhs)
		{
			var d = lhs - rhs;
			return d.x * d.x + d.y * d.y + d.z * d.z < 9.99999944E-11f;
		}

		public static bool operator !=(Vector3 lhs, Vector3 rhs) => !(lhs == rhs);

		public override bool Equals(object other) => other is Vector3 v && x == v.x && y == v.y && z == v.z;

		public override int GetHashCode() => HashCode.Combine(x, y, z);

		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	[Serializable]
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public static Quaternion identity => new Quaternion { w = 1f };
	}

	[Serializable]
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains(Vector2 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;

		public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
	}

	[Serializable]
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a = 1f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color black => new Color(0f, 0f, 0f);
	}

	public struct Mathf
	{
		public static int Max(int a, int b) => a > b ? a : b;

		public static float Max(float a, float b) => a > b ? a : b;

		public static int Min(int a, int b) => a < b ? a : b;

		public static float Min(float a, float b) => a < b ? a : b;

		public static int Abs(int value) => Math.Abs(value);

		public static float Abs(float f) => Math.Abs(f);

		public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

		public static float Clamp01(float value) => Clamp(value, 0f, 1f);

		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	}

	public enum SystemLanguage
	{
		Afrikaans = 0,
		Arabic = 1,
		Basque = 2,
		Belarusian = 3,
		Bulgarian = 4,
		Catalan = 5,
		Chinese = 6,
		Czech = 7,
		Danish = 8,
		Dutch = 9,
		English = 10,
		Estonian = 11,
		Faroese = 12,
		Finnish = 13,
		French = 14,
		German = 15,
		Greek = 16,
		Hebrew = 17,
		Hungarian = 18,
		Icelandic = 19,
		Indonesian = 20,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Latvian = 24,
		Lithuanian = 25,
		Norwegian = 26,
		Polish = 27,
		Portuguese = 28,
		Romanian = 29,
		Russian = 30,
		SerboCroatian = 31,
		Slovak = 32,
		Slovenian = 33,
		Spanish = 34,
		Swedish = 35,
		Thai = 36,
		Turkish = 37,
		Ukrainian = 38,
		Vietnamese = 39,
		ChineseSimplified = 40,
		ChineseTraditional = 41,
		Unknown = 42,
	}
}
