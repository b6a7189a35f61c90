using System;

namespace STLView
{
    /// <summary>
    /// A point or direction of a mesh. Equality and hash go by position only, so a dictionary keyed
    /// by vectors merges corners that lie on the same spot.
    /// </summary>
    public class Vector
    {
        public enum Axis
        {
            X,
            Y,
            Z
        }

        /// <summary>
        /// The two vectors of the last Equals call on this thread, so a caller that found a key by
        /// position can reach the stored one.
        /// </summary>
        [ThreadStatic]
        public static Vector LastV1;
        [ThreadStatic]
        public static Vector LastV2;

        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        /// <summary>
        /// A vertex's place in the mesh, or for a normal the number of normals summed into it.
        /// </summary>
        public int Index { get; set; }

        public Vector Normal { get; set; }

        public Vector()
        {
        }

        public Vector(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// The normal is copied too, not shared.
        /// </summary>
        public Vector(Vector other)
        {
            X = other.X;
            Y = other.Y;
            Z = other.Z;
            Index = other.Index;
            if (other.Normal != null)
            {
                Normal = new Vector(other.Normal);
            }
        }

        /// <summary>
        /// 0 is X, 1 is Y and any other index is Z.
        /// </summary>
        public float this[int index]
        {
            get { return index == 0 ? X : (index == 1 ? Y : Z); }
        }

        public float Length
        {
            get { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        /// <summary>
        /// Reads three little-endian floats starting at offset.
        /// </summary>
        public void Load(byte[] bytes, int offset)
        {
            X = BitConverter.ToSingle(bytes, offset);
            Y = BitConverter.ToSingle(bytes, offset + 4);
            Z = BitConverter.ToSingle(bytes, offset + 8);
        }

        public void AddThis(Vector other)
        {
            X += other.X;
            Y += other.Y;
            Z += other.Z;
        }

        public void MultiplyThis(float factor)
        {
            X *= factor;
            Y *= factor;
            Z *= factor;
        }

        /// <summary>
        /// Scales to unit length; a zero vector stays as it is.
        /// </summary>
        public void Normalize()
        {
            float length = Length;
            if (length > 0)
            {
                MultiplyThis(1 / length);
            }
        }

        public Vector Normalized()
        {
            Vector result = new Vector(X, Y, Z);
            result.Normalize();
            return result;
        }

        public bool IsAxis(Axis axis)
        {
            return Equals(new Vector(axis == Axis.X ? 1 : 0, axis == Axis.Y ? 1 : 0, axis == Axis.Z ? 1 : 0));
        }

        public static Vector operator -(Vector a, Vector b)
        {
            return new Vector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public override bool Equals(object obj)
        {
            Vector other = obj as Vector;
            LastV1 = this;
            LastV2 = other;
            return other != null && X == other.X && Y == other.Y && Z == other.Z;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (X.GetHashCode() * 397 ^ Y.GetHashCode()) * 397 ^ Z.GetHashCode();
            }
        }
    }
}
