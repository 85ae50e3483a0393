// Stand-in for the Unity engine (see README.md): vectors, Mathf and Random.
namespace UnityEngine
{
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

        public static Vector2 right => new Vector2(1f, 0f);

        public float sqrMagnitude => x * x + y * y;

        public float magnitude => Mathf.Sqrt(sqrMagnitude);

        public Vector2 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : zero;

        public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;

        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

        public static Vector2 Reflect(Vector2 inDirection, Vector2 inNormal) => inDirection - inNormal * (2f * Dot(inDirection, inNormal));

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);

        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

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
    }

    // Rotations are not modelled.
    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public static class Mathf
    {
        public const float Rad2Deg = 57.29578f;

        public static float Sqrt(float f) => (float)System.Math.Sqrt(f);

        public static float Abs(float f) => System.Math.Abs(f);

        public static float Atan2(float y, float x) => (float)System.Math.Atan2(y, x);

        public static int Max(int a, int b) => System.Math.Max(a, b);

        public static float Max(float a, float b) => System.Math.Max(a, b);

        public static int RoundToInt(float f) => (int)System.Math.Round(f);
    }

    public static class Random
    {
        /// <summary>
        /// Created without a seed, and there is no InitState as Unity's Random offers, so a run's
        /// draws cannot be fixed through this class.
        /// </summary>
        private static readonly System.Random generator = new System.Random();

        // Drawn evenly from the unit disc.
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = generator.NextDouble() * 2d * System.Math.PI, distance = System.Math.Sqrt(generator.NextDouble());
                return new Vector2((float)(distance * System.Math.Cos(angle)), (float)(distance * System.Math.Sin(angle)));
            }
        }
    }
}
