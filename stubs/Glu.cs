// Stand-in for OpenTK.Graphics.Glu, which OpenTK 2.0 no longer ships: only the calls that
// MeldeRix makes, each handed on to the system's GLU library (glu32.dll, mapped to libGLU.so.1
// by OpenTK.GLControl.dll.config).
using System;
using System.Runtime.InteropServices;

namespace OpenTK.Graphics
{
    /// <summary>
    /// Gives each GLU call the viewer library makes a P/Invoke binding to the native GLU entry
    /// point, with enum values passed straight through. Project and UnProject convert between
    /// OpenTK Vector3 and GLU's doubles, narrowing the results to float.
    /// </summary>
    public enum QuadricDrawStyle
    {
        Point = 100010,
        Line = 100011,
        Fill = 100012,
        Silhouette = 100013
    }

    public enum QuadricNormal
    {
        Smooth = 100000,
        Flat = 100001,
        None = 100002
    }

    public enum QuadricOrientation
    {
        Outside = 100020,
        Inside = 100021
    }

    public static class Glu
    {
        private const string Library = "glu32.dll";

        [DllImport(Library, EntryPoint = "gluLookAt")]
        public static extern void LookAt(double eyeX, double eyeY, double eyeZ, double centerX, double centerY, double centerZ, double upX, double upY, double upZ);

        [DllImport(Library, EntryPoint = "gluOrtho2D")]
        public static extern void Ortho2D(double left, double right, double bottom, double top);

        [DllImport(Library, EntryPoint = "gluNewQuadric")]
        public static extern IntPtr NewQuadric();

        [DllImport(Library, EntryPoint = "gluDeleteQuadric")]
        public static extern void DeleteQuadric(IntPtr quadric);

        [DllImport(Library, EntryPoint = "gluQuadricDrawStyle")]
        public static extern void QuadricDrawStyle(IntPtr quadric, QuadricDrawStyle draw);

        [DllImport(Library, EntryPoint = "gluQuadricOrientation")]
        public static extern void QuadricOrientation(IntPtr quadric, QuadricOrientation orientation);

        [DllImport(Library, EntryPoint = "gluQuadricNormals")]
        public static extern void QuadricNormal(IntPtr quadric, QuadricNormal normal);

        [DllImport(Library, EntryPoint = "gluSphere")]
        public static extern void Sphere(IntPtr quadric, double radius, int slices, int stacks);

        [DllImport(Library, EntryPoint = "gluCylinder")]
        public static extern void Cylinder(IntPtr quadric, double baseRadius, double topRadius, double height, int slices, int stacks);

        [DllImport(Library)]
        private static extern int gluProject(double objX, double objY, double objZ, double[] model, double[] proj, int[] view, out double winX, out double winY, out double winZ);

        [DllImport(Library)]
        private static extern int gluUnProject(double winX, double winY, double winZ, double[] model, double[] proj, int[] view, out double objX, out double objY, out double objZ);

        public static int Project(Vector3 obj, double[] model, double[] proj, int[] view, out Vector3 win)
        {
            double x, y, z;
            int result = gluProject(obj.X, obj.Y, obj.Z, model, proj, view, out x, out y, out z);
            win = new Vector3((float)x, (float)y, (float)z);
            return result;
        }

        public static int UnProject(Vector3 win, double[] model, double[] proj, int[] view, out Vector3 obj)
        {
            double x, y, z;
            int result = gluUnProject(win.X, win.Y, win.Z, model, proj, view, out x, out y, out z);
            obj = new Vector3((float)x, (float)y, (float)z);
            return result;
        }
    }
}
