using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using OpenTK.Graphics.OpenGL;

namespace MeldeRix.Graphics.OpenGL
{
    /// <summary>
    /// Prints text at a scene position in the current GL colour. Each string is drawn once with
    /// GDI+ into a one-bit mask and then put on the screen with glBitmap.
    /// </summary>
    public class OpenGLText : IDisposable
    {
        private class Mask
        {
            public int Width;
            public int Height;
            public byte[] Bits;
        }

        private readonly Font font;
        private readonly Dictionary<string, Mask> masks = new Dictionary<string, Mask>();

        public OpenGLText() : this(new Font("Arial", 9.0f))
        {
        }

        public OpenGLText(Font font)
        {
            this.font = font;
        }

        public void Print(Vectorf pos, string text)
        {
            Print(pos, text, false, false);
        }

        /// <summary>
        /// The raster position takes the current colour, so the text shows in it. The centring flags
        /// put the middle of the text, rather than its lower left corner, at the position.
        /// </summary>
        internal void Print(Vectorf pos, string text, bool centerHorizontally, bool centerVertically)
        {
            Mask mask;
            if (!masks.TryGetValue(text, out mask))
            {
                mask = CreateMask(text);
                masks[text] = mask;
            }

            GL.PushClientAttrib(ClientAttribMask.ClientPixelStoreBit);
            GL.PixelStore(PixelStoreParameter.UnpackAlignment, 1);
            GL.RasterPos3(pos.X, pos.Y, pos.Z);
            GL.Bitmap(mask.Width, mask.Height, centerHorizontally ? mask.Width / 2 : 0, centerVertically ? mask.Height / 2 : 0,
                      0, 0, mask.Bits);
            GL.PopClientAttrib();
        }

        private Mask CreateMask(string text)
        {
            Size size;
            using (Bitmap measure = new Bitmap(1, 1))
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(measure))
            {
                size = Size.Ceiling(graphics.MeasureString(text, font));
            }
            Mask mask = new Mask { Width = Math.Max(size.Width, 1), Height = Math.Max(size.Height, 1) };
            int stride = (mask.Width + 7) / 8;
            mask.Bits = new byte[stride * mask.Height];

            using (Bitmap bitmap = new Bitmap(mask.Width, mask.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.Black);
                    graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                    graphics.DrawString(text, font, Brushes.White, 0, 0);
                }
                for (int y = 0; y < mask.Height; y++)
                {
                    // glBitmap rows run from the bottom up, the most significant bit leftmost.
                    int row = (mask.Height - 1 - y) * stride;
                    for (int x = 0; x < mask.Width; x++)
                    {
                        if (bitmap.GetPixel(x, y).G > 127)
                        {
                            mask.Bits[row + x / 8] |= (byte)(0x80 >> (x % 8));
                        }
                    }
                }
            }
            return mask;
        }

        public void Dispose()
        {
            masks.Clear();
            font.Dispose();
        }
    }
}
