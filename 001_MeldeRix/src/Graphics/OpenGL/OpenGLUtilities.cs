using System;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System.Drawing;
using MeldeRix.Util;

namespace MeldeRix.Graphics.OpenGL
{
    public static class OpenGLUtilities
    {
        /// <summary>
        /// Result of a pick. WinX and WinY are the coordinates as passed in, with y counted from
        /// the top. Error is the scene-space length of a one-pixel diagonal step at the picked
        /// depth.
        /// </summary>
        public class PickingInfo
        {
            /// <summary>
            /// Gets or sets the point coordinate in scene space.
            /// </summary>
            /// <value>Point coordinate in scene space.</value>
            public Vectorf ScenePoint { get; set; }

            public Color Color { get; set; }
            public int Id { get; set; }
            public float Error { get; set; }
            public int WinX { get; set; }
            public int WinY { get; set; }
            public float DepthBufferZ { get; set; }
        }

        /// <summary>
        /// -1 marks "no VBO".
        /// </summary>
        public const int NoVbo = -1;

        /// <summary>
        /// Represents the absence of a valid OpenGL display list.
        /// </summary>
        public const int NoDisplayList = 0;

        /// <summary>
        /// Specifies the maximum of display list IDs that are reserved for special purposes such as picking.
        /// </summary>
        public const int MaxReservedId = 1000;

        /// <summary>
        /// Specifies the first of display list IDs that may be used freely.
        /// </summary>
        public const int FirstUnreservedId = MaxReservedId + 1;


        /// <summary>
        /// Picks a point, searching the neighbourhood of the given window position.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="delta"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="pickingInfo">May be Null</param>
        /// <returns></returns>
        public static bool PickPoint(int x, int y, int delta, int width, int height, out PickingInfo pickingInfo)
            {
            // Probes rings around (x, y) of radius 0 up to delta - 1 and returns at the first hit.
            // A delta of 0 probes nothing and returns false. Probes outside width by height are
            // skipped.
            pickingInfo = null;
            for (int circle = 0; (circle != delta) && (pickingInfo == null); circle++)
            {
                for (int k = 0; k != 8; k++)
                {
                    int xx = x;
                    int yy = y;
                    switch (k)
                    {
                        case 0:
                            xx -= circle;
                            yy -= circle;
                            break;
                        case 1:
                            xx -= circle;
                            yy += circle;
                            break;
                        case 2:
                            xx += circle;
                            yy -= circle;
                            break;
                        case 3:
                            xx += circle;
                            yy += circle;
                            break;
                        case 4:
                            xx += circle;
                            break;
                        case 5:
                            xx -= circle;
                            break;
                        case 6:
                            yy += circle;
                            break;
                        case 7:
                            yy -= circle;
                            break;
                    }
                    if (xx >= 0 && yy >= 0 && xx < width && yy < height)
                    {
                        if (PickPoint(xx, yy, out pickingInfo))
                        {
                            return true;
                        }
                        // At radius 0 every offset is zero, so one probe is enough.
                        if (circle == 0)
                        {
                            break;
                        }
                    }
                }
                if (pickingInfo != null)
                {
                    break;
                }
            }
            // Nothing was hit, and pickingInfo stays null.
            return false;
        }

        public static Color IdToColor(int id)
        {
            byte red, green, blue;
            IdToColor(id, out red, out green, out blue);
            return Color.FromArgb(red, green, blue);
        }

        public static void IdToColor(int id, out byte redByte, out byte greenByte, out byte blueByte)
        {
            // The id is packed into the 24 bits of RGB, and higher bits are dropped. For example,
            // 70000 = 0x011170 gives red 1, green 17, blue 112.
            redByte = (byte)(id >> 16);
            greenByte = (byte)(id >> 8);
            blueByte = (byte)id;
        }

