// Stand-in for the engine's Matrix4x4: a column-major 4x4 transform matrix (TRS, product, inverse).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
        // Field mRC holds row R, column C.
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        float[,] ToArray()
        {
            return new float[,] { { m00, m01, m02, m03 }, { m10, m11, m12, m13 }, { m20, m21, m22, m23 }, { m30, m31, m32, m33 } };
        }

        static Matrix4x4 FromArray(float[,] a)
        {
            return new Matrix4x4
            {
                m00 = a[0, 0], m01 = a[0, 1], m02 = a[0, 2], m03 = a[0, 3],
                m10 = a[1, 0], m11 = a[1, 1], m12 = a[1, 2], m13 = a[1, 3],
                m20 = a[2, 0], m21 = a[2, 1], m22 = a[2, 2], m23 = a[2, 3],
                m30 = a[3, 0], m31 = a[3, 1], m32 = a[3, 2], m33 = a[3, 3]
            };
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 c0 = q * new Vector3(s.x, 0f, 0f);
            Vector3 c1 = q * new Vector3(0f, s.y, 0f);
            Vector3 c2 = q * new Vector3(0f, 0f, s.z);
            return new Matrix4x4
            {
                m00 = c0.x, m10 = c0.y, m20 = c0.z,
                m01 = c1.x, m11 = c1.y, m21 = c1.z,
                m02 = c2.x, m12 = c2.y, m22 = c2.z,
                m03 = pos.x, m13 = pos.y, m23 = pos.z, m33 = 1f
            };
        }

        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            float[,] a = lhs.ToArray(), b = rhs.ToArray(), r = new float[4, 4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
            return FromArray(r);
        }

        // Gauss-Jordan elimination with partial pivoting; a singular matrix gives the zero matrix.
        public Matrix4x4 inverse
        {
            get
            {
                float[,] a = ToArray(), inv = new float[4, 4];
                for (int i = 0; i < 4; i++)
                    inv[i, i] = 1f;
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int r = c + 1; r < 4; r++)
                        if (Math.Abs(a[r, c]) > Math.Abs(a[p, c]))
                            p = r;
                    if (Math.Abs(a[p, c]) < 1e-12f)
                        return new Matrix4x4();
                    for (int k = 0; k < 4; k++)
                    {
                        float t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t;
                        t = inv[c, k]; inv[c, k] = inv[p, k]; inv[p, k] = t;
                    }
                    float d = a[c, c];
                    for (int k = 0; k < 4; k++)
                    {
                        a[c, k] /= d;
                        inv[c, k] /= d;
                    }
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == c || a[r, c] == 0f)
                            continue;
                        float f = a[r, c];
                        for (int k = 0; k < 4; k++)
                        {
                            a[r, k] -= f * a[c, k];
                            inv[r, k] -= f * inv[c, k];
                        }
                    }
                }
                return FromArray(inv);
            }
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }
    }
}
