// A stand-in for the Unity engine: its vector, rotation and random number types.
namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public static Vector3 operator + (Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator * (Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion (float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		/// <summary>
		/// Degrees; as in Unity, z is applied first, then x, then y.
		/// </summary>
		public static Quaternion Euler (Vector3 euler)
		{
			return multiply(multiply(axisAngle(0, 1, 0, euler.y), axisAngle(1, 0, 0, euler.x)), axisAngle(0, 0, 1, euler.z));
		}

		static Quaternion axisAngle (float x, float y, float z, float degrees)
		{
			double half = degrees * System.Math.PI / 360;
			float sin = (float) System.Math.Sin(half);
			return new Quaternion(x * sin, y * sin, z * sin, (float) System.Math.Cos(half));
		}

		static Quaternion multiply (Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			                      a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			                      a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			                      a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion rotation, Vector3 point)
		{
			Quaternion turned = multiply(multiply(rotation, new Quaternion(point.x, point.y, point.z, 0)), new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w));
			return new Vector3(turned.x, turned.y, turned.z);
		}
	}

	public struct Matrix4x4
	{
		public static Matrix4x4 TRS (Vector3 position, Quaternion rotation, Vector3 scale)
		{
			// This stub ignores its arguments and returns a blank matrix, unlike Unity, which
			// builds the translation, rotation and scale matrix.
			return new Matrix4x4();
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect (float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color (float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color cyan { get { return new Color(0, 1, 1, 1); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
	}

	public static class Mathf
	{
		public static float Clamp01 (float value)
		{
			return value < 0 ? 0 : value > 1 ? 1 : value;
		}

		public static int Abs (int value)
		{
			return value < 0 ? -value : value;
		}
	}

	public static class Random
	{
		static System.Random generator = new System.Random();

		public static int seed { set { generator = new System.Random(value); } }

		/// <summary>
		/// The upper bound is excluded.
		/// </summary>
		public static int Range (int min, int max)
		{
			return generator.Next(min, max);
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 point;
				do
				{
					point = new Vector3(next(), next(), next());
				}
				while (point.x * point.x + point.y * point.y + point.z * point.z > 1);
				return point;
			}
		}

		static float next ()
		{
			return (float) generator.NextDouble() * 2 - 1;
		}
	}
}
