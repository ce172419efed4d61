// Engine stand-in (UnityEngine): Quaternion, the real maths of Unity's type (left-handed, Euler order Z-X-Y, degrees).
using System;

namespace UnityEngine
{
    public struct Quaternion
    {
        public const float kEpsilon = 1E-06f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        /// <summary>
        /// Euler angles in degrees (Unity order: z, then x, then y), each in [0, 360).
        /// Computed in double precision and rounded to 0.01 degree so that compositions of exact
        /// quarter turns give exact multiples of 90 (a value that rounds to 360 becomes 0).
        /// </summary>
        public Vector3 eulerAngles
        {
            get { return ToEulerDegrees(this); }
            set { this = Euler(value); }
        }

        public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

        public static Quaternion Inverse(Quaternion rotation) { return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w); }

        /// <summary>Rotation of angle degrees around axis.</summary>
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double ax = axis.x, ay = axis.y, az = axis.z;
            double len = Math.Sqrt(ax * ax + ay * ay + az * az);
            if (len < 1e-12) return identity;
            double half = angle * (Math.PI / 180.0) * 0.5;
            double s = Math.Sin(half) / len;
            return new Quaternion((float)(ax * s), (float)(ay * s), (float)(az * s), (float)Math.Cos(half));
        }

        /// <summary>Rotation by z degrees around z, then x around x, then y around y.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            const double k = Math.PI / 360.0; // degrees to half-angle radians
            double cx = Math.Cos(x * k), sx = Math.Sin(x * k);
            double cy = Math.Cos(y * k), sy = Math.Sin(y * k);
            double cz = Math.Cos(z * k), sz = Math.Sin(z * k);
            // qY * qX * qZ
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        /// <summary>Rotation whose local +z looks along forward and whose local +y is as close to upwards as possible.</summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            double fx = forward.x, fy = forward.y, fz = forward.z;
            double flen = Math.Sqrt(fx * fx + fy * fy + fz * fz);
            if (flen < 1e-5)
                return identity; // Unity logs "Look rotation viewing vector is zero"
            fx /= flen; fy /= flen; fz /= flen;
            // right = up x forward
            double rx = upwards.y * fz - upwards.z * fy;
            double ry = upwards.z * fx - upwards.x * fz;
            double rz = upwards.x * fy - upwards.y * fx;
            double rlen = Math.Sqrt(rx * rx + ry * ry + rz * rz);
            if (rlen < 1e-5)
            {
                // up is parallel to forward (or zero): Unity falls back to FromToRotation(forward axis, forward).
                return FromToRotation(Vector3.forward, new Vector3((float)fx, (float)fy, (float)fz));
            }
            rx /= rlen; ry /= rlen; rz /= rlen;
            // up' = forward x right
            double ux = fy * rz - fz * ry;
            double uy = fz * rx - fx * rz;
            double uz = fx * ry - fy * rx;
            // Columns of the rotation matrix: right, up', forward.
            return FromMatrix(rx, ux, fx, ry, uy, fy, rz, uz, fz);
        }

        public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

        /// <summary>Shortest rotation taking direction fromDirection to direction toDirection.</summary>
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 f = fromDirection.normalized;
            Vector3 t = toDirection.normalized;
            if (f == Vector3.zero || t == Vector3.zero) return identity;
            double dot = (double)f.x * t.x + (double)f.y * t.y + (double)f.z * t.z;
            if (dot < -0.999999)
            {
                Vector3 axis = Vector3.OrthoNormalVectorFast(f);
                return new Quaternion(axis.x, axis.y, axis.z, 0f);
            }
            double cx = (double)f.y * t.z - (double)f.z * t.y;
            double cy = (double)f.z * t.x - (double)f.x * t.z;
            double cz = (double)f.x * t.y - (double)f.y * t.x;
            double qw = 1.0 + dot;
            double n = Math.Sqrt(cx * cx + cy * cy + cz * cz + qw * qw);
            return new Quaternion((float)(cx / n), (float)(cy / n), (float)(cz / n), (float)(qw / n));
        }

        /// <summary>Spherical interpolation along the shortest path; t is clamped to [0, 1].</summary>
        public static Quaternion Slerp(Quaternion from, Quaternion to, float t) { return SlerpUnclampedInternal(from, to, Mathf.Clamp01(t)); }

        /// <summary>Normalised linear interpolation along the shortest path; t is clamped to [0, 1].</summary>
        public static Quaternion Lerp(Quaternion from, Quaternion to, float t)
        {
            double tt = Mathf.Clamp01(t);
            double sign = Dot(from, to) < 0f ? -1.0 : 1.0;
            double rx = from.x + (sign * to.x - from.x) * tt;
            double ry = from.y + (sign * to.y - from.y) * tt;
            double rz = from.z + (sign * to.z - from.z) * tt;
            double rw = from.w + (sign * to.w - from.w) * tt;
            return Normalized(rx, ry, rz, rw);
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = Angle(from, to);
            if (angle == 0f) return to;
            float t = Math.Min(1f, maxDegreesDelta / angle);
            return SlerpUnclampedInternal(from, to, t);
        }

        /// <summary>Angle in degrees between two rotations.</summary>
        public static float Angle(Quaternion a, Quaternion b)
        {
            double dot = Math.Abs((double)a.x * b.x + (double)a.y * b.y + (double)a.z * b.z + (double)a.w * b.w);
            if (dot > 1.0 - kEpsilon) return 0f;
            return (float)(Math.Acos(Math.Min(dot, 1.0)) * 2.0 * (180.0 / Math.PI));
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        /// <summary>Rotates the point (vector) by the rotation.</summary>
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x2 = rotation.x * 2f, y2 = rotation.y * 2f, z2 = rotation.z * 2f;
            float xx = rotation.x * x2, yy = rotation.y * y2, zz = rotation.z * z2;
            float xy = rotation.x * y2, xz = rotation.x * z2, yz = rotation.y * z2;
            float wx = rotation.w * x2, wy = rotation.w * y2, wz = rotation.w * z2;
            Vector3 r;
            r.x = (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z;
            r.y = (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z;
            r.z = (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z;
            return r;
        }

        // Equality, hash and text are those of the four components, as Vector4 has them.
        public override bool Equals(object other)
        {
            return other is Quaternion && AsVector4().Equals(((Quaternion)other).AsVector4());
        }

        public override int GetHashCode() { return AsVector4().GetHashCode(); }

        public override string ToString() { return ToString("F1"); }

        public string ToString(string format) { return AsVector4().ToString(format); }

        Vector4 AsVector4() { return new Vector4(x, y, z, w); }

        // ---- helpers ----

        static Quaternion Normalized(double qx, double qy, double qz, double qw)
        {
            double n = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
            if (n < 1e-12) return identity;
            return new Quaternion((float)(qx / n), (float)(qy / n), (float)(qz / n), (float)(qw / n));
        }

        static Quaternion SlerpUnclampedInternal(Quaternion a, Quaternion b, double t)
        {
            double ax = a.x, ay = a.y, az = a.z, aw = a.w;
            double bx = b.x, by = b.y, bz = b.z, bw = b.w;
            double dot = ax * bx + ay * by + az * bz + aw * bw;
            if (dot < 0) { bx = -bx; by = -by; bz = -bz; bw = -bw; dot = -dot; }
            double wa, wb;
            if (dot > 0.9999)
            {
                wa = 1 - t; wb = t;
            }
            else
            {
                double theta = Math.Acos(dot);
                double sin = Math.Sin(theta);
                wa = Math.Sin((1 - t) * theta) / sin;
                wb = Math.Sin(t * theta) / sin;
            }
            return Normalized(ax * wa + bx * wb, ay * wa + by * wb, az * wa + bz * wb, aw * wa + bw * wb);
        }

        // Quaternion from a rotation matrix given row by row (m[row][col]).
        internal static Quaternion FromMatrix(double m00, double m01, double m02, double m10, double m11, double m12, double m20, double m21, double m22)
        {
            double qx, qy, qz, qw;
            double trace = m00 + m11 + m22;
            if (trace > 0)
            {
                double s = Math.Sqrt(trace + 1.0) * 2; // 4w
                qw = 0.25 * s;
                qx = (m21 - m12) / s;
                qy = (m02 - m20) / s;
                qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2; // 4x
                qw = (m21 - m12) / s;
                qx = 0.25 * s;
                qy = (m01 + m10) / s;
                qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2; // 4y
                qw = (m02 - m20) / s;
                qx = (m01 + m10) / s;
                qy = 0.25 * s;
                qz = (m12 + m21) / s;
            }
            else
            {
                double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2; // 4z
                qw = (m10 - m01) / s;
                qx = (m02 + m20) / s;
                qy = (m12 + m21) / s;
                qz = 0.25 * s;
            }
            return Normalized(qx, qy, qz, qw);
        }

        static double WrapDegrees(double radians)
        {
            double deg = Math.Round(radians * (180.0 / Math.PI) * 100.0) / 100.0;
            deg %= 360.0;
            if (deg < 0) deg += 360.0;
            if (deg >= 360.0) deg -= 360.0;
            return deg + 0.0; // turns -0 into +0
        }

        static Vector3 ToEulerDegrees(Quaternion q)
        {
            double qx = q.x, qy = q.y, qz = q.z, qw = q.w;
            double n = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
            if (n < 1e-12) return Vector3.zero;
            qx /= n; qy /= n; qz /= n; qw /= n;
            // Rotation matrix entries needed for R = Ry * Rx * Rz (Unity's MatrixToEuler, YXZ).
            double m00 = 1 - 2 * (qy * qy + qz * qz);
            double m01 = 2 * (qx * qy - qw * qz);
            double m02 = 2 * (qx * qz + qw * qy);
            double m10 = 2 * (qx * qy + qw * qz);
            double m11 = 1 - 2 * (qx * qx + qz * qz);
            double m12 = 2 * (qy * qz - qw * qx);
            double m22 = 1 - 2 * (qx * qx + qy * qy);
            double ex, ey, ez;
            // Like Unity, |m12| >= 0.999 (pitch within about 2.6 degrees of +-90) counts as gimbal lock:
            // x is snapped to +-90, z to 0 and the remaining turn goes into y.
            if (m12 <= -0.999)
            {
                ex = Math.PI / 2;
                ey = Math.Atan2(m01, m00);
                ez = 0;
            }
            else if (m12 >= 0.999)
            {
                ex = -Math.PI / 2;
                ey = Math.Atan2(-m01, m00);
                ez = 0;
            }
            else
            {
                ex = Math.Asin(-m12);
                ey = Math.Atan2(m02, m22);
                ez = Math.Atan2(m10, m11);
            }
            return new Vector3((float)WrapDegrees(ex), (float)WrapDegrees(ey), (float)WrapDegrees(ez));
        }
    }
}
