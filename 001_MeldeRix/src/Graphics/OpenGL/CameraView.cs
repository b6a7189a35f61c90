using System;
using OpenTK;

namespace MeldeRix.Graphics.OpenGL
{
    /// <summary>
    /// An orthographic camera. Every method that moves it returns a new view and leaves this one
    /// as it was; only UpdateSize changes the view itself.
    /// </summary>
    public class CameraView
    {
        private const double D2R = Math.PI / 180;

        /// <summary>
        /// The size of the screen in pixels, shared by a view and every view made from it, so a
        /// resize reaches a view that an animation shows later.
        /// </summary>
        private class ScreenSize
        {
            public int Width = 1;
            public int Height = 1;
        }

        private ScreenSize screen = new ScreenSize();

        private Vector3 center = Vector3.Zero;
        private Vector3 viewDir = Vector3.Normalize(new Vector3(1, -1, 1));   // from the centre to the eye
        private Vector3 upDir = Vector3.Normalize(new Vector3(-1, 1, 2));
        private float viewHeight = 400;                                     // scene units from bottom to top
        private Vector3 sceneCenter = Vector3.Zero;
        private float sceneRadius = 200;

        public int Width
        {
            get { return screen.Width; }
        }

        public int Height
        {
            get { return screen.Height; }
        }

        public void UpdateSize(int width, int height)
        {
            screen.Width = Math.Max(width, 1);
            screen.Height = Math.Max(height, 1);
        }

        private float UnitsPerPixel
        {
            get { return viewHeight / Height; }
        }

        private Vector3 RightDir
        {
            get { return Vector3.Cross(upDir, viewDir); }
        }

        public float Left
        {
            get { return -Right; }
        }

        public float Right
        {
            get { return viewHeight * 0.5f * Width / Height; }
        }

        public float Bottom
        {
            get { return -Top; }
        }

        public float Top
        {
            get { return viewHeight * 0.5f; }
        }

        /// <summary>
        /// The depth range encloses a sphere about the origin that holds the scene, its axes and
        /// its checkerboard.
        /// </summary>
        public float Near
        {
            get { return EyeDistance + Vector3.Dot(center, viewDir) - DepthRadius; }
        }

        public float Far
        {
            get { return EyeDistance + Vector3.Dot(center, viewDir) + DepthRadius; }
        }

        private float EyeDistance
        {
            get { return sceneRadius + 1; }
        }

        private float DepthRadius
        {
            get { return 4 * (sceneCenter.Length + sceneRadius) + 1; }
        }

        public Vectorf CameraEye
        {
            get { return ToVectorf(center + viewDir * EyeDistance); }
        }

        public Vectorf CameraCenter
        {
            get { return ToVectorf(center); }
        }

        public Vectorf CameraUpDir
        {
            get { return ToVectorf(upDir); }
        }

        public static Vectorf WorldCenter
        {
            get { return new Vectorf(0, 0, 0); }
        }

        /// <summary>
        /// Centres the box and sizes the view so that the box, as seen from this direction, fills it
        /// with a small margin.
        /// </summary>
        public CameraView FitToScreen(BoundingBoxf box)
        {
            CameraView view = Copy();
            Vector3 low = ToVector3(box.LowerLeft);
            Vector3 high = ToVector3(box.UpperRight);
            view.center = (low + high) * 0.5f;
            view.sceneCenter = view.center;
            view.sceneRadius = Math.Max((high - low).Length * 0.5f, 1e-3f);

            float halfWidth = 0, halfHeight = 0;
            Vector3 right = RightDir;
            for (int corner = 0; corner < 8; corner++)
            {
                Vector3 point = new Vector3((corner & 1) == 0 ? low.X : high.X, (corner & 2) == 0 ? low.Y : high.Y, (corner & 4) == 0 ? low.Z : high.Z);
                Vector3 offset = point - view.center;
                halfWidth = Math.Max(halfWidth, Math.Abs(Vector3.Dot(offset, right)));
                halfHeight = Math.Max(halfHeight, Math.Abs(Vector3.Dot(offset, upDir)));
            }
            view.viewHeight = 2.2f * Math.Max(Math.Max(halfHeight, halfWidth * Height / Width), 1e-3f);
            return view;
        }

        /// <summary>
        /// A factor below 1 zooms in.
        /// </summary>
        public CameraView Zoom(float factor)
        {
            CameraView view = Copy();
            view.viewHeight *= factor;
            return view;
        }

        /// <summary>
        /// Zooms so that the scene point under the screen position stays where it is.
        /// </summary>
        public CameraView ZoomToPosition(float factor, Vector2f screenPosition)
        {
            CameraView view = Zoom(factor);
            Vector3 offset = ScreenOffset(screenPosition);
            view.center = center + offset * (1 - factor);
            return view;
        }

