/*
 * A 4x4 single-precision matrix for rotating and translating Vector points. Entries are read and
 * written through an indexer that takes row then column, while the backing array stores them the
 * other way round. A new matrix is the identity. SetRotation fills the 3x3 block and
 * SetTranslation fills the last column, and the operators combine matrices or apply one to a
 * point. Angles are in degrees.
 */
namespace STLView;

using System;

class Matrix4
{
    /// <summary>
    /// Stored as values[column, row]; the indexer swaps its arguments, so always go through it.
    /// </summary>
    private float[,] values = new float[4, 4];

    #region Instance methods

    /// <summary>
    /// Starts as the identity, so any entry left untouched by SetRotation or SetTranslation keeps
    /// its identity value.
    /// </summary>
    public Matrix4()
    {
        for (int i = 0; i < 4; i++)
            values[i, i] = 1;
    }
        
    public float this[int y, int x]
    {
        get { return values[x, y]; }
        set { values[x, y] = value; }
    }

    /// <summary>
    /// Builds the axis-angle rotation in the upper-left 3x3 block and leaves the last row and
    /// column unchanged. The axis is not normalized, and the result is a pure rotation only for a
    /// unit axis. Example: 90 degrees about (0,0,1) gives cos 0 and sin 1, so the rows are
    /// (0,-1,0), (1,0,0), (0,0,1), taking (1,0,0) to (0,1,0).
    /// </summary>
    public void SetRotation(float angle, Vector axis)
    {
        angle *= DEG2RAD;

        float x = axis.X;
        float y = axis.Y;
        float z = axis.Z;

        this[0, 0] = (float)Math.Cos(angle) + x * x * (1 - (float)Math.Cos(angle));
        this[0, 1] = x * y * (1 - (float)Math.Cos(angle)) - z * (float)Math.Sin(angle);
        this[0, 2] = x * z * (1 - (float)Math.Cos(angle)) + y * (float)Math.Sin(angle);

        this[1, 0] = y * x * (1 - (float)Math.Cos(angle)) + z * (float)Math.Sin(angle);
        this[1, 1] = (float)Math.Cos(angle) + y * y * (1 - (float)Math.Cos(angle));
        this[1, 2] = y * z * (1 - (float)Math.Cos(angle)) - x * (float)Math.Sin(angle);

        this[2, 0] = z * x * (1 - (float)Math.Cos(angle)) - y * (float)Math.Sin(angle);
        this[2, 1] = z * y * (1 - (float)Math.Cos(angle)) + x * (float)Math.Sin(angle);
        this[2, 2] = (float)Math.Cos(angle) + z * z * (1 - (float)Math.Cos(angle));
    }

    /// <summary>
    /// Copies only the 3x3 block into a fresh identity, which drops any translation.
    /// </summary>
    public Matrix4 GetRotationMatrix()
    {
        Matrix4 result = new Matrix4();

        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 3; j++)
                result[i, j] = this[i, j];

        return result;
    }

    public void SetTranslation(float tx, float ty, float tz)
    {
        this[0, 3] = tx;
        this[1, 3] = ty;
        this[2, 3] = tz;
    }

    /// <summary>
    /// Full expansion over all 24 permutation terms; the identity gives 1.
    /// </summary>
    public float Determinant
    {
        get
        {
            var a00 = this[0, 0];
            var a01 = this[0, 1];
            var a02 = this[0, 2];
            var a03 = this[0, 3];
            var a10 = this[1, 0];
            var a11 = this[1, 1];
            var a12 = this[1, 2];
            var a13 = this[1, 3];
            var a20 = this[2, 0];
            var a21 = this[2, 1];
            var a22 = this[2, 2];
            var a23 = this[2, 3];
            var a30 = this[3, 0];
            var a31 = this[3, 1];
            var a32 = this[3, 2];
            var a33 = this[3, 3];

            var deter = a03 * a12 * a21 * a30 - a02 * a13 * a21 * a30 - a03 * a11 * a22 * a30 + a01 * a13 * a22 * a30 + a02 * a11 * a23 * a30 - a01 * a12 * a23 * a30 - a03 * a12 * a20 * a31 + a02 * a13 * a20 * a31 + a03 * a10 * a22 * a31 - a00 * a13 * a22 * a31 - a02 * a10 * a23 * a31 + a00 * a12 * a23 * a31 + a03 * a11 * a20 * a32 - a01 * a13 * a20 * a32 - a03 * a10 * a21 * a32 + a00 * a13 * a21 * a32 + a01 * a10 * a23 * a32 - a00 * a11 * a23 * a32 - a02 * a11 * a20 * a33 + a01 * a12 * a20 * a33 + a02 * a10 * a21 * a33 - a00 * a12 * a21 * a33 - a01 * a10 * a22 * a33 + a00 * a11 * a22 * a33;
            return deter;
        }
    }

    /// <summary>
    /// True when every diagonal entry is within 0.001 of 1 and every other entry is within 0.001 of
    /// 0.
    /// </summary>
    public bool IsUnit
    {
        get
        {
            var val = true;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    if (i == j)
                        val &= Math.Abs(this[i, j] - 1) < 0.001f;
                    else
                        val &= Math.Abs(this[i, j]) < 0.001f;
                }
            }

            return val;
        }
    }

    /// <summary>
    /// Swaps each entry above the diagonal with its mirror, transposing in place; for a pure
    /// rotation the transpose equals the inverse.
    /// </summary>
    public void Invert()
    {
        for (int i = 0; i < 4; i++)
            for (int j = i + 1; j < 4; j++)
            {
                float swap = this[i, j];
                this[i, j] = this[j, i];
                this[j, i] = swap;
            }
    }

    /// <summary>
    /// Returns a transposed copy and leaves this matrix unchanged.
    /// </summary>
    public Matrix4 Inverted()
    {
        Matrix4 result = new Matrix4();

        for (int i = 0; i < 4; i++)
            for (int j = 0; j < 4; j++)
                result[j, i] = this[i, j];

        return result;
    }
    #endregion

    #region Operators
    /// <summary>
    /// Row-by-column product; when the result is applied to a point, m2 acts first.
    /// </summary>
    public static Matrix4 operator *(Matrix4 m1, Matrix4 m2)
    {
        Matrix4 result = new Matrix4();

        for (int i = 0; i < 4; i++)
            for (int j = 0; j < 4; j++)
            {
                float value = 0;
                for (int k = 0; k < 4; k++)
                    value += m1[i, k] * m2[k, j];
                result[i, j] = value;
            }

        return result;
    }

    /// <summary>
    /// Multiplies the 3x3 block by v, scales that by m[3,3], then adds the last column as
    /// translation. The rest of the bottom row is ignored and nothing is divided. Example: the
    /// identity with translation (1,2,3) maps (1,1,1) to (2,3,4).
    /// </summary>
    public static Vector operator *(Matrix4 m, Vector v)
    {
        return new Vector
        {
            X = (m[0, 0] * v.X + m[0, 1] * v.Y + m[0, 2] * v.Z) * m[3, 3] + m[0, 3] * 1,
            Y = (m[1, 0] * v.X + m[1, 1] * v.Y + m[1, 2] * v.Z) * m[3, 3] + m[1, 3] * 1,
            Z = (m[2, 0] * v.X + m[2, 1] * v.Y + m[2, 2] * v.Z) * m[3, 3] + m[2, 3] * 1
        };
    }
    #endregion

    /// <summary>
    /// Pi/180, which converts SetRotation's angle from degrees.
    /// </summary>
    private const float DEG2RAD = 0.017453292f;
    private const float RAD2DEG = 57.29578f;
}
