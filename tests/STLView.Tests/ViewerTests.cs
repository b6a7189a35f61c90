/*
 * Runs an OpenGL viewer control in a 400 by 300 form and checks what it draws, how its camera
 * moves and what it picks. Each test goes through WithViewer on the shared window thread: it
 * builds the form, draws a red square with id 7's picking colour, gives its bounding box, fits a
 * top view and pumps messages before handing the viewer to the test. Tests then read pixels back,
 * turn scene points into screen points, and send mouse and wheel events through TestViewer. Before
 * the static OpenGLUtilities calls, the tests refresh the viewer or press a button, so those calls
 * see the current view or picking pass.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MeldeRix;
using MeldeRix.Graphics.OpenGL;
using OpenTK.Graphics.OpenGL;
using Xunit;

namespace STLView.Tests
{
    /// <summary>
    /// The viewer hosted in a form under Xvfb, looking down on a 100 by 100 square of id 7 at z = 0.
    /// </summary>
    public class ViewerTests
    {
        /// <summary>
        /// Makes the protected mouse handlers public so tests can send events without a real
        /// pointer; presses and releases carry one click, moves and wheel turns none, and only
        /// Wheel sets a delta.
        /// </summary>
        class TestViewer : OpenGLViewer
        {
            public void Down(MouseButtons button, int x, int y) { OnMouseDown(new MouseEventArgs(button, 1, x, y, 0)); }
            public void Move(MouseButtons button, int x, int y) { OnMouseMove(new MouseEventArgs(button, 0, x, y, 0)); }
            public void Up(MouseButtons button, int x, int y) { OnMouseUp(new MouseEventArgs(button, 1, x, y, 0)); }
            public void Wheel(int delta, int x, int y) { OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, x, y, delta)); }
        }

        /// <summary>
        /// The form is disposed, and the viewer cleaned up, inside Ui.Run, so every window call
        /// stays on the thread that made the controls; a failed assertion comes back out of Run as
        /// an exception.
        /// </summary>
        static void WithViewer(Action<TestViewer, Form> test)
        {
            Ui.Run(() =>
            {
                using (Form form = new Form { ClientSize = new Size(400, 300) })
                {
                    TestViewer viewer = new TestViewer { Dock = DockStyle.Fill };
                    // Lighting is off while the square is drawn, so its pixels have exactly the
                    // set colour: red on screen, or id 7's colour in the picking pass, which is
                    // why picks below return 7. Lighting is turned back on for the rest of the
                    // frame.
                    viewer.DrawCustom += (sender, args) =>
                    {
                        GL.Disable(EnableCap.Lighting);
                        GL.Color3(args.Picking ? OpenGLUtilities.IdToColor(7) : Color.Red);
                        GL.Begin(PrimitiveType.Quads);
                        GL.Vertex3(-50, -50, 0); GL.Vertex3(50, -50, 0); GL.Vertex3(50, 50, 0); GL.Vertex3(-50, 50, 0);
                        GL.End();
                        GL.Enable(EnableCap.Lighting);
                    };
                    // The box matches the square exactly, so the fitting camera modes frame these
                    // four corners.
                    viewer.BoundingBoxCustom += (object sender, out BoundingBoxf box) =>
                        box = new BoundingBoxf(new Vectorf(-50, -50, 0), new Vectorf(50, 50, 0));
                    form.Controls.Add(viewer);
                    form.Show();
                    viewer.ParentLoaded = true;
                    viewer.SetCameraMode(OpenGLViewer.CameraModes.ViewTopAndFit, false);
                    viewer.Refresh();
                    // Lets the show and paint messages from the steps above run before the test
                    // starts.
                    Ui.Pump(100);
                    test(viewer, form);
                    viewer.Cleanup();
                }
            });
        }

        /// <summary>
        /// Reads the last frame back; Mesa keeps it in the back buffer after the swap.
        /// </summary>
        internal static Color FramePixel(OpenGLViewer viewer, int x, int y)
        {
            // Reading needs this viewer's context current; the row is flipped because GL counts
            // rows from the bottom, so y = 0 reads row 299 of a 300 pixel control. Alpha is
            // dropped.
            viewer.MakeCurrent();
            byte[] pixel = new byte[4];
            GL.ReadPixels(x, viewer.ClientSize.Height - 1 - y, 1, 1, OpenTK.Graphics.OpenGL.PixelFormat.Rgba, PixelType.UnsignedByte, pixel);
            return Color.FromArgb(pixel[0], pixel[1], pixel[2]);
        }

        /// <summary>
        /// Refreshes first so the projection uses the camera as it is after a mode change or a
        /// drag, not the last frame drawn before it.
        /// </summary>
        static Vector2f ScreenOf(OpenGLViewer viewer, Vectorf point)
        {
            viewer.Refresh();
            return OpenGLUtilities.Point3dToPoint2d(point);
        }

        [Fact]
        public void ViewerDrawsBackgroundSceneAxesGnomonAndFps()
        {
            WithViewer((viewer, form) =>
            {
                viewer.ShowFPS = true;
                viewer.Refresh();
                viewer.Refresh();

                // Just right of and below the window centre (200, 150), well inside the fitted
                // square.
                Color middle = FramePixel(viewer, 230, 160);
                Assert.True(middle.R > 200 && middle.G < 60, "scene drawn by DrawCustom: " + middle);
                // The gradient's grey start colour at the top, under the translucent checkerboard.
                Color top = FramePixel(viewer, 390, 1);
                Assert.True(top.R == top.G && top.G == top.B && top.R > 195 && top.R < 225, "background: " + top);

                bool fpsText = false, gnomonRed = false;
                // Scans the top left 100 by 22 strip for FPS text and the bottom left 100 by 100
                // block for the gnomon, one pixel read per call, so this loop reads over ten
                // thousand single pixels.
                for (int x = 0; x < 100; x++)
                    for (int y = 0; y < 22; y++)
                        fpsText |= FramePixel(viewer, x, y).B > 100 && FramePixel(viewer, x, y).R < 60;
                for (int x = 0; x < 100; x++)
                    for (int y = 200; y < 300; y++)
                        gnomonRed |= FramePixel(viewer, x, y) is Color c && c.R > 180 && c.G < 80 && c.B < 80;
                Assert.True(fpsText, "FPS printed in dark blue");
                Assert.True(gnomonRed, "gnomon's red arrow or X label");
            });
        }

        [Fact]
        public void CameraModesMoveTheViewAndRaiseTheEvent()
        {
            WithViewer((viewer, form) =>
            {
                int changes = 0;
                viewer.CameraViewChanged += (sender, e) => changes++;
                // Every mode must give a new CameraView object, not change the old one, and each
                // mode must raise CameraViewChanged once, which the count after the loop checks.
                foreach (OpenGLViewer.CameraModes mode in Enum.GetValues(typeof(OpenGLViewer.CameraModes)))
                {
                    CameraView before = viewer.CurrentView;
                    viewer.SetCameraMode(mode, false);
                    Assert.NotSame(before, viewer.CurrentView);
                }
                Assert.Equal(Enum.GetValues(typeof(OpenGLViewer.CameraModes)).Length, changes);

                viewer.SetCameraMode(OpenGLViewer.CameraModes.ViewFrontAndFit, false);
                Vectorf eye = viewer.CurrentView.CameraEye, center = viewer.CurrentView.CameraCenter;
                // Front view: the eye is on the -Y side of the centre, level with it in X and Z,
                // and +Z is up.
                Assert.True(eye.Y < center.Y && Math.Abs(eye.X - center.X) < 1e-3 && Math.Abs(eye.Z - center.Z) < 1e-3);
                Assert.Equal(1, viewer.CurrentView.CameraUpDir.Z, 3);

                // The fitted view shows the whole box, corner to corner, with a little margin.
                viewer.SetCameraMode(OpenGLViewer.CameraModes.ViewTopAndFit, false);
                // In the 400 by 300 view the height limits the fit, so the top corner (50, 50)
                // lands near the top edge and (-50, -50) near the bottom; the box's middle sits at
                // x = 200, half the width.
                Vector2f low = ScreenOf(viewer, new Vectorf(-50, -50, 0)), high = ScreenOf(viewer, new Vectorf(50, 50, 0));
                Assert.InRange(high.Y, 5, 40);
                Assert.InRange(low.Y, 260, 295);
                Assert.Equal(200, (low.X + high.X) / 2, 0);

                // With animation on, the zoom goes on over later message pumps, so the condition
                // is polled while messages run instead of being checked at once.
                viewer.SetCameraMode(OpenGLViewer.CameraModes.ZoomIn, true);
                Assert.True(Ui.PumpUntil(() => changes > 28 && viewer.CurrentView.Top < 60 * 0.81));
            });
        }

        [Fact]
        public void FocusCustomMovesTheBoundingBoxAndKeepsItSorted()
        {
            WithViewer((viewer, form) =>
            {
                // Scaling X by -2 maps the box's x range of -50 to 50 onto 100 to -100; the result
                // must still come back ordered, with LowerLeft.X at -100, and Y left untouched.
                viewer.FocusCustom += (object sender, ref OpenTK.Matrix4 focus) => focus = OpenTK.Matrix4.CreateScale(-2, 1, 1);
                BoundingBoxf box = viewer.GetBoundingBox();
                Assert.Equal(-100, box.LowerLeft.X);
                Assert.Equal(100, box.UpperRight.X);
                Assert.Equal(-50, box.LowerLeft.Y);
            });
        }

        [Fact]
        public void MouseRotatesAboutThePickedPointPansAndZoomsAtTheCursor()
        {
            WithViewer((viewer, form) =>
            {
                int downs = 0, ups = 0, overs = 0, downX = 0;
                viewer.PickMouseDownCustom += (sender, args) => { downs++; downX = args.WinX; };
                viewer.PickMouseUpCustom += (sender, args) => ups++;
                viewer.MouseOverCustom += (sender, args) => overs++;

                // Left drag on the square: the picked point stays under the cursor's start.
                Vectorf picked = null;
                // A move with no button before the press gives MouseOverCustom at least one event,
                // asserted below.
                viewer.Move(MouseButtons.None, 250, 120);
                viewer.Down(MouseButtons.Left, 250, 120);
                // Reads the picking pass drawn by the press, to get the scene point under (250,
                // 120).
                Assert.True(OpenGLUtilities.PickPoint(250, 120, out OpenGLUtilities.PickingInfo info));
                picked = info.ScenePoint;
                viewer.Move(MouseButtons.Left, 270, 140);
                viewer.Up(MouseButtons.Left, 270, 140);
                Vector2f stays = ScreenOf(viewer, picked);
                // After a 20 by 20 pixel drag, the picked point must still project within 1.5
                // pixels of where the press was; the up direction getting a Z part shows the
                // camera turned away from the top view.
                Assert.InRange(stays.X, 248.5, 251.5);
                Assert.InRange(stays.Y, 118.5, 121.5);
                Assert.NotEqual(0, viewer.CurrentView.CameraUpDir.Z, 2);
                Assert.Equal(1, downs);
                Assert.Equal(250, downX);
                Assert.Equal(1, ups);
                Assert.True(overs > 0);

                // A handler that takes over the drag gets the moves, and the camera stays.
                int moves = 0;
                bool takeOver = true;
                // Added beside the first handler, which still counts. takeOver is captured, so
                // setting it false later stops this handler from taking over the right drag.
                viewer.PickMouseDownCustom += (sender, args) => args.TriggerPickMouseMoveEvents = takeOver;
                viewer.PickMouseMoveCustom += (sender, args) => { moves++; Assert.Equal(250, args.StartX); };
                CameraView held = viewer.CurrentView;
                viewer.Down(MouseButtons.Left, 250, 120);
                viewer.Move(MouseButtons.Left, 260, 130);
                viewer.Up(MouseButtons.Left, 260, 130);
                // The handler got the one move, with StartX still at the press's x, and the camera
                // object was never replaced.
                Assert.Equal(1, moves);
                Assert.Same(held, viewer.CurrentView);

                // Right drag pans the scene with the cursor.
                viewer.SetCameraMode(OpenGLViewer.CameraModes.ViewTopAndFit, false);
                takeOver = false;
                // The cursor moves 30 pixels right and 20 up; a scene point on the z = 0 plane
                // must move by the same amounts on screen.
                Vector2f start = ScreenOf(viewer, new Vectorf(10, 10, 0));
                viewer.Move(MouseButtons.None, 100, 100);
                viewer.Down(MouseButtons.Right, 100, 100);
                viewer.Move(MouseButtons.Right, 130, 80);
                viewer.Up(MouseButtons.Right, 130, 80);
                Vector2f moved = ScreenOf(viewer, new Vectorf(10, 10, 0));
                Assert.Equal(start.X + 30, moved.X, 0);
                Assert.Equal(start.Y - 20, moved.Y, 0);

                // The wheel zooms in, keeping the point under the cursor.
                float top = viewer.CurrentView.Top;
                // Takes the scene point under (300, 200) at depth 0.5; one wheel notch of 120 must
                // scale Top by 0.8 and keep that point under the cursor.
                Vectorf underCursor = OpenGLUtilities.Point2dToPoint3d(300, 200, 0.5f);
                viewer.Wheel(120, 300, 200);
                Vector2f kept = ScreenOf(viewer, underCursor);
                Assert.Equal(top * 0.8f, viewer.CurrentView.Top, 3);
                Assert.Equal(300, kept.X, 0);
                Assert.Equal(200, kept.Y, 0);
            });
        }

        [Fact]
        public void PickingFindsIdsAndProjectionsAgree()
        {
            WithViewer((viewer, form) =>
            {
                // Ids pack into colour bytes with red highest: 70000 = 1 * 65536 + 17 * 256 + 112,
                // so red 1, green 17, blue 112, and the colour decodes back to 70000.
                Assert.Equal(70000, OpenGLUtilities.ColorToId(OpenGLUtilities.IdToColor(70000)));
                Assert.Equal(Color.FromArgb(1, 17, 112), OpenGLUtilities.IdToColor(70000));

                viewer.Down(MouseButtons.Middle, 0, 0);   // draws the picking pass
                // At the centre the pick finds the square with its surface at z = 0; around (2,
                // 2), with the third argument 2, there is only background, and a failed pick gives
                // null info.
                Assert.True(OpenGLUtilities.PickPoint(200, 150, 3, 400, 300, out OpenGLUtilities.PickingInfo info));
                Assert.Equal(7, info.Id);
                Assert.Equal(0, info.ScenePoint.Z, 2);
                Assert.False(OpenGLUtilities.PickPoint(2, 2, 2, 400, 300, out info));
                Assert.Null(info);

                // Beside the square's top right corner only the diagonal neighbour is on it.
                int right = 250, top = 100;
                while (OpenGLUtilities.PickPoint(right + 1, 100, out info)) right++;
                while (OpenGLUtilities.PickPoint(250, top - 1, out info)) top--;
                Assert.False(OpenGLUtilities.PickPoint(right + 1, top - 1, 1, 400, 300, out info));
                Assert.True(OpenGLUtilities.PickPoint(right + 1, top - 1, 2, 400, 300, out info));
                Assert.Equal(7, info.Id);

                Vectorf point = new Vectorf(20, -10, 0);
                Vectorf window = OpenGLUtilities.Project(point);
                Vectorf back = OpenGLUtilities.Unproject(window);
                Vector2f screen = OpenGLUtilities.Point3dToPoint2d(point);
                // Project gives window coordinates counted from the bottom, and Point3dToPoint2d
                // counts from the top, so screen.Y is 300 - window.Y; unprojecting the rounded
                // pixel at the same depth lands within half a unit of (20, -10).
                Vectorf again = OpenGLUtilities.Point2dToPoint3d((int)Math.Round(screen.X), (int)Math.Round(screen.Y), window.Z);
                Assert.Equal(20, back.X, 2);
                Assert.Equal(-10, back.Y, 2);
                Assert.Equal(300 - window.Y, screen.Y, 3);
                Assert.Equal(20, again.X, 0);
                Assert.Equal(-10, again.Y, 0);
                viewer.Up(MouseButtons.Middle, 0, 0);

                // Seen from below, the translucent checkerboard lies in front of the square.
                viewer.SetCameraMode(OpenGLViewer.CameraModes.ViewBottomAndFit, false);
                // The camera mode changed, so a fresh press is needed to draw the picking pass for
                // the bottom view.
                viewer.Down(MouseButtons.Middle, 0, 0);
                Assert.True(OpenGLUtilities.PickPoint(250, 100, out info));
                Assert.Equal(7, info.Id);
                viewer.Up(MouseButtons.Middle, 0, 0);
            });
        }

        [Fact]
        public void SpaceBallMovesAndTurnsTheCamera()
        {
            WithViewer((viewer, form) =>
            {
                Vectorf center = viewer.CurrentView.CameraCenter;
                // A translation of 10 along X and a 90 degree turn about Z: the centre must move
                // more than one unit toward -X, and the up direction must end up along X.
                viewer.HandleSpaceBallInput(new Vectord(10, 0, 0), new Vectord(0, 0, 90));
                Assert.True(viewer.CurrentView.CameraCenter.X < center.X - 1);
                Assert.Equal(1, Math.Abs(viewer.CurrentView.CameraUpDir.X), 3);
            });
        }

        [Fact]
        public void MessagesShowAndHideOverTheView()
        {
            WithViewer((viewer, form) =>
            {
                // The message panel is the viewer's first child and stays hidden until a message
                // is shown. Showing the same label twice adds it once, so the count is 2. Hiding
                // by text removes only the matching label, an unknown text changes nothing, and
                // hiding all hides the panel.
                Control panel = viewer.Controls[0];
                Assert.False(panel.Visible);
                Label first = new Label { Text = "first" }, second = new Label { Text = "second" };
                viewer.ShowMessage(first);
                viewer.ShowMessage(second);
                viewer.ShowMessage(second);
                Assert.True(panel.Visible);
                Assert.Equal(2, panel.Controls.Count);
                viewer.HideMessage("first");
                Assert.Same(second, panel.Controls[0]);
                viewer.HideMessage("nothing like it");
                viewer.HideAllMessages();
                Assert.False(panel.Visible);
            });
        }
    }
}
