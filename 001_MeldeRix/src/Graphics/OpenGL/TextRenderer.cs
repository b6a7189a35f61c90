using System;
using System.Drawing;

namespace MeldeRix.Graphics.OpenGL
{
    /// <summary>
    /// Draws labels in the colour set on its font's options.
    /// </summary>
    public class TextRenderer : IDisposable
    {
        public class FontOptions
        {
            public OpenTK.Graphics.Color4 Colour = OpenTK.Graphics.Color4.Black;
        }

        public class TextFont
        {
            public readonly FontOptions Options = new FontOptions();
        }

        private readonly OpenGLText printer;

        public TextRenderer(Font font)
        {
            printer = new OpenGLText(font);
            Font = new TextFont();
        }

        public TextFont Font { get; private set; }

        /// <summary>
        /// Draws the text at (x, y, z) in the font's colour, centred as the flags ask. Bitmap text
        /// always faces the viewer at the font's own size, so size and the rotation are not used.
        /// </summary>
        public void glDrawText3D(float x, float y, float z, float size, float rotX, float rotY, float rotZ,
                                 bool centerHorizontally, bool centerVertically, string text)
        {
            OpenTK.Graphics.OpenGL.GL.Color4(Font.Options.Colour);
            printer.Print(new Vectorf(x, y, z), text, centerHorizontally, centerVertically);
        }

        public void Dispose()
        {
            printer.Dispose();
        }
    }
}
