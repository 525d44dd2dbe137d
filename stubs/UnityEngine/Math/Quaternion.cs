// Part of the stand-in for Unity's engine: Quaternion, following the algorithms of Unity's native rotation code.
using System.Xml.Serialization;

namespace UnityEngine
{
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        // Degrees, each in about [0, 360) (Unity keeps values down to -0.0001 rad from wrapping).
        [XmlIgnore]
        public Vector3 eulerAngles
        {
            get => ToEulerRad(this) * Mathf.Rad2Deg;
            set => this = FromEulerRad(value * Mathf.Deg2Rad);
        }

        public static Quaternion Euler(float x, float y, float z) => FromEulerRad(new Vector3(x, y, z) * Mathf.Deg2Rad);
        public static Quaternion Euler(Vector3 euler) => FromEulerRad(euler * Mathf.Deg2Rad);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float mag = axis.magnitude;
            if (mag <= 1E-06f) return identity;
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float s = Mathf.Sin(half) / mag;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, Mathf.Cos(half));
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            float fromMag = fromDirection.magnitude, toMag = toDirection.magnitude;
            if (fromMag < 1E-05f || toMag < 1E-05f) return identity;
            return FromMatrix(FromToMatrix(fromDirection / fromMag, toDirection / toMag));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        /// <summary>
        /// Unity's Angle returns 0 when the clamped dot is above 0.999999, but this stub always
        /// takes Acos, so two nearly equal rotations still give a small nonzero angle: a dot of
        /// exactly 0.999999 gives about 0.16 degrees here instead of 0.
        /// </summary>
        public static float Angle(Quaternion a, Quaternion b) =>
            Mathf.Acos(Mathf.Min(Mathf.Abs(Dot(a, b)), 1f)) * 2f * Mathf.Rad2Deg;

        // Component-wise blend along the shorter way, then normalized; t is clamped to [0, 1].
        public static Quaternion Lerp(Quaternion from, Quaternion to, float t) => LerpCore(from, to, Mathf.Clamp01(t));

        public static Quaternion operator *(Quaternion l, Quaternion r) => new Quaternion(
            l.w * r.x + l.x * r.w + l.y * r.z - l.z * r.y,
            l.w * r.y + l.y * r.w + l.z * r.x - l.x * r.z,
            l.w * r.z + l.z * r.w + l.x * r.y - l.y * r.x,
            l.w * r.w - l.x * r.x - l.y * r.y - l.z * r.z);

        public static Vector3 operator *(Quaternion q, Vector3 p)
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
            float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            return new Vector3(
                (1f - (yy + zz)) * p.x + (xy - wz) * p.y + (xz + wy) * p.z,
                (xy + wz) * p.x + (1f - (xx + zz)) * p.y + (yz - wx) * p.z,
                (xz - wy) * p.x + (yz + wx) * p.y + (1f - (xx + yy)) * p.z);
        }

        // Unity: equal when the dot product exceeds 0.999999 (so q and -q are not equal).
        public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

        public override bool Equals(object other) =>
            other is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);

        public override int GetHashCode() =>
            x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);

        public override string ToString() => ToString("F1");

        public string ToString(string format) => UnityFormat.Tuple(format, x, y, z, w);

        static Quaternion LerpCore(Quaternion a, Quaternion b, float t)
        {
            if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            return Normalize(new Quaternion(a.x + t * (b.x - a.x), a.y + t * (b.y - a.y),
                                            a.z + t * (b.z - a.z), a.w + t * (b.w - a.w)));
        }

        static Quaternion Normalize(Quaternion q)
        {
            float mag = Mathf.Sqrt(Dot(q, q));
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        // Unity's order: rotate about Z, then X, then Y (q = qY * qX * qZ).
        static Quaternion FromEulerRad(Vector3 e)
        {
            float sx = Mathf.Sin(e.x * 0.5f), cx = Mathf.Cos(e.x * 0.5f);
            float sy = Mathf.Sin(e.y * 0.5f), cy = Mathf.Cos(e.y * 0.5f);
            float sz = Mathf.Sin(e.z * 0.5f), cz = Mathf.Cos(e.z * 0.5f);
            return new Quaternion(0f, sy, 0f, cy) * new Quaternion(sx, 0f, 0f, cx) * new Quaternion(0f, 0f, sz, cz);
        }

        // Decomposes the rotation matrix for the Z-X-Y order, with Unity's gimbal-lock handling and wrapping.
        static Vector3 ToEulerRad(Quaternion q)
        {
            float[,] m = ToMatrix(q);
            Vector3 v;
            if (m[1, 2] < 0.999f)
            {
                if (m[1, 2] > -0.999f)
                    v = new Vector3(Mathf.Asin(-m[1, 2]), Mathf.Atan2(m[0, 2], m[2, 2]), Mathf.Atan2(m[1, 0], m[1, 1]));
                else
                    v = new Vector3(Mathf.PI * 0.5f, Mathf.Atan2(m[0, 1], m[0, 0]), 0f);
            }
            else
                v = new Vector3(-Mathf.PI * 0.5f, Mathf.Atan2(-m[0, 1], m[0, 0]), 0f);
            for (int i = 0; i < 3; i++)
            {
                if (v[i] < -0.0001f) v[i] += 2f * Mathf.PI;
                else if (v[i] > 2f * Mathf.PI - 0.0001f) v[i] -= 2f * Mathf.PI;
            }
            return v;
        }

        // Rotation matrix, m[row, column].
        static float[,] ToMatrix(Quaternion q)
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
            float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            return new float[3, 3]
            {
                { 1f - (yy + zz), xy - wz, xz + wy },
                { xy + wz, 1f - (xx + zz), yz - wx },
                { xz - wy, yz + wx, 1f - (xx + yy) },
            };
        }

        // Shoemake's matrix-to-quaternion conversion, normalized, as Unity does it.
        static Quaternion FromMatrix(float[,] m)
        {
            float trace = m[0, 0] + m[1, 1] + m[2, 2];
            Quaternion q;
            if (trace > 0f)
            {
                float root = Mathf.Sqrt(trace + 1f);
                float f = 0.5f / root;
                q = new Quaternion((m[2, 1] - m[1, 2]) * f, (m[0, 2] - m[2, 0]) * f, (m[1, 0] - m[0, 1]) * f, 0.5f * root);
            }
            else
            {
                int i = 0;
                if (m[1, 1] > m[0, 0]) i = 1;
                if (m[2, 2] > m[i, i]) i = 2;
                int j = (i + 1) % 3, k = (j + 1) % 3;
                float root = Mathf.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1f);
                float f = 0.5f / root;
                float[] v = new float[3];
                v[i] = 0.5f * root;
                v[j] = (m[j, i] + m[i, j]) * f;
                v[k] = (m[k, i] + m[i, k]) * f;
                q = new Quaternion(v[0], v[1], v[2], (m[k, j] - m[j, k]) * f);
            }
            return Normalize(q);
        }

        // Möller and Hughes' rotation between two unit vectors (the one Unity uses), including the opposite case.
        static float[,] FromToMatrix(Vector3 from, Vector3 to)
        {
            float[,] m = new float[3, 3];
            Vector3 v = Vector3.Cross(from, to);
            float e = Vector3.Dot(from, to);
            if (Mathf.Abs(e) > 1f - 1E-06f)
            {
                Vector3 a = new Vector3(Mathf.Abs(from.x), Mathf.Abs(from.y), Mathf.Abs(from.z));
                Vector3 axis = a.x < a.y ? (a.x < a.z ? Vector3.right : Vector3.forward)
                                         : (a.y < a.z ? Vector3.up : Vector3.forward);
                Vector3 u = axis - from, w = axis - to;
                float c1 = 2f / Vector3.Dot(u, u), c2 = 2f / Vector3.Dot(w, w), c3 = c1 * c2 * Vector3.Dot(u, w);
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                        m[i, j] = -c1 * u[i] * u[j] - c2 * w[i] * w[j] + c3 * w[i] * u[j];
                    m[i, i] += 1f;
                }
                return m;
            }
            float h = 1f / (1f + e);
            float hvx = h * v.x, hvz = h * v.z, hvxy = hvx * v.y, hvxz = hvx * v.z, hvyz = hvz * v.y;
            m[0, 0] = e + hvx * v.x; m[0, 1] = hvxy - v.z;         m[0, 2] = hvxz + v.y;
            m[1, 0] = hvxy + v.z;    m[1, 1] = e + h * v.y * v.y;  m[1, 2] = hvyz - v.x;
            m[2, 0] = hvxz - v.y;    m[2, 1] = hvyz + v.x;         m[2, 2] = e + hvz * v.z;
            return m;
        }
    }
}
