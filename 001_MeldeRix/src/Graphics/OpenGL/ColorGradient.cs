using System.Drawing;

namespace MeldeRix.Graphics.OpenGL
{
    public enum ColorGradientType
    {
        Vertical,
        Horizontal,
        Star,
        Diamond
    }

    /// <summary>
    /// The background's two colours and how they run across the view.
    /// </summary>
    public class ColorGradient
    {
        public ColorGradient(ColorGradientType gradientType, Color startColor, Color endColor)
        {
            GradientType = gradientType;
            StartColor = startColor;
            EndColor = endColor;
        }

        public ColorGradientType GradientType { get; set; }
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
    }
}
