/*
 * Double-precision counterparts of the point and matrix types: a plain Vector3d triple and a 4x4
 * matrix. The matrix has the same transposed storage, identity start, degree-based axis-angle
 * rotation, translation, transpose and product operators. Its point transform adds the translation
 * column without the m[3,3] scale that the float version applies.
 */
namespace STLView;

using System;

/// <summary>
/// Mutable x, y, z triple; a new one is (0,0,0).
/// </summary>
class Vector3d
{
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
}

class Matrix4d
{
    /// <summary>
    /// Stored as values[column, row]; the indexer swaps its arguments.
    /// </summary>
    private double[,] values = new double[4, 4];

    #region Instance methods

    public Matrix4d()
    {
        for (int i = 0; i < 4; i++)
            values[i, i] = 1;
    }

    public double this[int y, int x]
    {
        get { return values[x, y]; }
        set { values[x, y] = value; }
    }

    /// <summary>
    /// n1, n2 and n3 are the axis components, used as given; only the 3x3 block changes, so a unit
    /// axis is needed for a pure rotation.
    /// </summary>
    public void SetRotation(double angle, double n1, double n2, double n3)
    {
        angle *= DEG2RAD;

        this[0, 0] = Math.Cos(angle) + n1 * n1 * (1 - Math.Cos(angle));
        this[0, 1] = n1 * n2 * (1 - Math.Cos(angle)) - n3 * Math.Sin(angle);
        this[0, 2] = n1 * n3 * (1 - Math.Cos(angle)) + n2 * Math.Sin(angle);

        this[1, 0] = n2 * n1 * (1 - Math.Cos(angle)) + n3 * Math.Sin(angle);
        this[1, 1] = Math.Cos(angle) + n2 * n2 * (1 - Math.Cos(angle));
        this[1, 2] = n2 * n3 * (1 - Math.Cos(angle)) - n1 * Math.Sin(angle);

        this[2, 0] = n3 * n1 * (1 - Math.Cos(angle)) - n2 * Math.Sin(angle);
        this[2, 1] = n3 * n2 * (1 - Math.Cos(angle)) + n1 * Math.Sin(angle);
        this[2, 2] = Math.Cos(angle) + n3 * n3 * (1 - Math.Cos(angle));
    }

    public void SetTranslation(double tx, double ty, double tz)
    {
        this[0, 3] = tx;
        this[1, 3] = ty;
        this[2, 3] = tz;
    }

    /// <summary>
    /// In-place transpose, the same as the float version.
    /// </summary>
    public void Invert()
    {
        for (int i = 0; i < 4; i++)
            for (int j = i + 1; j < 4; j++)
            {
                double swap = this[i, j];
                this[i, j] = this[j, i];
                this[j, i] = swap;
            }
    }

    public Matrix4d Inverted()
    {
        Matrix4d result = new Matrix4d();

        for (int i = 0; i < 4; i++)
            for (int j = 0; j < 4; j++)
                result[j, i] = this[i, j];

        return result;
    }
    #endregion

    #region Operators
    public static Matrix4d operator *(Matrix4d m1, Matrix4d m2)
    {
        Matrix4d result = new Matrix4d();

        for (int i = 0; i < 4; i++)
            for (int j = 0; j < 4; j++)
            {
                double value = 0;
                for (int k = 0; k < 4; k++)
                    value += m1[i, k] * m2[k, j];
                result[i, j] = value;
            }

        return result;
    }

    /// <summary>
    /// Example: translation (1,2,3) maps (0,0,0) to (1,2,3), since the last column is added with
    /// weight 1.
    /// </summary>
    public static Vector3d operator *(Matrix4d m, Vector3d v)
    {
        return new Vector3d
        {
            X = m[0, 0] * v.X + m[0, 1] * v.Y + m[0, 2] * v.Z + m[0, 3] * 1,
            Y = m[1, 0] * v.X + m[1, 1] * v.Y + m[1, 2] * v.Z + m[1, 3] * 1,
            Z = m[2, 0] * v.X + m[2, 1] * v.Y + m[2, 2] * v.Z + m[2, 3] * 1
        };
    }
    #endregion

    private const double DEG2RAD = 0.017453292519943295;
    private const double RAD2DEG = 57.29577951308232;
}
