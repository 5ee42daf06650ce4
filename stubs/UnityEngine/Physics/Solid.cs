// Stand-in geometry for the Physics queries: a world-space box (centre, rotation, half extents) grown by a radius; spheres and capsules have a point or segment core.
using System.Collections.Generic;

namespace UnityEngine
{
    internal struct Solid
    {
        public readonly Vector3 c, h;
        public readonly Quaternion r;
        public readonly float rad;

        public Solid(Vector3 center, Quaternion rotation, Vector3 half, float radius)
        {
            c = center;
            r = rotation;
            h = half;
            rad = radius;
        }

        Vector3[] Units()
        {
            return new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
        }

        Vector3 Local(Vector3 p)
        {
            return new Quaternion(-r.x, -r.y, -r.z, r.w) * (p - c);
        }

        float Project(Vector3 axis)
        {
            var u = Units();
            return h.x * Mathf.Abs(Vector3.Dot(u[0], axis)) + h.y * Mathf.Abs(Vector3.Dot(u[1], axis)) + h.z * Mathf.Abs(Vector3.Dot(u[2], axis));
        }

        public Vector3 Extents()
        {
            var u = Units();
            return new Vector3(rad, rad, rad) + Collider.Abs(u[0] * h.x) + Collider.Abs(u[1] * h.y) + Collider.Abs(u[2] * h.z);
        }

        public Vector3 CoreClosest(Vector3 p)
        {
            var l = Local(p);
            return c + r * new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
        }

        public float Distance(Vector3 p)
        {
            return (p - CoreClosest(p)).magnitude - rad;
        }

        // Smallest distance from the segment a-b; it is convex along the segment, so a ternary search finds it.
        public float Distance(Vector3 a, Vector3 b, out Vector3 nearest)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40 && (b - a).sqrMagnitude > 1e-12f; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (Distance(Vector3.Lerp(a, b, m1)) <= Distance(Vector3.Lerp(a, b, m2)))
                    hi = m2;
                else
                    lo = m1;
            }
            nearest = Vector3.Lerp(a, b, (lo + hi) / 2f);
            return Distance(nearest);
        }

        public bool Near(Solid o)
        {
            var d = Collider.Abs(o.c - c);
            var e = Extents() + o.Extents();
            return d.x <= e.x && d.y <= e.y && d.z <= e.z;
        }

        public bool Overlaps(Solid o)
        {
            if (rad > 0f)
                return o.Distance(c - r * h, c + r * h, out _) <= rad;
            if (o.rad > 0f)
                return o.Overlaps(this);
            var ua = Units();
            var ub = o.Units();
            var axes = new List<Vector3>(ua);
            axes.AddRange(ub);
            foreach (var x in ua)
                foreach (var y in ub)
                    axes.Add(Vector3.Cross(x, y));
            var d = o.c - c;
            foreach (var l in axes)
                if (l.sqrMagnitude > 1e-10f && Mathf.Abs(Vector3.Dot(d, l)) > Project(l) + o.Project(l))
                    return false;
            return true;
        }

        static bool Slab(Vector3 o, Vector3 d, Vector3 e, out float t0, out float t1, out int axis)
        {
            t0 = float.NegativeInfinity;
            t1 = float.PositiveInfinity;
            axis = 0;
            float[] po = { o.x, o.y, o.z }, pd = { d.x, d.y, d.z }, pe = { e.x, e.y, e.z };
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(pd[i]) < 1e-9f)
                {
                    if (Mathf.Abs(po[i]) > pe[i])
                        return false;
                    continue;
                }
                float a = (-pe[i] - po[i]) / pd[i], b = (pe[i] - po[i]) / pd[i];
                if (a > b)
                {
                    var s = a;
                    a = b;
                    b = s;
                }
                if (a > t0)
                {
                    t0 = a;
                    axis = i;
                }
                t1 = Mathf.Min(t1, b);
            }
            return t0 <= t1;
        }

        // Ray from o along unit d: a box is hit exactly by slabs, rounded shapes by stepping their distance; rays starting inside miss.
        public bool Ray(Vector3 o, Vector3 d, float max, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = -d;
            var ld = new Quaternion(-r.x, -r.y, -r.z, r.w) * d;
            if (!Slab(Local(o), ld, h + Vector3.one * rad, out float t0, out float t1, out int axis) || t1 < 0f || t0 > max)
                return false;
            if (rad <= 0f)
            {
                if (t0 < 0f)
                    return false;
                t = t0;
                normal = Units()[axis] * -Mathf.Sign(axis == 0 ? ld.x : axis == 1 ? ld.y : ld.z);
                return true;
            }
            if (Distance(o) <= 0f)
                return false;
            var self = this;
            return March(t0, Mathf.Min(t1, max), s => self.Distance(o + d * s), out t, s => o + d * s, out normal);
        }

        // Sweeps the capsule a-b of the given radius along unit d; a capsule overlapping at the start hits at distance 0 with point zero.
        public bool Sweep(Vector3 a, Vector3 b, float radius, Vector3 d, float max, out float t, out Vector3 point, out Vector3 normal)
        {
            t = 0f;
            point = Vector3.zero;
            normal = -d;
            var pad = Extents() + Vector3.one * (radius + (b - a).magnitude / 2f);
            if (!Slab((a + b) / 2f - c, d, pad, out float t0, out float t1, out _) || t1 < 0f || t0 > max)
                return false;
            if (Distance(a, b, out _) <= radius)
                return true;
            var self = this;
            Vector3 q = a;
            if (!March(t0, Mathf.Min(t1, max), s => self.Distance(a + d * s, b + d * s, out q) - radius, out t, s => q, out var n))
                return false;
            point = CoreClosest(q) + n * rad;
            normal = n;
            return true;
        }

        bool March(float from, float to, System.Func<float, float> gap, out float t, System.Func<float, Vector3> at, out Vector3 normal)
        {
            normal = Vector3.zero;
            t = Mathf.Max(from, 0f);
            // The march reports a miss after 200 steps or once past the far slab distance. A long
            // ray that passes very close to a rounded shape takes tiny steps and can be reported
            // as a miss, whereas Unity tests spheres and capsules exactly.
            for (int i = 0; i < 200 && t <= to; i++)
            {
                float g = gap(t);
                if (g < 1e-4f)
                {
                    var p = at(t);
                    normal = (p - CoreClosest(p)).normalized;
                    return true;
                }
                t += g;
            }
            return false;
        }
    }
}
