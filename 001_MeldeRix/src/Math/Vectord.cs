namespace MeldeRix
{
    /// <summary>
    /// A point or direction in double precision, as a space mouse reports it.
    /// </summary>
    public class Vectord
    {
        public Vectord(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
    }
}
