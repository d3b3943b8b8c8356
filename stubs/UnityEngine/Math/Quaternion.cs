// Stand-in for the Unity engine's Quaternion, written from the game's calls.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        /// <summary>
        /// This is read-only here, while Unity's eulerAngles also has a setter that rebuilds the
        /// rotation from degrees.
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                double m02 = 2.0 * ((double)x * z + (double)w * y);
                double m22 = 1.0 - 2.0 * ((double)x * x + (double)y * y);
                double m12 = 2.0 * ((double)y * z - (double)w * x);
                double m10 = 2.0 * ((double)x * y + (double)w * z);
                double m11 = 1.0 - 2.0 * ((double)x * x + (double)z * z);
                double cosX = Math.Sqrt(m02 * m02 + m22 * m22);
                double angleX = Math.Atan2(-m12, cosX);
                double angleY;
                double angleZ;
                if (cosX > 1E-06)
                {
                    angleY = Math.Atan2(m02, m22);
                    angleZ = Math.Atan2(m10, m11);
                }
                else
                {
                    double m00 = 1.0 - 2.0 * ((double)y * y + (double)z * z);
                    double m20 = 2.0 * ((double)x * z - (double)w * y);
                    angleY = Math.Atan2(-m20, m00);
                    angleZ = 0.0;
                }
                return new Vector3(WrapDegrees((float)(angleX * 180.0 / Math.PI)), WrapDegrees((float)(angleY * 180.0 / Math.PI)), WrapDegrees((float)(angleZ * 180.0 / Math.PI)));
            }
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            float halfX = x * Mathf.Deg2Rad * 0.5f;
            float halfY = y * Mathf.Deg2Rad * 0.5f;
            float halfZ = z * Mathf.Deg2Rad * 0.5f;
            Quaternion rotationX = new Quaternion((float)Math.Sin(halfX), 0f, 0f, (float)Math.Cos(halfX));
            Quaternion rotationY = new Quaternion(0f, (float)Math.Sin(halfY), 0f, (float)Math.Cos(halfY));
            Quaternion rotationZ = new Quaternion(0f, 0f, (float)Math.Sin(halfZ), (float)Math.Cos(halfZ));
            return rotationY * rotationX * rotationZ;
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = Angle(from, to);
            if (angle == 0f)
            {
                return to;
            }
            return Slerp(from, to, Math.Min(1f, maxDegreesDelta / angle));
        }

        /// <summary>
        /// This is private here, while Unity's Quaternion.Dot is public.
        /// </summary>
        static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        /// <summary>
        /// This is private here, while Unity's Quaternion.Angle is public.
        /// </summary>
        static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
            if (dot > 0.999999f)
            {
                return 0f;
            }
            return (float)Math.Acos(dot) * 2f * Mathf.Rad2Deg;
        }

        /// <summary>
        /// This is private here and t is not clamped, while Unity's public Quaternion.Slerp clamps
        /// t to the range 0 to 1.
        /// </summary>
        static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            float cosTheta = Dot(a, b);
            if (cosTheta < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                cosTheta = -cosTheta;
            }
            float weightA;
            float weightB;
            if (cosTheta > 0.9995f)
            {
                weightA = 1f - t;
                weightB = t;
            }
            else
            {
                double theta = Math.Acos(cosTheta);
                double sinTheta = Math.Sin(theta);
                weightA = (float)(Math.Sin((1f - t) * theta) / sinTheta);
                weightB = (float)(Math.Sin(t * theta) / sinTheta);
            }
            Quaternion result = new Quaternion(
                weightA * a.x + weightB * b.x,
                weightA * a.y + weightB * b.y,
                weightA * a.z + weightB * b.z,
                weightA * a.w + weightB * b.w);
            float length = (float)Math.Sqrt(Dot(result, result));
            if (length > 0f)
            {
                result = new Quaternion(result.x / length, result.y / length, result.z / length, result.w / length);
            }
            return result;
        }

        static float WrapDegrees(float angle)
        {
            angle %= 360f;
            if (angle < 0f)
            {
                angle += 360f;
            }
            if (angle >= 360f || angle == 0f)
            {
                angle = 0f;
            }
            return angle;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x2 = rotation.x * 2f;
            float y2 = rotation.y * 2f;
            float z2 = rotation.z * 2f;
            float xx = rotation.x * x2;
            float yy = rotation.y * y2;
            float zz = rotation.z * z2;
            float xy = rotation.x * y2;
            float xz = rotation.x * z2;
            float yz = rotation.y * z2;
            float wx = rotation.w * x2;
            float wy = rotation.w * y2;
            float wz = rotation.w * z2;
            return new Vector3(
                (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
                (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
                (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
        }

        public static bool operator ==(Quaternion a, Quaternion b)
        {
            return Dot(a, b) > 0.999999f;
        }

        public static bool operator !=(Quaternion a, Quaternion b)
        {
            return !(a == b);
        }

        public bool Equals(Quaternion other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        }

        public override bool Equals(object other)
        {
            return other is Quaternion && Equals((Quaternion)other);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
        }
    }
}