        public static void ColorToId(out int id, byte redByte, byte greenByte, byte blueByte)
        {
            // The result lies in 0 to 16777215, so negative ids and ids wider than 24 bits do not
            // survive a round trip through IdToColor.
            id = (redByte << 16) | (greenByte << 8) | (blueByte & 255);
        }

        public static int ColorToId(Color color)
        {
            int id;
            ColorToId(out id, color.R, color.G, color.B);
            return id;
        }

        /// <summary>
        /// Get model point position by window position before call ReDraw(buffering = false)
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="pickingInfo"></param>
        /// <returns></returns>
        public static bool PickPoint(int x, int y, out PickingInfo pickingInfo)
        {
            // Depth, colour, matrices and viewport all come from the current GL state. They must
            // still be the ones used to draw the image being picked.
            pickingInfo = null;
            int[] viewport = new int[4];

            GL.GetInteger(GetPName.Viewport, viewport);

            float winX = x;
            // OpenGL counts rows from the bottom. With a viewport 600 high, y = 0 becomes row 599.
            float winY = (float)viewport[3] - (float)y - 1;
            float winZ = 0.0f;
            GL.ReadPixels(
                (int)winX, (int)winY, 1, 1,
                OpenTK.Graphics.OpenGL.PixelFormat.DepthComponent,
                PixelType.Float,
                ref winZ);

            // If z = 1.0f the mouse cursor is over the background
            if (winZ == 1f)
            {
                return false;
            }

            double[] modelview = new double[16];
            double[] projection = new double[16];
            GL.GetDouble(GetPName.ModelviewMatrix, modelview);
            GL.GetDouble(GetPName.ProjectionMatrix, projection);

            Vector3 point3d = new Vector3(winX, winY, winZ);
            Vector3 scenePoint;
            Glu.UnProject(point3d, modelview, projection, viewport, out scenePoint);

            //We try to calculate the tolerance
            Vector3 winDelta = new Vector3(winX + 1, winY + 1, winZ);
            // Unprojecting a point one pixel right and up at the same depth gives one pixel's size
            // in scene units, stored as Error.
            Vector3 sceneDelta;
            Glu.UnProject(winDelta, modelview, projection, viewport, out sceneDelta);

            float r = 0, g = 0, b = 0;
            // Each channel is read as a float in 0 to 1, scaled by 255 and rounded, rebuilding the
            // byte colour and from it the id.
            GL.ReadPixels(
                (int)winX, (int)winY, 1, 1,
                OpenTK.Graphics.OpenGL.PixelFormat.Red,
                PixelType.Float,
                ref r);

            GL.ReadPixels(
                (int)winX, (int)winY, 1, 1,
                OpenTK.Graphics.OpenGL.PixelFormat.Green,
                PixelType.Float,
                ref g);

            GL.ReadPixels(
                (int)winX, (int)winY, 1, 1,
                OpenTK.Graphics.OpenGL.PixelFormat.Blue,
                PixelType.Float,
                ref b);

            byte redByte = (byte)Math.Round(r * 255);
            byte greenByte = (byte)Math.Round(g * 255);
            byte blueByte = (byte)Math.Round(b * 255);

            int id;
            ColorToId(out id, redByte, greenByte, blueByte);

            // DepthBufferZ holds the depth read from the buffer, in 0 to 1.
            pickingInfo = new PickingInfo()
                {
                    ScenePoint = new Vectorf(scenePoint.X, scenePoint.Y, scenePoint.Z),
                    Color = Color.FromArgb(redByte, greenByte, blueByte),
                    Id = id,
                    Error = (sceneDelta - scenePoint).Length,
                    WinX = x,
                    WinY = y,
                    DepthBufferZ = point3d.Z
                };
            return true;
        }
        /// <summary>
        /// Convert 3d object coordinate into 2d coordinate
        /// </summary>
        /// <param name="coord3d"></param>
        /// <returns></returns>
        public static Vector2f Point3dToPoint2d(Vectorf coord3d)
        {
            int[] viewport = new int[4];
            GL.GetInteger(GetPName.Viewport, viewport);
            double[] modelview = new double[16];
            double[] projection = new double[16];
            GL.GetDouble(GetPName.ModelviewMatrix, modelview);
            GL.GetDouble(GetPName.ProjectionMatrix, projection);
            Vector3 pos3d = new Vector3(coord3d.X, coord3d.Y, coord3d.Z);
            Vector3 pos2d;
            Glu.Project(pos3d, modelview, projection, viewport, out pos2d);
            // The result has y counted from the top of the viewport and drops depth. Project below
            // keeps OpenGL's bottom origin and the depth.
            return new Vector2f(pos2d.X, viewport[3] - pos2d.Y);
        }