        /// <summary>
        /// Moves the camera by the step in scene units along its right and up directions.
        /// </summary>
        public CameraView PaneLocal(Vector2f step)
        {
            CameraView view = Copy();
            view.center = center + RightDir * step.X + upDir * step.Y;
            return view;
        }

        /// <summary>
        /// Moves the camera so that the scene point under from comes under to.
        /// </summary>
        public CameraView PaneGlobal(Vector2f from, Vector2f to)
        {
            CameraView view = Copy();
            view.center = center - (ScreenOffset(to) - ScreenOffset(from));
            return view;
        }

        /// <summary>
        /// Turns the scene about rotationCenter by degrees: a about the screen's x axis, b about its
        /// y axis and c about the view axis. The camera turns the opposite way.
        /// </summary>
        public CameraView Rotate(Vectorf rotationCenter, float a, float b, float c)
        {
            Quaternion rotation = Quaternion.FromAxisAngle(viewDir, (float)(-c * D2R))
                                  * Quaternion.FromAxisAngle(upDir, (float)(-b * D2R))
                                  * Quaternion.FromAxisAngle(RightDir, (float)(-a * D2R));
            Vector3 pivot = ToVector3(rotationCenter);
            CameraView view = Copy();
            view.center = pivot + Vector3.Transform(center - pivot, rotation);
            view.viewDir = Vector3.Normalize(Vector3.Transform(viewDir, rotation));
            view.upDir = Vector3.Normalize(Vector3.Transform(upDir, rotation));
            return view;
        }

        /// <summary>
        /// Looks along -direction (direction points from the centre to the eye) with up as near to
        /// upDir as the direction allows.
        /// </summary>
        public CameraView SetViewDirUp(Vectorf direction, Vectorf up)
        {
            CameraView view = Copy();
            view.viewDir = Vector3.Normalize(ToVector3(direction));
            Vector3 upVector = ToVector3(up);
            view.upDir = Vector3.Normalize(upVector - view.viewDir * Vector3.Dot(upVector, view.viewDir));
            return view;
        }

        public CameraView RotateCameraUpDir(float angleRad)
        {
            CameraView view = Copy();
            view.upDir = Vector3.Normalize(Vector3.Transform(upDir, Quaternion.FromAxisAngle(viewDir, angleRad)));
            return view;
        }

        /// <summary>
        /// The view a fraction of the way from this one to the other, 0 giving this one.
        /// </summary>
        public CameraView Interpolate(CameraView to, float fraction)
        {
            CameraView view = to.Copy();
            view.center = Vector3.Lerp(center, to.center, fraction);
            view.viewHeight = viewHeight + (to.viewHeight - viewHeight) * fraction;
            view.sceneRadius = Math.Max(sceneRadius, to.sceneRadius);
            Vector3 dir = Vector3.Lerp(viewDir, to.viewDir, fraction);
            Vector3 up = Vector3.Lerp(upDir, to.upDir, fraction);
            if (dir.Length > 1e-3f && Vector3.Cross(up, dir).Length > 1e-3f)
            {
                view.viewDir = Vector3.Normalize(dir);
                view.upDir = Vector3.Normalize(up - view.viewDir * Vector3.Dot(up, view.viewDir));
            }
            return view;
        }

        /// <summary>
        /// Pans by the translation in pixels, zooms by its z and turns by the rotation in degrees
        /// about the camera centre.
        /// </summary>
        public CameraView SpaceMouseInput(Vectorf translation, Vectorf rotation)
        {
            Vector2f middle = new Vector2f(Width * 0.5f, Height * 0.5f);
            CameraView view = PaneGlobal(middle, new Vector2f(middle.X + translation.X, middle.Y - translation.Y))
                .Zoom((float)Math.Exp(translation.Z * 0.01));
            return view.Rotate(view.CameraCenter, rotation.X, rotation.Y, rotation.Z);
        }

        /// <summary>
        /// The scene offset from the camera centre of what shows at a screen position.
        /// </summary>
        private Vector3 ScreenOffset(Vector2f screenPosition)
        {
            return (RightDir * (screenPosition.X - Width * 0.5f) + upDir * (Height * 0.5f - screenPosition.Y)) * UnitsPerPixel;
        }

        private CameraView Copy()
        {
            return (CameraView)MemberwiseClone();
        }

        private static Vector3 ToVector3(Vectorf v)
        {
            return new Vector3(v.X, v.Y, v.Z);
        }

        private static Vectorf ToVectorf(Vector3 v)
        {
            return new Vectorf(v.X, v.Y, v.Z);
        }
    }
}
