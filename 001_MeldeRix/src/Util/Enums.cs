namespace MeldeRix.Util
{
    /// <summary>
    /// The gestures recognized by this class.
    /// </summary>
    public enum GestureType : int
    {
        /// <summary>
        /// Includes all supported gesture types in this group.
        /// </summary>
        All = 0,

        /// <summary>
        /// Triggers a zoom camera event.
        /// </summary>
        Zoom = 3,

        /// <summary>
        /// Triggers a pan camera event.
        /// </summary>
        Pan = 4,

        /// <summary>
        /// Triggers a rotate camera event.
        /// </summary>
        Rotate = 5,

        /// <summary>
        /// Triggers an orthographic camera view event.
        /// </summary>
        TwoFingerTap = 6,

        /// <summary>
        /// Triggers an isometric camera view event.
        /// </summary>
        PressAndTap = 7
    }

    /// <summary>
    /// The subtypes of the supported gestures.
    /// </summary>
    public enum GestureSubType : int
    {
        /// <summary>
        /// Includes all supported gesture subtypes.
        /// </summary>
        AllSubTypes = 1,

        /// <summary>
        /// Triggers a zoom camera event.
        /// </summary>
        Zoom = 1,

        /// <summary>
        /// Triggers a pan camera event.
        /// </summary>
        Pan = 1,

        /// <summary>
        /// Restrains the panning movement within a vertical line.
        /// </summary>
        PanWithSingleFingerVertically = 2,

        /// <summary>
        /// Restrains the panning movement within a horizontal line.
        /// </summary>
        PanWithSingleFingerHorizontally = 4,

        /// <summary>
        /// An extension of the panning behaviour that allows scrolling on screen cropped areas by finger flicks.
        /// </summary>
        PanWithGutter = 8,

        /// <summary>
        /// Extends the panning with a decelerating inertia behaviour.
        /// </summary>
        PanWithInertia = 16,
        
        /// <summary>
        /// Triggers a rotate camera event.
        /// </summary>
        Rotate = 1,

        /// <summary>
        /// Triggers an orthographic camera view event.
        /// </summary>
        TwoFingerTap = 1,

        /// <summary>
        /// Triggers an isometric camera view event.
        /// </summary>
        PressAndTap = 1
    }
}