        /// <summary>
        /// Convert object coordinate into screen coordinate
        /// NOTE: No mirroring factor applied
        /// </summary>
        /// <param name="coord3d">Coordinate of the object being project</param>
        /// <returns></returns>
        public static Vectorf Project(Vectorf coord3d)
        {
            int[] viewport = new int[4];
            GL.GetInteger(GetPName.Viewport, viewport);
            double[] modelview = new double[16];
            double[] projection = new double[16];
            GL.GetDouble(GetPName.ModelviewMatrix, modelview);
            GL.GetDouble(GetPName.ProjectionMatrix, projection);
            Vector3 pos3d = new Vector3(coord3d.X, coord3d.Y, coord3d.Z);
            Vector3 pos2d;
            Glu.Project(pos3d, modelview, projection, viewport, out pos2d);
            // Z is window depth: 0 at the near plane and 1 at the far plane under the default
            // depth range.
            return new Vectorf(pos2d.X, pos2d.Y, pos2d.Z);
        }

        /// <summary>
        /// Unproject screen coordinate into object coordinate
        /// NOTE: No mirroring factor applied
        /// </summary>
        /// <param name="coord3d">Coordinate of the screen being unprojected</param>
        /// <returns></returns>
        public static Vectorf Unproject(Vectorf coord3d)
        {
            int[] viewport = new int[4];
            GL.GetInteger(GetPName.Viewport, viewport);
            double[] modelview = new double[16];
            double[] projection = new double[16];
            GL.GetDouble(GetPName.ModelviewMatrix, modelview);
            GL.GetDouble(GetPName.ProjectionMatrix, projection);
            Vector3 pos3d = new Vector3(coord3d.X, coord3d.Y, coord3d.Z);
            Vector3 pos2d;
            // Input y counts from the bottom and z is a depth value. The result depends on the
            // current matrices and viewport.
            Glu.UnProject(pos3d, modelview, projection, viewport, out pos2d);
            return new Vectorf(pos2d.X, pos2d.Y, pos2d.Z);
        }
        /// <summary>
        /// Get model point position by x, y window position and depth buffer value
        /// </summary>
        /// <param name="winX"></param>
        /// <param name="winY"></param>
        /// <param name="depthBufferZ">Depth buffer value in a coordinate system in which y=0 is the TOP</param>
        /// <returns></returns>
        public static Vectorf Point2dToPoint3d(int winX, int winY, float depthBufferZ)
        {
            int[] viewport = new int[4];
            GL.GetInteger(GetPName.Viewport, viewport);
            float scenePointX = winX;
            // winY counts from the top and is flipped to OpenGL's bottom origin.
            float scenePointY = (float)viewport[3] - (float)winY;
            double[] modelview = new double[16];
            double[] projection = new double[16];
            GL.GetDouble(GetPName.ModelviewMatrix, modelview);
            GL.GetDouble(GetPName.ProjectionMatrix, projection);
            Vector3 point3d = new Vector3(scenePointX, scenePointY, depthBufferZ);
            Vector3 scenePoint;
            Glu.UnProject(point3d, modelview, projection, viewport, out scenePoint);
            return new Vectorf(scenePoint.X, scenePoint.Y, scenePoint.Z);
        }
    }
}
