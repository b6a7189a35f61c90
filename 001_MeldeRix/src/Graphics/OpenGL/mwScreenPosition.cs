namespace MeldeRix.Graphics.OpenGL
{
    /// <summary>
    /// Horizontal and vertical alignment of static image to screen. I.e. specifies where image should be rendered on the screen
    /// </summary>
    internal enum mwScreenPosition : int
    {
        /// <summary>
        /// Values are implicit and sequential from zero, so inserting a member shifts every later
        /// value.
        /// </summary>
        BOTTOM_LEFT = 0,
        BOTTOM_RIGHT,
        BOTTOM_CENTER,
        TOP_LEFT,
        TOP_RIGHT,
        TOP_CENTER,
        ORIGINAL_CENTER,
        FIT_CENTER,
        FILL_CENTER,
        STRECH_CENTER,
        ORIGINAL_TILED
    }
}
