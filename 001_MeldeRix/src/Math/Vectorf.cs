namespace MeldeRix
{
    /// <summary>
    /// A point or direction in single precision. It is a class, so a box's corners can be changed
    /// through their indexer.
    /// </summary>
    public class Vectorf
    {
        public Vectorf(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        /// <summary>
        /// 0 is X, 1 is Y and any other index is Z.
        /// </summary>
        public float this[int index]
        {
            get { return index == 0 ? X : (index == 1 ? Y : Z); }
            set
            {
                if (index == 0) X = value;
                else if (index == 1) Y = value;
                else Z = value;
            }
        }

        /// <summary>
        /// A new vector on every read, so a box built from it may be written into.
        /// </summary>
        public static Vectorf Max
        {
            get { return new Vectorf(float.MaxValue, float.MaxValue, float.MaxValue); }
        }

        public static Vectorf Min
        {
            get { return new Vectorf(float.MinValue, float.MinValue, float.MinValue); }
        }
    }
}
