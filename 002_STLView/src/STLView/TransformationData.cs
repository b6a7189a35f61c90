namespace STLView
{
    /// <summary>
    /// The transformation of one model as the transformation dialog edits it. Each part counts
    /// only while it is enabled.
    /// </summary>
    internal class TransformationData
    {
        public enum Axis
        {
            X,
            Y,
            Z
        }

        public bool TranslationEnabled { get; set; }
        public bool RotationEnabled { get; set; }
        public bool MirroringEnabled { get; set; }
        public bool ScalingEnabled { get; set; }

        public float TransX { get; set; }
        public float TransY { get; set; }
        public float TransZ { get; set; }

        /// <summary>
        /// In degrees, about the axis (RotX, RotY, RotZ).
        /// </summary>
        public float RotAngle { get; set; }
        public float RotX { get; set; }
        public float RotY { get; set; }
        public float RotZ { get; set; } = 1;

        /// <summary>
        /// Mirrors across the plane normal to MirrorAxis at this coordinate.
        /// </summary>
        public Axis MirrorAxis { get; set; }
        public float MirrorOffset { get; set; }

        public float ScaleFactor { get; set; } = 1;

        public TransformationData Clone()
        {
            return (TransformationData)MemberwiseClone();
        }

        /// <summary>
        /// A point is translated first, then rotated, mirrored and scaled, in the dialog's order.
        /// </summary>
        public Matrix4 GetTransformationMatrix()
        {
            Matrix4 result = new Matrix4();

            if (TranslationEnabled)
            {
                Matrix4 translation = new Matrix4();
                translation.SetTranslation(TransX, TransY, TransZ);
                result = translation * result;
            }
            if (RotationEnabled)
            {
                Matrix4 rotation = new Matrix4();
                rotation.SetRotation(RotAngle, new Vector(RotX, RotY, RotZ).Normalized());
                result = rotation * result;
            }
            if (MirroringEnabled)
            {
                int axis = (int)MirrorAxis;
                Matrix4 mirror = new Matrix4();
                mirror[axis, axis] = -1;
                mirror[axis, 3] = 2 * MirrorOffset;
                result = mirror * result;
            }
            if (ScalingEnabled)
            {
                Matrix4 scale = new Matrix4();
                for (int i = 0; i < 3; i++)
                    scale[i, i] = ScaleFactor;
                result = scale * result;
            }

            return result;
        }
    }
}
