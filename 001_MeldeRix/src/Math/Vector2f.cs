namespace MeldeRix
{
    /// <summary>
    /// A position on the screen in pixels, y counted from the top.
    /// </summary>
    public struct Vector2f
    {
        public Vector2f(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X;
        public float Y;

        public static Vector2f operator /(Vector2f v, float divisor)
        {
            return new Vector2f(v.X / divisor, v.Y / divisor);
        }
    }
}
