using System;

namespace MeldeRix
{
    /// <summary>
    /// An axis-aligned box given by two corners.
    /// </summary>
    public class BoundingBoxf
    {
        public BoundingBoxf(Vectorf lowerLeft, Vectorf upperRight)
        {
            LowerLeft = lowerLeft;
            UpperRight = upperRight;
        }

        public Vectorf LowerLeft { get; set; }
        public Vectorf UpperRight { get; set; }

        /// <summary>
        /// The largest side of the box.
        /// </summary>
        public float MaxExtent
        {
            get
            {
                return Math.Max(UpperRight.X - LowerLeft.X, Math.Max(UpperRight.Y - LowerLeft.Y, UpperRight.Z - LowerLeft.Z));
            }
        }

        /// <summary>
        /// Swaps coordinates between the corners so that LowerLeft holds the smaller of each.
        /// </summary>
        public void Sort()
        {
            for (int i = 0; i < 3; i++)
            {
                if (LowerLeft[i] > UpperRight[i])
                {
                    float swap = LowerLeft[i];
                    LowerLeft[i] = UpperRight[i];
                    UpperRight[i] = swap;
                }
            }
        }
    }
}
