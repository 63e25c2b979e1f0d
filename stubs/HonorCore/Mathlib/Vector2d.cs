// Replacement of the HonorCore 2D double vector (outside framework).
using System;

namespace HonorCore.Mathlib
{
    /// <summary>
    /// A 2D vector of doubles (a value type). The battle plane uses x and y; ToVector3 lifts a
    /// point into 3D as (x, height, y).
    /// </summary>
    [Serializable]
    public partial struct Vector2d
    {
        public double x;
        public double y;

        public Vector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2d Zero
        {
            get { return new Vector2d(0, 0); }
        }

        public static Vector2d One
        {
            get { return new Vector2d(1, 1); }
        }

        /// <summary>The unit vector of the same direction; the zero vector stays zero.</summary>
        public Vector2d Normalized
        {
            get
            {
                double len = Math.Sqrt(x * x + y * y);
                if (len == 0)
                {
                    return Zero;
                }
                return new Vector2d(x / len, y / len);
            }
        }

        /// <summary>The opposite vector.</summary>
        public Vector2d Inversed
        {
            get { return new Vector2d(-x, -y); }
        }

        public void Set(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>Moves this vector by v in place.</summary>
        public void Add(Vector2d v)
        {
            x += v.x;
            y += v.y;
        }

        public double Dot(Vector2d v)
        {
            return x * v.x + y * v.y;
        }

        public double Distance(Vector2d v)
        {
            return Math.Sqrt(DistanceSquared(v));
        }

        public double DistanceSquared(Vector2d v)
        {
            double dx = x - v.x;
            double dy = y - v.y;
            return dx * dx + dy * dy;
        }

        /// <summary>The point in 3D space: x stays, the height becomes y, and y becomes z.</summary>
        public Vector3d ToVector3(double height)
        {
            return new Vector3d(x, height, y);
        }

        /// <summary>The point in the engine's 3D space, lifted as ToVector3 does: (x, height, y).</summary>
        public UnityEngine.Vector3 ToVector3U(double height = 0)
        {
            return new UnityEngine.Vector3((float)x, (float)height, (float)y);
        }

        /// <summary>The vector as the engine's 2D vector.</summary>
        public UnityEngine.Vector2 ToVector2U()
        {
            return new UnityEngine.Vector2((float)x, (float)y);
        }

        /// <summary>The point at t along the way from a to b (t is not clamped).</summary>
        public static Vector2d Lerp(Vector2d a, Vector2d b, double t)
        {
            return new Vector2d(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static Vector2d operator +(Vector2d a, Vector2d b)
        {
            return new Vector2d(a.x + b.x, a.y + b.y);
        }

        public static Vector2d operator -(Vector2d a, Vector2d b)
        {
            return new Vector2d(a.x - b.x, a.y - b.y);
        }

        public static Vector2d operator *(Vector2d a, double d)
        {
            return new Vector2d(a.x * d, a.y * d);
        }

        public static Vector2d operator /(Vector2d a, double d)
        {
            return new Vector2d(a.x / d, a.y / d);
        }

        public static bool operator ==(Vector2d a, Vector2d b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Vector2d a, Vector2d b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector2d && this == (Vector2d)obj;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2);
        }

        public override string ToString()
        {
            return "(" + x.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", "
                + y.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")";
        }
    }
}
