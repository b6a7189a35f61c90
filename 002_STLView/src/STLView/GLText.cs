/*
 * Draws ASCII text in an OpenGL scene using bitmap-font display lists. The static constructor runs
 * once, on first use of GLText, and compiles one display list for each character code from 32 to
 * 127 from a GDI font. Print then replays the lists for a string's bytes at a raster position.
 * Because GL.GenLists is a GL call, an OpenGL context must be current when GLText is first
 * touched.
 */
namespace STLView;

using System;
using OpenTK.Graphics.OpenGL;
using System.Runtime.InteropServices;
using System.Text;
using OpenTK;
using System.Drawing;
using System.Drawing.Imaging;

internal class GLText
{

    public static void Print(Vector pos, Color color, string text)
    {
        // The GL.GetError calls here read the error flag and throw the result away; nothing is
        // ever checked.
        GL.GetError();

        GL.Color3(color);

        GL.GetError();

        GL.RasterPos3(pos.X, pos.Y, pos.Z);

        GL.GetError();

        // Saving ListBit lets PopAttrib put back whatever list base was active before.
        GL.PushAttrib(AttribMask.ListBit);

        GL.GetError();

        // Offsetting by 32 maps a character code straight to its list: 'A' (65) calls baseList -
        // 32 + 65 = baseList + 33, which is the list built for code 65.
        GL.ListBase(baseList - 32);

        GL.GetError();

        // Encoding.ASCII turns non-ASCII characters into '?', so every byte falls inside the
        // compiled range.
        byte[] lists = Encoding.ASCII.GetBytes(text);
        GL.CallLists(lists.Length, ListNameType.UnsignedByte, lists);

        GL.GetError();

        GL.PopAttrib();

        GL.GetError();
        GL.RasterPos3(0, 0, 0);
        GL.GetError();
    }

    /// <summary>
    /// First of 96 consecutive display lists, one for each code from 32 to 127.
    /// </summary>
    private static uint baseList;

    static GLText()
    {
        BuildFont();
    }

    /// <summary>
    /// Selects the font into the screen device context and has wglUseFontBitmapsA compile glyphs 32
    /// to 127 into the reserved lists. It then restores the old font and frees the DC, the HFONT
    /// from ToHfont and the Font itself.
    /// </summary>
    private static void BuildFont()
    {
        var font = new Font("Lucida Console", 8.5f, FontStyle.Regular);

        var hdc = GetDC(IntPtr.Zero);
        var hFont = font.ToHfont();

        Marshal.GetLastWin32Error();

        baseList = (uint)GL.GenLists(96);

        Marshal.GetLastWin32Error();

        var oldFont = SelectObject(hdc, hFont);

        Marshal.GetLastWin32Error();

        wglUseFontBitmapsA(hdc, 32, 96, baseList);

        Marshal.GetLastWin32Error();

        SelectObject(hdc, oldFont);
        ReleaseDC(IntPtr.Zero, hdc);

        Marshal.GetLastWin32Error();

        DeleteObject(hFont);

        Marshal.GetLastWin32Error();

        font.Dispose();

        Marshal.GetLastWin32Error();
    }

    [DllImport("user32.dll")]
    private static extern IntPtr GetDC(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

    [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
    private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

    [DllImport("gdi32.dll")]
    private static extern bool DeleteObject(IntPtr hObject);

    [DllImport("opengl32.dll")]
    private static extern bool wglUseFontBitmapsA(IntPtr hdc, uint first, uint count, uint listBase);
}
