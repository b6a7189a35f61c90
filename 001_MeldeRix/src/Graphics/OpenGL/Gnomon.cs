/*
 * Draws a small orientation cross in a corner of the view: blue, green and red arrows with a black
 * sphere where they meet and X, Y and Z labels. ShowCross creates the text renderer and the GLU
 * quadric on first use and sets up a corner-anchored orthographic projection. It then applies only
 * the rotational parts of the focus and WCS matrices and calls DrawCross, which builds each arrow
 * with DrawCoordinateSysemArrow on the shared quadric. Every matrix and attribute pushed is popped
 * again. Cleanup releases both resources, and the next ShowCross recreates them.
 */
using System;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK;
using MeldeRix.Util;
using System.Drawing;

namespace MeldeRix.Graphics.OpenGL
{
    public class Gnomon : IDisposable
    {
        #region Members
        private const bool m_screenShootingRenderMode = false;
        /// <summary>
        /// Picks the corner in ShowCross; a value outside its five cases makes ShowCross throw
        /// InvalidOperationException.
        /// </summary>
        mwScreenPosition m_crossPosition;

        //Text displaying for the coordinate system
        TextRenderer text = null;

        //quadratic for the cones of the coordinate system
        private IntPtr m_quadratic = IntPtr.Zero;
        #endregion

