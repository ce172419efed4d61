// Engine stand-in (UnityEngine): Bounds, an axis-aligned bounding box (center and extents).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
        public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
        public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.center - bounds.extents);
            Encapsulate(bounds.center + bounds.extents);
        }

        /// <summary>Grows the size (not the extents) by amount on every axis.</summary>
        public void Expand(float amount)
        {
            amount *= 0.5f;
            m_Extents += new Vector3(amount, amount, amount);
        }

        public void Expand(Vector3 amount) { m_Extents += amount * 0.5f; }

        public bool Intersects(Bounds bounds)
        {
            Vector3 aMin = min, aMax = max, bMin = bounds.min, bMax = bounds.max;
            return aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y
                && aMin.z <= bMax.z && aMax.z >= bMin.z;
        }

        /// <summary>True when the point is inside or on the box.</summary>
        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y
                && point.z >= lo.z && point.z <= hi.z;
        }

        /// <summary>Squared distance from the point to the box (0 inside).</summary>
        public float SqrDistance(Vector3 point)
        {
            float sum = 0f;
            for (int i = 0; i < 3; i++)
            {
                float d = Math.Abs(point[i] - m_Center[i]) - m_Extents[i];
                if (d > 0f) sum += d * d;
            }
            return sum;
        }

        public bool IntersectRay(Ray ray)
        {
            float distance;
            return IntersectRay(ray, out distance);
        }

        /// <summary>
        /// Slab test. distance is the distance along the ray where it enters the box; as in Unity it is
        /// negative when the ray starts inside the box.
        /// </summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
            Vector3 o = ray.origin, d = ray.direction;
            for (int i = 0; i < 3; i++)
            {
                double lo = m_Center[i] - m_Extents[i];
                double hi = m_Center[i] + m_Extents[i];
                double di = d[i], oi = o[i];
                if (Math.Abs(di) < 1e-12)
                {
                    if (oi < lo || oi > hi) return false;
                    continue;
                }
                double t0 = (lo - oi) / di, t1 = (hi - oi) / di;
                if (t0 > t1) { double t = t0; t0 = t1; t1 = t; }
                if (t0 > tmin) tmin = t0;
                if (t1 < tmax) tmax = t1;
                if (tmin > tmax || tmax < 0.0) return false;
            }
            if (double.IsNegativeInfinity(tmin)) tmin = 0.0; // only with a zero direction
            distance = (float)tmin;
            return true;
        }

        public static bool operator ==(Bounds lhs, Bounds rhs) { return lhs.center == rhs.center && lhs.extents == rhs.extents; }
        public static bool operator !=(Bounds lhs, Bounds rhs) { return !(lhs == rhs); }

        public override bool Equals(object other)
        {
            if (!(other is Bounds)) return false;
            Bounds b = (Bounds)other;
            return center.Equals(b.center) && extents.Equals(b.extents);
        }

        public override int GetHashCode() { return center.GetHashCode() ^ (extents.GetHashCode() << 2); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents);
        }

        public string ToString(string format)
        {
            return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center.ToString(format), m_Extents.ToString(format));
        }
    }
}
