/*
 * Vector with a Count starting at 1; both copy constructors copy coordinates and give any non-null
 * Normal its own new IpoVector instead of sharing it.
 */
namespace STLView
{
    public class IpoVector : Vector
    {
        public int Count { get; set; }

        public IpoVector() : base()
        {
            Count = 1;
        }

        public IpoVector(Vector v): this()
        {
            X = v.X;
            Y = v.Y;
            Z = v.Z;
            if (v.Normal != null)
            {
                Normal = new IpoVector(v.Normal);
            }
        }

        public IpoVector(IpoVector other)
        {
            X = other.X;
            Y = other.Y;
            Z = other.Z;
            if (other.Normal != null)
            {
                Normal = new IpoVector(other.Normal);
            }
            // This overload does not chain to this(), so Count comes from other rather than
            // defaulting to 1.
            Count = other.Count;
        }
    }
}