        #region IDisposable implementation
        /// <summary>
        /// The finalizer passes false, so it releases nothing; only an explicit Dispose() frees the
        /// quadric and text renderer.
        /// </summary>
        ~ Gnomon()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the object
        /// and optionally releases the managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                Cleanup();
            }
        }
        #endregion

        /// <summary>
        /// Each handle is reset after release, so a second call does nothing.
        /// </summary>
        public void Cleanup()
        {
            if (!m_quadratic.Equals(IntPtr.Zero))
            {
                Glu.DeleteQuadric(m_quadratic);
                m_quadratic = IntPtr.Zero;
            }
            if (text != null)
            {
                text.Dispose();
                text = null;
            }
        }



        /// <summary>
        /// draw cross in a corner of the view, showing the coordinate system of view
        /// </summary>
        /// <param name="currentView"></param>
        public void ShowCross(CameraView currentView, ref Matrix4 focusMatrix, ref Matrix4 wcsMatrix)
        {
            if (text == null)
            {
                text = new TextRenderer(new Font("Arial", 20));
            }

            // create quadratic if it does not exists
            if (m_quadratic.Equals(IntPtr.Zero))
            {
                // Inside orientation makes the generated normals point into the cylinders and
                // sphere; smooth normals are computed per vertex.
                m_quadratic = Glu.NewQuadric();
                Glu.QuadricDrawStyle(m_quadratic, QuadricDrawStyle.Fill);
                Glu.QuadricOrientation(m_quadratic, QuadricOrientation.Inside);
                Glu.QuadricNormal(m_quadratic, QuadricNormal.Smooth);
            }

            // Depth range belongs to the viewport attribute group, so the PopAttrib at the end
            // also undoes the DepthRange below.
            GL.PushAttrib(AttribMask.ViewportBit);

            GL.DepthRange(0.0, 0.5); /* display in front of everything */

            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();	  /* push the projection matrix */
            GL.LoadIdentity();

            int viewOffsetX = 0, viewOffsetY = 0;
            float scaleX = 1.0f, scaleY = 1.0f;
            // With an 800 pixel wide view, BOTTOM_RIGHT gives viewOffsetX 700 and BOTTOM_CENTER
            // gives 800 / 2 - 38 = 362.
            switch (m_crossPosition)
            {
                case mwScreenPosition.BOTTOM_LEFT:
                    viewOffsetX =  0;
                    viewOffsetY =  0;
                    break;
                case mwScreenPosition.BOTTOM_RIGHT:
                    viewOffsetX =  currentView.Width - 100;
                    viewOffsetY =  0;
                    break;
                case mwScreenPosition.BOTTOM_CENTER:
                    viewOffsetX = currentView.Width / 2 - 38;
                    viewOffsetY = 0;
                    break;
                case mwScreenPosition.TOP_LEFT:
                    viewOffsetX =  0;
                    viewOffsetY =  currentView.Height - 100;
                    break;
                case mwScreenPosition.TOP_RIGHT:
                    viewOffsetX =  currentView.Width - 100;
                    viewOffsetY =  currentView.Height - 100;
                    break;

                default:
                    throw new InvalidOperationException("Unknown cross position setting!");
            }

            // Left exceeds right and bottom exceeds top, so both axes are mirrored. For
            // BOTTOM_LEFT in an 800×600 view: left 80, right -800, bottom 80, top -600, which puts
            // the origin 80 units in from the left and bottom edges.
            GL.Ortho(80 * scaleX + viewOffsetX, viewOffsetX - currentView.Width, 80 * scaleY + viewOffsetY, viewOffsetY - currentView.Height, 1.0E+7f, -1.0E+7f);
            GL.MatrixMode(MatrixMode.Modelview); /*switch back to modelview matrix for rotation*/
            GL.PushMatrix();

            float x = currentView.CameraCenter.X, y = currentView.CameraCenter.Y, z = currentView.CameraCenter.Z;
            GL.Translate(x, y, z);
            // The translation row is zeroed so that only rotation and scale are multiplied in. The
            // caller's values are restored right after, because the matrix is passed by ref.
            x = focusMatrix.M41;    y = focusMatrix.M42;    z = focusMatrix.M43;
            focusMatrix.M41 = 0.0f;    focusMatrix.M42 = 0.0f;    focusMatrix.M43 = 0.0f;

            GL.MultMatrix(ref focusMatrix);
            focusMatrix.M41 = x;    focusMatrix.M42 = y;    focusMatrix.M43 = z;

            x = wcsMatrix.M41;    y = wcsMatrix.M42;    z = wcsMatrix.M43;
            wcsMatrix.M41 = 0.0f;    wcsMatrix.M42 = 0.0f;    wcsMatrix.M43 = 0.0f;

            GL.MultMatrix(ref wcsMatrix);
            wcsMatrix.M41 = x;    wcsMatrix.M42 = y;    wcsMatrix.M43 = z;

            DrawCross(currentView);

            // Pops modelview, then projection, and leaves Modelview as the current matrix mode for
            // the caller.
            GL.PopMatrix();

            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();

            GL.MatrixMode(MatrixMode.Modelview);
            GL.PopAttrib();
        }

        /// <summary>
        /// draw three-colored arrows
        /// </summary>
        private void DrawCross(CameraView currentView)
        {
            // Saving all attribute bits restores the current colour, colour material, lighting and
            // depth test that the drawing below changes.
            GL.PushAttrib(AttribMask.AllAttribBits);
            GL.Enable(EnableCap.ColorMaterial);

            float scale;
            scale = 1.0f;
            GL.PushMatrix();

            // Rotations accumulate because there is no push between arrows. The shaft points along
            // +z, so blue ends on -z. Adding 90° about x turns the green one to -y. Adding 90°
            // about y turns the red one to -x.
            GL.Color3(0.0f, 0.0f, 1.0f);
            GL.Rotate(180.0f, 0.0f, 1.0f, 0.0f);
            GL.Scale(scale, scale, scale);
            DrawCoordinateSysemArrow();

            GL.Color3(0.0f, 1.0f, 0.0f);
            GL.Rotate(-90.0f, -1.0f, 0.0f, 0.0f);
            DrawCoordinateSysemArrow();

            GL.Color3(1.0f, 0.0f, 0.0f);
            GL.Rotate(90.0f, 0.0f, 1.0f, 0.0f);
            DrawCoordinateSysemArrow();
            GL.PopMatrix();

            /* draw black sphere at 0,0,0 */
            GL.PushMatrix();
            GL.Color3(0.0f, 0.0f, 0.0f);

            // Radius 5 covers the joint where the three radius-3 shafts meet.
            Glu.Sphere(m_quadratic, (double)(5.0f * scale), 10, 10);

            GL.PopMatrix();

            /* draw text */
            GL.Disable(EnableCap.ColorMaterial);
            // Lighting and depth testing are switched off so the labels stay visible over the
            // arrows.
            GL.Disable(EnableCap.Lighting);
            GL.Disable(EnableCap.DepthTest);
            // The colour is set again before each label, because each draw uses the font's current
            // colour.
            text.Font.Options.Colour.R = 0.9f;
            text.Font.Options.Colour.G = 0.1f;
            text.Font.Options.Colour.B = 0.1f;
            text.Font.Options.Colour.A = 1.0f;
            // Each label sits 75 units along its arrow's negative axis, 10 beyond the 65-unit tip,
            // at size 20 × scale.
            text.glDrawText3D(0.0f - 75.0f * scale, 0.0f + 5.0f * scale, 0.0f, 20 * scale, 0.0f, 0.0f, 0.0f, true, true, "X");
            text.Font.Options.Colour.R = 0.1f;
            text.Font.Options.Colour.G = 0.9f;
            text.Font.Options.Colour.B = 0.1f;
            text.Font.Options.Colour.A = 1.0f;
            text.glDrawText3D(0.0f + 5.0f * scale, 0.0f - 75.0f * scale, 0.0f, 20 * scale, 0.0f, 0.0f, 0.0f, true, true, "Y");
            text.Font.Options.Colour.R = 0.1f;
            text.Font.Options.Colour.G = 0.1f;
            text.Font.Options.Colour.B = 0.9f;
            text.Font.Options.Colour.A = 1.0f;
            text.glDrawText3D(0.0f + 5.0f * scale, 0.0f + 5.0f * scale, 0.0f - 75.0f * scale, 20 * scale, 0.0f, 180.0f, 0.0f, true, true, "Z");

            GL.PopAttrib();
        }

        /// <summary>
        /// the three-colored arrow to draw
        /// </summary>
        private void DrawCoordinateSysemArrow()
        {
            // The shaft has radius 3 and runs from z=0 to 50. The cone narrows from radius 7 to a
            // point between z=50 and 65. Translating back leaves the matrix as it was, so the next
            // rotation still starts at the origin.
            Glu.Cylinder(m_quadratic, 3.0, 3.0, 50.0, 10, 10);

            GL.Translate(0.0f, 0.0f, 50.0f);
            Glu.Cylinder(m_quadratic, 7.0, 0.0, 15.0, 10, 10);
            GL.Translate(0.0f, 0.0f, -50.0f);
        }
    }
}
