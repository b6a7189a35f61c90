/*
 * A WinForms OpenGL control that draws a scene supplied by event handlers on top of a gradient
 * background, a checkerboard, coordinate axes and a gnomon, and turns mouse, wheel, space-ball and
 * touch input into camera changes. Each paint runs SetupRC and then RenderScene. Picking reuses
 * that path with flat, unlit drawing, and OnMouseDown and OnMouseMove then hand the picking render
 * to the custom pick handlers and to OpenGLUtilities.PickPoint. Most camera changes derive a new
 * CameraView from CurrentView and install it through SetCameraView, either at once or through a
 * CameraAnimator whose frames are marshalled back to the UI thread. GL objects such as the text
 * printers and the gnomon are created lazily while painting and are released by Cleanup, which
 * must run while the context is still loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using OpenTK.Graphics.OpenGL;
using OpenTK;
using System.Diagnostics;
using MeldeRix.Util;
using Microsoft.Win32;

namespace MeldeRix.Graphics.OpenGL
{
    public class OpenGLViewer : GLControl
    {
        /// <summary>
        /// Degree and radian conversion factors. MW_R2D turns the radian difference of two
        /// Math.Atan2 results in OnMouseMove into the degree value passed to CameraView.Rotate.
        /// </summary>
        private const double MW_D2R = Math.PI / 180;
        private const double MW_R2D = 180 / Math.PI;
        /// <summary>
        /// Zoom factor for one step in. Zooming out uses 1.25, its inverse, so one step in followed
        /// by one step out gives 0.8 * 1.25 = 1.0 and restores the previous scale.
        /// </summary>
        private const float defaultZoomFactor = 0.8f;
        /// <summary>
        /// Index passed to GetDeviceCaps in OpenGLViewer_Load to read the horizontal logical pixels
        /// per inch of the screen device context.
        /// </summary>
        private const int LOGPIXELSX = 88;

        /// <summary>
        /// Read by DrawBackground on every display render, so it must not be null once painting
        /// starts. The constructor sets a light-grey-to-white vertical gradient.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ColorGradient ColorGradient
        {
            get;
            set;
        }

        /// <summary>
        /// SetupRC uses this to choose between a smooth shade model with SmoothingQuality hints and
        /// a flat shade model with the fastest point and line smoothing hints.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SmoothShadingEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// DrawCheckerboard returns early when this is false. The checkerboard is never drawn
        /// during picking renders.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowCheckerboard
        {
            get;
            set;
        }

        /// <summary>
        /// Controls only the numeric tick labels in DrawAxes. The "+X" to "-Z" end labels and the
        /// tick lines are drawn whatever its value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowAxisValues
        {
            get;
            set;
        }

        /// <summary>
        /// SetupRC throws InvalidOperationException on every frame when this is false, so only the
        /// value true set by the constructor produces an image.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseOrthoProjection
        {
            get;
            set;
        }

        /// <summary>
        /// OnPaint passes this to DoOpenGL, so the visible frame shows the picking render. FPS
        /// samples are not recorded while it is set.
        /// </summary>
        public bool DrawInPickingMode
        {
            get;
            set;
        }

        public bool ShowGnomon
        {
            get;
            set;
        }

        /// <summary>
        /// When true, DrawAxes runs in both display and picking renders, so the axes can take part
        /// in picking.
        /// </summary>
        public bool ShowCoordinateSystem
        {
            get;
            set;
        }

        /// <summary>
        /// Used as the point and line smoothing hint only while SmoothShadingEnabled is true. The
        /// constructor sets HintMode.DontCare.
        /// </summary>
        public HintMode SmoothingQuality
        {
            get;
            set;
        }

        /// <summary>
        /// Switches GL multisampling on or off for display renders. Picking renders always disable
        /// it, whatever this value is.
        /// </summary>
        public bool MultiSamplingEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// When true, OnPaint invalidates the control again at its end, which keeps repainting
        /// continuously. This also happens after a paint that failed.
        /// </summary>
        public bool AutoInvalidate
        {
            get;
            set;
        }

        /// <summary>
        /// One-shot 2 ms timer. OnSizeChanged restarts it on every resize and its tick stops it and
        /// invalidates, so a burst of resize events ends in a repaint shortly after the last one.
        /// </summary>
        private System.Windows.Forms.Timer invalidationTimer = new System.Windows.Forms.Timer();

        private BackgroundWorker bgwCameraAnimator = new BackgroundWorker();

        public bool ShowFPS
        {
            get;
            set;
        }

        /// <summary>
        /// Colour set just before the FPS counter is printed by PrintFPS. The constructor default
        /// is dark blue.
        /// </summary>
        public Color FPSTextColor
        {
            get;
            set;
        }

        /// <summary>
        /// Pixel position of the FPS text, measured from the top-left corner because PrintFPS flips
        /// the Y axis. The constructor default is (0, 20).
        /// </summary>
        public PointF FPSLocation
        {
            get;
            set;
        }

        /// <summary>
        /// Number that describes how much the rotation of the camera position is influenced by the input of the viewer's user.
        /// </summary>
        /// <remarks>
        /// A smaller value will make the object move slower through the viewer than the cursor does. A bigger value will make the object move faster.
        /// </remarks>
        public float MouseRotationScale
        {
            // The constructor sets 0.75, so a 10-pixel drag becomes 7.5 in the rotation amounts
            // handed to CameraView.Rotate.
            get;
            set;
        }

        /// <summary>
        /// Sets the quadratic side length in pixels in which the pick algorithm is allowed to search for objects.
        /// </summary>
        public int MousePickingArea
        {
            // Passed as the search pattern number to OpenGLUtilities.PickPoint on mouse down. Its
            // default is patternNum, which is 20.
            get;
            set;
        }

        /// <summary>
        /// When true, OnMouseDown does not record the left button. A left drag then matches no
        /// interaction with LeftButtonPressed, but the press still triggers picking if no other
        /// button is down.
        /// </summary>
        public bool InihibitMouseRotation
        {
            get;
            set;
        }

        /// <summary>
        /// Set by InitGL once the parent has loaded and cleared by Cleanup. It gates painting,
        /// resize handling and GL resource disposal, and the finalizer logs a message if it is
        /// still true.
        /// </summary>
        private bool isLoaded = false;

        /// <summary>
        /// Number of checkerboard cells along each side and the default picking search area.
        /// </summary>
        private const int patternNum = 20;

        /// <summary>
        /// Determines how the camera perspective behaves when the user moves or rotates.
        /// </summary>
        public CameraView CurrentView
        {
            // Replaced through SetCameraView and, during touch gestures, assigned directly by
            // ZoomGesture and RotateGesture. Size updates are pushed into it with UpdateSize.
            get;
            private set;
        }

        /// <summary>
        /// Written through the out parameter of TryGetValue on each mouse move and reset to
        /// Standard by EndPicking.
        /// </summary>
        private CurrentMouseMode mouseMode;
        /// <summary>
        /// Button state tracked by this control rather than read from the event, so
        /// GetCurrentMouseInteraction can describe combinations of buttons. OnLostFocus clears all
        /// three because a release outside the control may never arrive.
        /// </summary>
        private bool mouseDownLeft, mouseDownRight, mouseDownMiddle;

        /// <summary>
        /// Point drawn as a black 5-pixel dot by RenderScene while a rotation is in progress.
        /// OnMouseMove resets it to null on every move, so the dot shows only while a rotation mode
        /// is active.
        /// </summary>
        private Vectorf rotationCenter = null;

        /// <summary>
        /// Result of the PickMouseDownCustom loop for the current press. While it is non-null its
        /// PickedObject is passed to every draw, and its UseCustomDragHandling flag routes mouse
        /// moves to PickMouseMoveCustom.
        /// </summary>
        private PickInformationHolder customPickingInfo = null;

        /// <summary>
        /// Result of OpenGLUtilities.PickPoint on mouse down. When it is null, the picked-point
        /// rotation modes fall back to rotating about the camera center.
        /// </summary>
        private OpenGLUtilities.PickingInfo pickingInfo;

        /// <summary>
        /// Text printers created on first use inside a render, so that a context exists, and
        /// disposed in Cleanup.
        /// </summary>
        private OpenGLText axisValuePrinter = null;
        private OpenGLText fpsPrinter = null;

        /// <summary>
        /// The stopwatch runs from construction. Each paint stores the tick difference to the
        /// previous paint in renderTimes, a rolling window of at most 50 samples that PrintFPS
        /// values are averaged from.
        /// </summary>
        private Stopwatch fpsTimer = Stopwatch.StartNew();
        private List<Int64> renderTimes = new List<long>();
        private long lastRender;

        /// <summary>
        /// Custom event handler that allows to determine the scene's bounding box. The event body is called by the viewer when it 
        /// needs that information.
        /// </summary>
        public event BoundingBoxCustomEventHandler BoundingBoxCustom;
        /// <summary>
        /// The handler must assign bbox in scene space. GetBoundingBox then applies the focus
        /// matrix to it.
        /// </summary>
        public delegate void BoundingBoxCustomEventHandler(object sender, out BoundingBoxf bbox);

        public event FocusHandler FocusCustom;
        /// <summary>
        /// The matrix starts as identity and handlers may overwrite it. The result is multiplied
        /// onto the scene, checkerboard, axes and gnomon, and it transforms the custom bounding
        /// box.
        /// </summary>
        public delegate void FocusHandler(object sender, ref Matrix4 focusMatrix);

        /// <summary>
        /// Uses the same delegate as FocusCustom. Its matrix is applied after the focus matrix to
        /// the checkerboard and axes, and it also rotates the standard view directions in
        /// ApplyNewView and is handed to the gnomon.
        /// </summary>
        public event FocusHandler WcsCustom;

        /// <summary>
        /// Custom event handler that is called by the viewer to draw the scene, both for display and for picking.
        /// </summary>
        public event DrawHandler DrawCustom;
        public delegate void DrawHandler(object sender, DrawHandlerEventArgs args);
        /// <summary>
        /// Picking is true for picking renders, which run with lighting and smoothing disabled.
        /// PickedObject is the object chosen by the mouse-down loop, or null.
        /// </summary>
        public class DrawHandlerEventArgs : EventArgs
        {
            public bool Picking { get; internal set; }
            public object PickedObject { get; internal set; }
        }

        /// <summary>
        /// Custom event handler that is called when a mouse button is pressed, to find out what is picked.
        /// </summary>
        public event PickMouseDownCustomEventHandler PickMouseDownCustom;
        public delegate void PickMouseDownCustomEventHandler(object sender, PickingMouseDownCustomHandlerEventArgs args);
        /// <summary>
        /// Redraw set to true makes OnMouseDown re-render in picking mode with the returned
        /// PickedObject and call the handler again with fresh arguments. The WinX, WinY,
        /// PickedObject and TriggerPickMouseMoveEvents values of the last call are kept as the
        /// drag's start data.
        /// </summary>
        public class PickingMouseDownCustomHandlerEventArgs : EventArgs
        {
            public PickingMouseDownCustomHandlerEventArgs(MouseEventArgs args, int winX, int winY, int width, int height)
            {
                this.Args = args;
                this.WinX = winX;
                this.WinY = winY;
                this.Width = width;
                this.Height = height;
            }

            public MouseEventArgs Args { get; internal set; }
            public int WinX { get; set; }
            public int WinY { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
            public bool TriggerPickMouseMoveEvents { get; set; }
            public object PickedObject { get; set; }
            public bool Redraw { get; set; }
        }

        public event PickMouseMoveCustomEventHandler PickMouseMoveCustom;
        public delegate void PickMouseMoveCustomEventHandler(object sender, PickingMouseMoveCustomHandlerEventArgs args);
        /// <summary>
        /// StartX and StartY are the stored mouse-down point, LastX and LastY the previous move
        /// position, and CurrentX and CurrentY the position of this move.
        /// </summary>
        public class PickingMouseMoveCustomHandlerEventArgs : EventArgs
        {
            public PickingMouseMoveCustomHandlerEventArgs(int startX, int startY, int lastX, int lastY, int currentX, int currentY, 
                                                          object pickedObject)
            {
                this.StartX = startX;
                this.StartY = startY;
                this.LastX = lastX;
                this.LastY = lastY;
                this.CurrentX = currentX;
                this.CurrentY = currentY;
                this.PickedObject = pickedObject;
            }
            public int StartX { get; private set; }
            public int StartY { get; private set; }
            public int LastX { get; private set; }
            public int LastY { get; private set; }
            public int CurrentX { get; private set; }
            public int CurrentY { get; private set; }
            public object PickedObject { get; private set; }
        }

        public event PickMouseUpCustomEventHandler PickMouseUpCustom;
        public delegate void PickMouseUpCustomEventHandler(object sender, PickingMouseUpCustomHandlerEventArgs args);
        /// <summary>
        /// LastX and LastY carry the last mouse-move position seen before the release or focus
        /// loss, not the release point itself.
        /// </summary>
        public class PickingMouseUpCustomHandlerEventArgs : EventArgs
        {
            public PickingMouseUpCustomHandlerEventArgs(int startX, int startY, int lastX, int lastY,
                                                        object pickedObject)
            {
                this.StartX = startX;
                this.StartY = startY;
                this.LastX = lastX;
                this.LastY = lastY;
                this.PickedObject = pickedObject;
            }
            public int StartX { get; private set; }
            public int StartY { get; private set; }
            public int LastX { get; private set; }
            public int LastY { get; private set; }
            public object PickedObject { get; private set; }
        }

        /// <summary>
        /// Raised by Cleanup while the GL context is current, so handlers can release their own GL
        /// objects.
        /// </summary>
        public event EventHandler CleanupCustom;
        /// <summary>
        /// Raised on plain mouse moves that match no drag mode, after a full picking render, so
        /// each hover with a handler attached costs one extra render.
        /// </summary>
        public event MouseOverCustomEventHandler MouseOverCustom;
        public delegate void MouseOverCustomEventHandler(object sender, MouseOverCustomEventArgs args);

        /// <summary>
        /// Raised only on the immediate path of SetCameraView. Animations raise it once per frame
        /// because animator_Animate calls that path, but touch gestures that assign CurrentView
        /// directly do not raise it.
        /// </summary>
        public event EventHandler CameraViewChanged;

        /// <summary>
        /// Handlers set TriggerInvalidate to request a repaint after hovering, for example when the
        /// hovered object changed.
        /// </summary>
        public class MouseOverCustomEventArgs : EventArgs
        {
            public MouseOverCustomEventArgs(int winX, int winY, int width, int height)
            {
                this.WinX = winX;
                this.WinY = winY;
                this.Width = width;
                this.Height = height;
            }

            public int WinX
            {
                get;
                set;
            }

            public int WinY
            {
                get;
                set;
            }

            public int Width { 
                get;
                set;
            }
            
            public int Height {
                get;
                set;
            }

            public bool TriggerInvalidate
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Drag state captured at mouse down from the custom picking loop. UseCustomDragHandling
        /// decides whether moves go to PickMouseMoveCustom instead of the built-in rotate and pan
        /// modes.
        /// </summary>
        private class PickInformationHolder
        {
            public PickInformationHolder(int startX, int startY, object pickedObject, bool useCustomDragHandling)
            {
                this.StartX = startX;
                this.StartY = startY;
                this.PickedObject = pickedObject;
                this.UseCustomDragHandling = useCustomDragHandling;
            }

            public int StartX { get; private set; }
            public int StartY { get; private set; }
            public object PickedObject { get; private set; }
            public bool UseCustomDragHandling { get; set; }
        }

        /// <summary>
        /// Key type for the interaction dictionaries. Value equality over all six flags lets a
        /// freshly built instance from GetCurrentMouseInteraction find the entry registered in the
        /// constructor.
        /// </summary>
        public class MouseMoveInteraction
        {
            public bool LeftButtonPressed { get; set; }
            public bool MiddleButtonPressed { get; set; }
            public bool RightButtonPressed { get; set; }
            public bool Alt { get; set; }
            public bool Control { get; set; }
            public bool Shift { get; set; }

            public override bool Equals(object obj)
            {
                MouseMoveInteraction other = obj as MouseMoveInteraction;
                return other != null &&
                       LeftButtonPressed == other.LeftButtonPressed &&
                       MiddleButtonPressed == other.MiddleButtonPressed &&
                       RightButtonPressed == other.RightButtonPressed &&
                       Alt == other.Alt &&
                       Shift == other.Shift &&
                       Control == other.Control;
            }

            /// <summary>
            /// Packs each flag into its own bit, so equal instances hash equally and each of the 64
            /// combinations gets a distinct value. For example, left button plus Shift gives 2 | 32
            /// = 34.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = 0;
                hash |= LeftButtonPressed ? 2 : 0;
                hash |= MiddleButtonPressed ? 4 : 0;
                hash |= RightButtonPressed ? 8 : 0;
                hash |= Alt ? 16 : 0;
                hash |= Shift ? 32 : 0;
                hash |= Control ? 64 : 0;
                return hash;
            }
        }

        /// <summary>
        /// Commands handled by SetCameraMode. Each ViewXxx value and its ViewXxxAndFit partner
        /// share one case and differ only in whether the result is fitted to the bounding box.
        /// </summary>
        public enum CameraModes
        {
            ZoomIn,
            ZoomOut,
            PaneUp,
            PaneDown,
            PaneLeft,
            PaneRight,
            RotateCenterUp,
            RotateCenterDown,
            RotateCenterLeft,
            RotateCenterRight,
            ViewFit,
            ViewFront,
            ViewBack,
            ViewTop,
            ViewBottom,
            ViewLeft,
            ViewRight,
            ViewIso,
            ViewFrontAndFit,
            ViewBackAndFit,
            ViewTopAndFit,
            ViewBottomAndFit,
            ViewLeftAndFit,
            ViewRightAndFit,
            ViewIsoAndFit
        }

        /// <summary>
        /// Drag behaviours chosen per mouse move from InteractionsOnMouseMove. The picked-point
        /// modes fall back to the matching camera-center modes when nothing was picked.
        /// </summary>
        public enum CurrentMouseMode
        {
            Standard,
            Panning,
            RotatingPickedPointXY,
            RotatingPickedPointZ,
            RotatingCameraCenterXY,
            RotatingCameraCenterZ,
            RotatingWorldCenterXY,
            RotatingWorldCenterZ
        }

        /// <summary>
        /// Wheel behaviours. The inverted mode swaps which wheel direction zooms in.
        /// </summary>
        public enum CurrentMouseWheelMode
        {
            Standard,
            ZoomingToPosition,
            ZoomingToPositionInverted
        }

        /// <summary>
        /// Dictionary that allows to set other mouse movement interactions with the viewer that are appropriate for the user of the viewer.
        /// </summary>
        public Dictionary<MouseMoveInteraction, CurrentMouseMode> InteractionsOnMouseMove
        {
            // Lookups match the exact set of pressed buttons and Alt, Shift and Control flags, so
            // holding an extra modifier gives a different key. Any combination without an entry
            // makes OnMouseMove use the Standard hover path.
            get;
            private set;
        }

        /// <summary>
        /// Dictionary that allows to set other mouse wheel interactions with the viewer that are appropriate for the user of the viewer.
        /// </summary>
        public Dictionary<MouseMoveInteraction, CurrentMouseWheelMode> InteractionsOnMouseWheel
        {
            // A wheel event whose button and modifier combination has no entry here is ignored by
            // OnMouseWheel.
            get;
            private set;
        }

        /// <summary>
        /// Holds the bounding box of the scene that should be displayed in the viewer.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BoundingBoxf CompleteSceneBoundingBox
        {
            // DrawAxes and DrawCheckerboard size themselves from this box directly. GetBoundingBox
            // falls back to it only when no BoundingBoxCustom handler is attached.
            get;
            set;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ParentLoaded
        {
            // InitGL returns without initializing until this is true, and OnPaint meanwhile draws
            // a "can not load yet" message with GDI.
            get;
            set;
        }

        /// <summary>
        /// Initialized from the screen cursor position at construction. Mouse events later replace
        /// these values with client coordinates.
        /// </summary>
        private Point mouseDownPosition = System.Windows.Forms.Control.MousePosition;
        private Point lastMouseMovePosition = System.Windows.Forms.Control.MousePosition;

        /// <summary>
        /// Diffuse colour of Light0, set in InitLight.
        /// </summary>
        private readonly float[] diffuse = { 0.9f, 0.9f, 0.9f, 1.0f };

        /// <summary>
        /// Front-face material, applied once per context by InitLight.
        /// </summary>
        private readonly float[] front_mat_ambient = { 0.1f, 0.1f, 0.1f, 1.0f };
        private readonly float[] front_mat_diffuse = { 0.1f, 0.1f, 0.9f, 1.0f };
        private readonly float[] front_mat_specular = { 1.0f, 1.0f, 1.0f, 1.0f };
        private readonly float[] front_mat_shininess = { 128.0f };

        /// <summary>
        /// Back faces get their own material values, applied to MaterialFace.Back in InitLight.
        /// </summary>
        private readonly float[] front_mat_ambient_back = { 0.1f, 0.1f, 0.1f, 1.0f };
        private readonly float[] front_mat_diffuse_back = { 1.0f, 148.0f / 255, 0.1f, 1.0f };
        private readonly float[] front_mat_specular_back = { 0.5f, 0.5f, 0.5f, 1.0f };
        private readonly float[] front_mat_shininess_back = { 64.0f };

        /// <summary>
        /// Reset to identity and refilled by FocusCustom in SetupRC on each frame and in
        /// GetBoundingBox. RenderScene multiplies by it and passes it by reference to the gnomon.
        /// </summary>
        Matrix4 focusMatrix = new Matrix4();

        /// <summary>
        /// Sets defaults, binds the default mouse and wheel interactions, hooks Load and Disposed,
        /// and adds the message panel as a child control. GL state is not touched here because no
        /// context is current until InitGL.
        /// </summary>
        public OpenGLViewer(OpenTK.Graphics.GraphicsMode graphicsMode)
        : base(graphicsMode)
        {
            this.FPSLocation = new PointF(0, 0 + 20);

            this.UseOrthoProjection = true;
            this.FPSTextColor = Color.DarkBlue;

            MinimumSize = new System.Drawing.Size(1, 1);

            CurrentView = new CameraView();
            // The client size may still be the initial one here. InitGL and OnSizeChanged repeat
            // UpdateSize with the real size.
            CurrentView.UpdateSize(this.ClientRectangle.Width, this.ClientRectangle.Height);
            invalidationTimer.Interval = 2;
            invalidationTimer.Tick += invalidationTimer_Tick;

            this.SmoothShadingEnabled = true;
            this.ColorGradient = new ColorGradient(ColorGradientType.Vertical, Color.FromArgb(215, 215, 215), Color.White);
            // Default scene box of ±100 on every axis, used until the host sets its own box or
            // attaches BoundingBoxCustom.
            this.CompleteSceneBoundingBox = new BoundingBoxf(new Vectorf(-100, -100, -100), new Vectorf(100, 100, 100));
            // With VSync off, SwapBuffers does not wait for the display refresh, so the FPS figure
            // reflects how fast frames are actually produced.
            this.VSync = false;

            this.ShowCheckerboard = true;
            this.ShowAxisValues = true;
            this.ShowGnomon = true;
            this.ShowCoordinateSystem = true;

            this.InteractionsOnMouseMove = new Dictionary<MouseMoveInteraction, CurrentMouseMode>();
            this.InteractionsOnMouseWheel = new Dictionary<MouseMoveInteraction, CurrentMouseWheelMode>();

            // Default bindings: left drag rotates about the picked point in XY, Shift with left
            // drag rotates about the view axis, and right drag pans.
            this.InteractionsOnMouseMove.Add(new MouseMoveInteraction(){
                LeftButtonPressed = true
            }, CurrentMouseMode.RotatingPickedPointXY);

            this.InteractionsOnMouseMove.Add(new MouseMoveInteraction(){
                LeftButtonPressed = true,
                Shift = true
            }, CurrentMouseMode.RotatingPickedPointZ);

            this.InteractionsOnMouseMove.Add(new MouseMoveInteraction()
            {
                RightButtonPressed = true
            }, OpenGLViewer.CurrentMouseMode.Panning);

            // An all-false key matches a wheel turn with no button held and no modifier, which
            // zooms toward the cursor. Shift with the wheel zooms the other way.
            this.InteractionsOnMouseWheel.Add(new MouseMoveInteraction()
                                              {
                                              }, CurrentMouseWheelMode.ZoomingToPosition);


            this.InteractionsOnMouseWheel.Add(new MouseMoveInteraction()
                                              {
                                                  Shift = true
                                              }, CurrentMouseWheelMode.ZoomingToPositionInverted);

            SmoothingQuality = HintMode.DontCare;
            MultiSamplingEnabled = true;

            // Gesture setup needs a window handle, so it runs in the Load handler rather than
            // here.
            Load += OpenGLViewer_Load;
            Disposed += OpenGLViewer_Disposed;

            // Panel that stacks message labels top-down in the upper-left corner.
            // UpdateMessageLabel hides it whenever it holds no labels.
            messageLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            messageLayoutPanel.BackColor = System.Drawing.Color.White;
            messageLayoutPanel.AutoSize = true;

            Controls.Add(messageLayoutPanel);
            // Position it on the top left corner
            messageLayoutPanel.Top = 5;
            messageLayoutPanel.Left = 5;
            messageLayoutPanel.FlowDirection = FlowDirection.TopDown;

            UpdateMessageLabel();

            MouseRotationScale = 0.75f;
            MousePickingArea = patternNum;
        }

        /// <summary>
        /// Default mode with 32-bit colour, a 24-bit depth buffer, an 8-bit stencil buffer and 4
        /// samples for multisampling.
        /// </summary>
        public OpenGLViewer() : this(new OpenTK.Graphics.GraphicsMode(new OpenTK.Graphics.ColorFormat(32), 24, 8, 4))
        { 
        }

        /// <summary>
        /// Converts the double vectors to float and applies the result at once, without animation,
        /// then repaints.
        /// </summary>
        public void HandleSpaceBallInput(Vectord translation, Vectord rotation)
        {
            var newView = CurrentView.SpaceMouseInput(new Vectorf((float)translation.X, (float)translation.Y, (float)translation.Z), new Vectorf((float)rotation.X, (float)rotation.Y, (float)rotation.Z));
            SetCameraView(newView, false);
            this.Invalidate();
        }

        /// <summary>
        /// Computes the touch coordinate scale, configures the legacy gesture messages on systems
        /// without the newer pointer API, and finally simulates one left click at (0, 0).
        /// </summary>
        private void OpenGLViewer_Load(object sender, EventArgs e)
        {
            try
            {
                // read out font scale factor
                // this will fail on non-windows systems
                try
                {
                    // AppliedDPI defaults to 96 when the value is absent, and dividing by 96 with
                    // rounding to two decimals gives, for example, 120 → 1.25. Any failure,
                    // including a missing key, is swallowed by the empty catch and leaves
                    // fontScaleFactor at 1.0 or at the registry value.
                    using (RegistryKey reg = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop\WindowMetrics", false))
                    {
                        int dpi = Convert.ToInt32(reg.GetValue("AppliedDPI", 96));
                        float scaleFactor = (float)Math.Round((double)dpi / (double)96, 2);
                        fontScaleFactor = scaleFactor;
                    }
                    {
                        // Divides by the DPI this process sees on the screen DC. If that is also
                        // 120, the factor becomes 1.25 / 1.25 = 1.0; if the process sees 96, it
                        // stays at 1.25. HandlePointerPanZoomUpdate divides pointer coordinates by
                        // this factor.
                        IntPtr screenContext = GestureInterop.GetDC(IntPtr.Zero);
                        {
                            int logicalPixelsX = GestureInterop.GetDeviceCaps(screenContext, LOGPIXELSX);
                            fontScaleFactor /= ((float)logicalPixelsX / 96);
                        }
                        GestureInterop.ReleaseDC(IntPtr.Zero, screenContext);
                    }
                }
                catch { }

                // Only systems without the newer pointer API get WM_GESTURE configuration. A
                // failed SetGestureConfig throws, which skips the remaining configuration and the
                // simulated click and ends in the warning message box below.
                if (!SupportsNewGestureAPI)
                {
                LegacyGestureData.GestureConfig gestureConfig = new LegacyGestureData.GestureConfig();

                // Zoom gestures are requested with no blocked sub-options.
                gestureConfig.Id = (int)GestureInterop.Flag.GID_ZOOM;
                gestureConfig.Want = (int)(GestureInterop.Flag.GC_ZOOM);
                gestureConfig.Block = 0;
                bool isConfigurationSet = LegacyGestureData.SetGestureConfig(Handle, 0, 1,
                                                     ref gestureConfig, LegacyGestureData.GestureConfigSize);
                if (!isConfigurationSet)
                {
                    throw new Exception("Error in execution of SetGestureConfig");
                }

                gestureConfig = new LegacyGestureData.GestureConfig();

                // Pan gestures are requested, but single-finger vertical and horizontal panning,
                // gutter behaviour and inertia are listed in Block.
                gestureConfig.Id = (int)GestureInterop.Flag.GID_PAN;
                gestureConfig.Want = (int)GestureInterop.Flag.GC_PAN;
                gestureConfig.Block = (int)(GestureInterop.Flag.GC_PAN_WITH_SINGLE_FINGER_VERTICALLY |
                                            GestureInterop.Flag.GC_PAN_WITH_SINGLE_FINGER_HORIZONTALLY |
                                            GestureInterop.Flag.GC_PAN_WITH_GUTTER |
                                            GestureInterop.Flag.GC_PAN_WITH_INERTIA);
                isConfigurationSet = LegacyGestureData.SetGestureConfig(Handle, 0, 1,
                                                     ref gestureConfig, LegacyGestureData.GestureConfigSize);
                if (!isConfigurationSet)
                {
                    throw new Exception("Error in execution of SetGestureConfig");
                }

                gestureConfig = new LegacyGestureData.GestureConfig();

                // Rotation gestures are requested with nothing blocked.
                gestureConfig.Id = (int)GestureInterop.Flag.GID_ROTATE;
                gestureConfig.Want = (int)GestureInterop.Flag.GC_ROTATE;
                gestureConfig.Block = (int)0;
                isConfigurationSet = LegacyGestureData.SetGestureConfig(Handle, 0, 1,
                                                     ref gestureConfig, LegacyGestureData.GestureConfigSize);
                if (!isConfigurationSet)
                {
                    throw new Exception("Error in execution of SetGestureConfig");
                }

                gestureConfig = new LegacyGestureData.GestureConfig();

                // Two-finger tap and press-and-tap are blocked, with Want left at zero.
                gestureConfig.Id = (int)GestureInterop.Flag.GID_TWOFINGERTAP;
                gestureConfig.Block = (int)1;
                isConfigurationSet = LegacyGestureData.SetGestureConfig(Handle, 0, 1,
                                                     ref gestureConfig, LegacyGestureData.GestureConfigSize);
                if (!isConfigurationSet)
                {
                    throw new Exception("Error in execution of SetGestureConfig");
                }

                gestureConfig = new LegacyGestureData.GestureConfig();

                gestureConfig.Id = (int)GestureInterop.Flag.GID_PRESSANDTAP;
                gestureConfig.Block = (int)1;
                isConfigurationSet = LegacyGestureData.SetGestureConfig(Handle, 0, 1,
                                                     ref gestureConfig, LegacyGestureData.GestureConfigSize);
                if (!isConfigurationSet)
                {
                    throw new Exception("Error in execution of SetGestureConfig");
                }
            }

                // Hack needed to get picking working
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                // The simulated press runs one picking render and PickPoint at (0, 0), and the
                // release calls EndPicking, so the picking state is back to empty before the first
                // real click.
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            }
            catch (Exception ex)
            {
                // Load failures are reported in a warning box instead of propagating out of the
                // Load event.
                MessageBox.Show(this, ex.ToString(), "Error!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
 
        private void OpenGLViewer_Disposed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Called by CameraAnimator for each animation frame. Invoke runs the update synchronously
        /// on the UI thread, so CameraViewChanged handlers and the repaint always happen there.
        /// </summary>
        void animator_Animate(object sender, CameraView cameraView)
        {
            Invoke((Action)(()=>
                {
                    SetCameraView(cameraView, false);
                    Invalidate();
                }));
        }

        /// <summary>
        /// The finalizer only logs. Reaching it with isLoaded still true means Cleanup was never
        /// called, so GL objects were not disposed while a context was current.
        /// </summary>
        ~OpenGLViewer()
        {
            if (isLoaded)
            {
                DebugWin.Write("OpenGLViewer was not cleaned up properly");
            }
        }

        /// <summary>
        /// Fits the current orientation to GetBoundingBox, which includes the focus transform when
        /// a custom box is supplied.
        /// </summary>
        public void FitToScreen(bool animate)
        {
            var newView = CurrentView.FitToScreen(GetBoundingBox());
            SetCameraView(newView, animate);
        }

        public CameraView GetCameraView()
        {
            return CurrentView;
        }

        /// <summary>
        /// With animate false, the view is installed and CameraViewChanged raised at once, and a
        /// repaint is marshalled only when the caller is on another thread; UI-thread callers such
        /// as the mouse and camera-mode paths invalidate themselves. With animate true, a 600 ms
        /// animation from the current view is queued and frames arrive through animator_Animate.
        /// </summary>
        public void SetCameraView(CameraView newView, bool animate)
        {
            if (!animate)
            {
                CurrentView = newView;
                if (CameraViewChanged != null)
                {
                    CameraViewChanged(this, EventArgs.Empty);
                }

                if (this.InvokeRequired)
                {
                    if (this.InvokeRequired)
                        Invoke(new Action(() => Invalidate()));
                    else
                        Invalidate();
                }
                
            }
            else
            {
                // The animator is created on first use and detached in Cleanup.
                if (animator == null)
                {
                    animator = new CameraAnimator();
                    animator.Animate += new CameraAnimator.AnimateEventHandler(animator_Animate);
                }
                CameraAnimator.CameraAnimation anim = new CameraAnimator.CameraAnimation()
                {
                    From = this.CurrentView,
                    To = newView,
                    AnimationLength = 600// ms
                };
                animator.AddAnimation(anim);
            }
        }

        /// <summary>
        /// Calls the user event statement to query the bounding box of the given scene. If no user has provided that statement, the viewer uses its own information.
        /// </summary>
        public BoundingBoxf GetBoundingBox()
        {
            // Handle case where no bounding box event is defined. 
            BoundingBoxf bbox;
            // With a custom box, only its two corner points are passed through the focus matrix. A
            // mirroring or rotating matrix can leave a coordinate of v0 greater than that of v1,
            // so Sort is called after both corners are written back. Without a handler, the plain
            // CompleteSceneBoundingBox is returned and FocusCustom is not consulted.
            if (BoundingBoxCustom != null)
            {
                // Get the bounding box in scene space
                BoundingBoxCustom(this, out bbox);

                if (FocusCustom != null)
                {
                    focusMatrix = Matrix4.Identity;
                    FocusCustom(this, ref focusMatrix);

                    Vector4 v0 = new Vector4(bbox.LowerLeft.X, bbox.LowerLeft.Y, bbox.LowerLeft.Z, 1);
                    Vector4 v1 = new Vector4(bbox.UpperRight.X, bbox.UpperRight.Y, bbox.UpperRight.Z, 1);

                    v1 = Vector4.Transform(v1, focusMatrix);
                    v0 = Vector4.Transform(v0, focusMatrix);

                    bbox.LowerLeft = new Vectorf(v0.X, v0.Y, v0.Z);
                    bbox.UpperRight = new Vectorf(v1.X, v1.Y, v1.Z);

                    bbox.Sort();
                }
            }
            else
            {
                bbox = CompleteSceneBoundingBox;
            }
            return bbox;
        }

        /// <summary>
        /// Inverts a rigid transform stored with translation in the bottom row. The 3×3 rotation is
        /// transposed and the translation becomes -(t · Rᵀ), so the result holds only when the
        /// upper 3×3 part is orthonormal, with no scale or shear.
        /// </summary>
        private void InvertMatrix(ref Matrix4 dest, ref Matrix4 src)
        {
            dest.M11 = src.M11; dest.M12 = src.M21; dest.M13 = src.M31;
            dest.M21 = src.M12; dest.M22 = src.M22; dest.M23 = src.M32;
            dest.M31 = src.M13; dest.M32 = src.M23; dest.M33 = src.M33;
            dest.M41 = -(dest.M11 * src.M41 + dest.M21 * src.M42 + dest.M31 * src.M43);
            dest.M42 = -(dest.M12 * src.M41 + dest.M22 * src.M42 + dest.M32 * src.M43);
            dest.M43 = -(dest.M13 * src.M41 + dest.M23 * src.M42 + dest.M33 * src.M43);
            dest.M14 = 0f; dest.M24 = 0f; dest.M34 = 0f; dest.M44 = 1f;
        }

        /// <summary>
        /// Paint a colored rectangle that spans the whole viewer window in the back of the other objects.
        /// </summary>
        private void DrawBackground()
        {
            // Corners in the flipped pixel space set up below, where y grows downward: (lx, ly)
            // top-left, (ux, uy) top-right, (sx, sy) bottom-right and (ox, oy) bottom-left.
            float lx = 0;
            float ly = 0;

            float ux = base.ClientRectangle.Width;
            float uy = 0;

            float sx = base.ClientRectangle.Width;
            float sy = base.ClientRectangle.Height;

            float ox = 0;
            float oy = base.ClientRectangle.Height;

            // With depth writes and depth testing disabled, the full-window quad is painted behind
            // everything drawn later and never occludes the scene. PopAttrib at the end restores
            // the state.
            GL.PushAttrib(AttribMask.AllAttribBits);
            GL.DepthMask(false);
            GL.Disable(EnableCap.DepthTest);
            GL.Disable(EnableCap.Lighting);
            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            // Ortho2D maps pixels with y up, and the scale by -1 followed by the translate by
            // -Height flips it, so y = 0 is the top edge as in WinForms. The FPS text uses the
            // same mapping.
            OpenTK.Graphics.Glu.Ortho2D(0, base.ClientRectangle.Width, 0, base.ClientRectangle.Height);
            GL.Scale(1, -1, 1);
            GL.Translate(0, -base.ClientRectangle.Height, 0);
            GL.MatrixMode(MatrixMode.Modelview);
            GL.PushMatrix();
            GL.LoadIdentity();

            GL.Begin(BeginMode.Quads);
            // Vertical runs from StartColor at the top to EndColor at the bottom, and Horizontal
            // from left to right. Any gradient type not listed emits no vertices, leaving the
            // white clear colour.
            switch (this.ColorGradient.GradientType)
            {
                case ColorGradientType.Vertical:
                    GL.Color3(this.ColorGradient.StartColor);
                    GL.Vertex2(lx, ly);
                    GL.Color3(this.ColorGradient.StartColor);
                    GL.Vertex2(ux, uy);
                    GL.Color3(this.ColorGradient.EndColor);
                    GL.Vertex2(sx, sy);
                    GL.Color3(this.ColorGradient.EndColor);
                    GL.Vertex2(ox, oy);
                    break;

                case ColorGradientType.Horizontal:
                    GL.Color3(this.ColorGradient.StartColor);
                    GL.Vertex2(lx, ly);
                    GL.Color3(this.ColorGradient.EndColor);
                    GL.Vertex2(ux, uy);
                    GL.Color3(this.ColorGradient.EndColor);
                    GL.Vertex2(sx, sy);
                    GL.Color3(this.ColorGradient.StartColor);
                    GL.Vertex2(ox, oy);
                    break;

                case ColorGradientType.Star:
                    // The middle colour is the channel average truncated to an integer; for
                    // example, 215 and 255 give 235. Star puts it on the top-left and bottom-right
                    // corners, EndColor on the top-right and StartColor on the bottom-left.
                    Color middleColor = Color.FromArgb((int)((this.ColorGradient.StartColor.R + this.ColorGradient.EndColor.R) * 0.5f),
                                                       (int)((this.ColorGradient.StartColor.G + this.ColorGradient.EndColor.G) * 0.5f),
                                                       (int)((this.ColorGradient.StartColor.B + this.ColorGradient.EndColor.B) * 0.5f));
                    GL.Color3(middleColor);
                    GL.Vertex2(lx, ly);
                    GL.Color3(this.ColorGradient.EndColor);
                    GL.Vertex2(ux, uy);
                    GL.Color3(middleColor);
                    GL.Vertex2(sx, sy);
                    GL.Color3(this.ColorGradient.StartColor);
                    GL.Vertex2(ox, oy);
                    break;

                case ColorGradientType.Diamond:
                    // Diamond blends diagonally: StartColor at the top-left, EndColor at the
                    // bottom-right, and the averaged colour on the other two corners.
                    var midColor = Color.FromArgb((int)(0.5f * (this.ColorGradient.StartColor.R + this.ColorGradient.EndColor.R)),
                                                  (int)(0.5f * (this.ColorGradient.StartColor.G + this.ColorGradient.EndColor.G)),
                                                  (int)(0.5f * (this.ColorGradient.StartColor.B + this.ColorGradient.EndColor.B)));
                    GL.Color3(this.ColorGradient.StartColor);
                    GL.Vertex2(lx, ly);
                    GL.Color3(midColor);
                    GL.Vertex2(ux, uy);
                    GL.Color3(this.ColorGradient.EndColor);
                    GL.Vertex2(sx, sy);
                    GL.Color3(midColor);
                    GL.Vertex2(ox, oy);
                    break;
            }
            GL.End();

            // Both matrix stacks are popped in the order they were pushed, so the camera matrices
            // set by SetupRC are intact for the scene.
            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Modelview);
            GL.PopMatrix();
            GL.PopAttrib();
        }

        /// <summary>
        /// Needs the parent to have loaded first. It makes the context current, sets materials and
        /// light once, and syncs the view size; only then does isLoaded become true.
        /// </summary>
        private void InitGL()
        {
            if (!this.ParentLoaded)
            {
                return;
            }
            MakeCurrent();
            InitLight();
            CheckForOpenGLError();
            CurrentView.UpdateSize(this.ClientRectangle.Width, this.ClientRectangle.Height);

            isLoaded = true;
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // The first successful paint performs GL initialization. Until it succeeds, every
            // paint draws the fallback text with GDI instead of GL.
            if (!isLoaded)
            {
                InitGL();
                if (!isLoaded)
                {
                    e.Graphics.Clear(Color.Black);
                    e.Graphics.DrawString("GL Control can not load yet", this.Font, Brushes.OrangeRed, 0, 0);
                    DebugWin.Write("GL Control can not load yet");
                    return;
                }
            }

            try
            {
                base.OnPaint(e);
                DoOpenGL(this.DrawInPickingMode);

                // The sample is the tick span between the end of this render and the end of the
                // previous paint, idle time included. For example, with Stopwatch.Frequency at
                // 10,000,000 and an average of 200,000 ticks, the counter shows 50. lastRender
                // advances on every paint, so picking-mode paints shorten the next sample.
                var timestamp = fpsTimer.ElapsedTicks;
                var renderTime = timestamp - lastRender;
                lastRender = timestamp;
                if (ShowFPS && !DrawInPickingMode)
                {
                    renderTimes.Add(renderTime);
                    if (renderTimes.Count > 50)
                        renderTimes.RemoveAt(0);
                    double averageTicksPerRenderCycle = 0;
                    foreach (var t in renderTimes)
                        averageTicksPerRenderCycle += t;
                    averageTicksPerRenderCycle = averageTicksPerRenderCycle/renderTimes.Count;
                    int fps = (int)Math.Round(Stopwatch.Frequency / averageTicksPerRenderCycle);
                    this.PrintFPS(fps);
                }

                // The FPS text is printed before the swap so that it appears in the same frame.
                SwapBuffers();

                CheckForOpenGLError();

                // Any error still pending after the swap is written to DebugWin instead of being
                // thrown.
                var error = GL.GetError();
                if (error != OpenTK.Graphics.OpenGL.ErrorCode.NoError)
                {
                    DebugWin.Write("Unhandled OGl-Error: " + error.ToString());
                }
            }
            catch (Exception ex)
            {
                // Exceptions from rendering or from DrawCustom handlers are logged and shown in
                // the control as text, so one failing frame does not crash the form.
                DebugWin.Write(ex.ToString());
                PaintErrorText(e, ex.ToString());
            }

            if (AutoInvalidate)
            {
                this.Invalidate(false);
            }
        }

        /// <summary>
        /// During a press, the object chosen at mouse down is passed to every render until
        /// EndPicking clears customPickingInfo.
        /// </summary>
        private void DoOpenGL(bool isPicking)
        {
            DoOpenGL(isPicking, customPickingInfo != null ? customPickingInfo.PickedObject : null);
        }

        private void DoOpenGL(bool isPicking, Object pickedObject)
        {
            DrawHandlerEventArgs arg = new DrawHandlerEventArgs() { Picking = isPicking, PickedObject = pickedObject };

            // Camera and projection set-up must precede RenderScene, which multiplies further
            // matrices onto the model-view matrix loaded by SetupRC.
            SetupRC();
            CheckForOpenGLError();
            RenderScene(arg);
            CheckForOpenGLError();
        }

        /// <summary>
        /// The viewport and the orthographic volume come from CurrentView. The buffers are cleared
        /// to white, including the stencil buffer, and FocusCustom is queried here so that
        /// RenderScene uses this frame's focus matrix.
        /// </summary>
        private void SetupRC()
        {
            MakeCurrent();
            GL.Viewport(0, 0, CurrentView.Width, CurrentView.Height);
            CheckForOpenGLError();
            GL.ClearColor(1, 1, 1, 1);
            
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit | ClearBufferMask.StencilBufferBit);

            CheckForOpenGLError();

            // Setup projection
            GL.MatrixMode(MatrixMode.Projection);
            // The projection is rebuilt from scratch on every frame, so changes to CurrentView
            // take effect on the next paint.
            GL.LoadIdentity();

            if (UseOrthoProjection)
            {
                GL.Ortho(CurrentView.Left, CurrentView.Right, CurrentView.Bottom, CurrentView.Top, CurrentView.Near, CurrentView.Far);
            }
            else
            {
                throw new InvalidOperationException("Only ortho projection is supported");
            }

            CheckForOpenGLError();

            // Setup camera position
            GL.MatrixMode(MatrixMode.Modelview);
            // The model-view matrix holds only the LookAt camera; the focus and WCS matrices are
            // pushed and popped around each drawing step in RenderScene.
            GL.LoadIdentity();

            Vectorf eye = CurrentView.CameraEye;
            Vectorf center = CurrentView.CameraCenter;
            Vectorf upDir = CurrentView.CameraUpDir;
            focusMatrix = Matrix4.Identity;
            if (FocusCustom != null)
            {
                FocusCustom(this, ref focusMatrix);
            }
            OpenTK.Graphics.Glu.LookAt(eye.X, eye.Y, eye.Z, center.X, center.Y, center.Z, upDir.X, upDir.Y, upDir.Z);
            CheckForOpenGLError();

            if (this.SmoothShadingEnabled)
            {
                GL.ShadeModel(ShadingModel.Smooth);
                GL.Hint(HintTarget.PointSmoothHint, SmoothingQuality);
                GL.Hint(HintTarget.LineSmoothHint, SmoothingQuality);
            }
            else
            {
                GL.ShadeModel(ShadingModel.Flat);
                GL.Hint(HintTarget.PointSmoothHint, HintMode.Fastest);
                GL.Hint(HintTarget.LineSmoothHint, HintMode.Fastest);
            }
            CheckForOpenGLError();
        }

        private void CallDrawCustom(DrawHandlerEventArgs args)
        {
            if (DrawCustom != null)
            {
                DrawCustom(this, args);
            }
        }

        private void RenderScene(DrawHandlerEventArgs args)
        {
            // Save the current attribute state.
            GL.PushAttrib(AttribMask.AllAttribBits);

            // Picking renders turn off lighting, dithering, smoothing and multisampling and use
            // flat shading, so each primitive keeps exactly the colour it was drawn with. Display
            // renders enable them.
            bool isPicking = args.Picking;
            if (!isPicking)
            {
                GL.Enable(EnableCap.Lighting);
                GL.Enable(EnableCap.Light0);
                GL.Enable(EnableCap.Dither);
                GL.ShadeModel(ShadingModel.Smooth);
                GL.Enable(EnableCap.PointSmooth);
                GL.Enable(EnableCap.LineSmooth);
                if (MultiSamplingEnabled)
                {
                    GL.Enable(EnableCap.Multisample);
                }
                else
                {
                    GL.Disable(EnableCap.Multisample);
                }
            }
            else
            {
                GL.Disable(EnableCap.Lighting);
                GL.Disable(EnableCap.Light0);
                GL.Disable(EnableCap.Dither);
                GL.ShadeModel(ShadingModel.Flat);
                GL.Disable(EnableCap.PointSmooth);
                GL.Disable(EnableCap.LineSmooth);
                GL.Disable(EnableCap.Multisample);
            }
            GL.Enable(EnableCap.DepthTest);

            // Draw gradient background
            if (!isPicking) DrawBackground();

            // The scene is drawn under the focus matrix only. The push and pop keep that matrix
            // from reaching the checkerboard and axes, which use their own combination.
            GL.PushMatrix();

            GL.MultMatrix(ref focusMatrix);

            //Call redering of actual scene
            CallDrawCustom(args);

            GL.PopMatrix();
            
            // The WCS matrix is queried again for every render and applied after the focus matrix,
            // so the checkerboard and axes follow both transforms.
            Matrix4 wcsMatrix = Matrix4.Identity;
            if (WcsCustom != null)
            {
                WcsCustom(this, ref wcsMatrix);
            }
            GL.PushMatrix();
            GL.MultMatrix(ref focusMatrix);
            GL.MultMatrix(ref wcsMatrix);
            if (!isPicking) DrawCheckerboard();
            if (this.ShowCoordinateSystem)
            {
                DrawAxes(isPicking);
            }
            
            GL.PopMatrix();

            // Draw center of rotation
            if (!isPicking && rotationCenter != null)
            {
                // The rotation-center dot is drawn with depth testing and lighting off, so it
                // stays visible through geometry, and only during display renders.
                GL.PushAttrib(AttribMask.AllAttribBits);
                GL.Disable(EnableCap.DepthTest);
                GL.Disable(EnableCap.Lighting);
                GL.PointSize(5.0f);
                GL.Color3(0f, 0f, 0f);
                GL.Begin(BeginMode.Points);
                GL.Vertex3(rotationCenter.X, rotationCenter.Y, rotationCenter.Z);
                GL.End();
                GL.PopAttrib();
            }

            if (!isPicking && ShowGnomon)
            {
                // The gnomon is created lazily during a render and disposed in Cleanup. It
                // receives the current view, the focus matrix and a freshly queried WCS matrix.
                if (this.gnomon == null)
                    this.gnomon = new Gnomon();
                Matrix4 wcs = Matrix4.Identity;
                if (WcsCustom != null)
                {
                    WcsCustom(this, ref wcs);
                }
                gnomon.ShowCross(this.CurrentView, ref this.focusMatrix, ref wcs);
            }
            //Restore to final settings
            GL.PopAttrib();
        }

        /// <summary>
        /// GDI fallback for paint failures. The text is wrapped inside a 5-pixel margin of the
        /// client area.
        /// </summary>
        private void PaintErrorText(System.Windows.Forms.PaintEventArgs e, string text)
        {
            e.Graphics.Clear(Color.Black);
            text = String.Format("OpenGL paint error!\r\n\r\n{0}", text);
            using (Font font = new Font("Arial", 9.75f))
                e.Graphics.DrawString(text, font, Brushes.OrangeRed,
                                      new RectangleF(5, 5, this.ClientRectangle.Width - 10,
                                                     this.ClientRectangle.Height - 10));
        }

        protected override void OnSizeChanged( EventArgs e )
        {
            base.OnSizeChanged( e );
            // Before loading, resizes are ignored, because InitGL reads the client size itself.
            if ( !isLoaded )
            {
                return;
            }

            CurrentView.UpdateSize( this.ClientRectangle.Width, this.ClientRectangle.Height );

            try
            {
                // Restarting the timer postpones the repaint until 2 ms after the latest resize.
                // Exceptions from the timer are swallowed.
                this.invalidationTimer.Stop();
                this.invalidationTimer.Start();
            }
            catch
            {
            }
        }

        public bool HasFocus
        {
            get;
            private set;
        }
        
        /// <summary>
        /// HasFocus mirrors the WinForms focus events and is read-only from outside.
        /// </summary>
        protected override void OnGotFocus(EventArgs args)
        {
            base.OnGotFocus(args);
            HasFocus = true;
        }
        
        protected override void OnLostFocus(EventArgs args)
        {
            base.OnLostFocus(args);
            HasFocus = false;
            // Releases that happen outside the control may never arrive, so losing focus drops all
            // button state and ends any drag through EndPicking, which raises PickMouseUpCustom.
            mouseDownLeft = false;
            mouseDownMiddle = false;
            mouseDownRight = false;
            EndPicking();
            this.Invalidate(false);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Set by WndProc while a two-finger touch gesture is active, so mouse messages during
            // the gesture neither pick nor rotate.
            if (inhibitMouseEvents) return;


            // Only the first button of a press starts picking. Pressing a second button while one
            // is held just adds its flag, which can switch the drag mode on the next move.
            bool alreadyDown = (mouseDownLeft || mouseDownMiddle || mouseDownRight);
            if (e.Button == System.Windows.Forms.MouseButtons.Left && !InihibitMouseRotation)
            {
                mouseDownLeft = true;
            }
            if (e.Button == System.Windows.Forms.MouseButtons.Middle)
            {
                mouseDownMiddle = true;
            }
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                mouseDownRight = true;
            }

            if (!alreadyDown)
            {
                mouseDownPosition = e.Location;
                pickingInfo = null;
                customPickingInfo = null;
                // Picking render for the press point. Any earlier pick results are cleared first,
                // so a stale object cannot leak into this press.
                DoOpenGL(true);
                if (PickMouseDownCustom != null)
                {
                    Object pickedObject = null;
                    PickingMouseDownCustomHandlerEventArgs pickingArgs;
                    // Loops as long as the handler sets Redraw. Each round re-renders in picking
                    // mode with the handler's PickedObject and passes that object into fresh
                    // arguments. For example, a first call returns a group with Redraw true and a
                    // second call returns one of its children with Redraw false.
                    while (true)
                    {
                        pickingArgs = new PickingMouseDownCustomHandlerEventArgs(e, mouseDownPosition.X, mouseDownPosition.Y,
                                                                ClientRectangle.Width, ClientRectangle.Height);
                        pickingArgs.PickedObject = pickedObject;

                        PickMouseDownCustom(this, pickingArgs);
                        // Check if we need to draw again. This loop is a bit special. 
                        if (!pickingArgs.Redraw)
                        {
                            break; // No more picking
                        }
                        pickedObject = pickingArgs.PickedObject;
                        DoOpenGL(true, pickedObject);
                    }
                    // The stored start point is WinX and WinY from the last arguments, so a
                    // handler can move the drag's origin.
                    this.customPickingInfo = new PickInformationHolder(pickingArgs.WinX, pickingArgs.WinY,
                                                                       pickingArgs.PickedObject, pickingArgs.TriggerPickMouseMoveEvents);
                }

                // PickPoint runs whenever custom drag handling is not requested, including when no
                // PickMouseDownCustom handler exists. It fills pickingInfo for the rotation modes.
                if (customPickingInfo == null || !customPickingInfo.UseCustomDragHandling)
                {
                    int searchPatternNumber = MousePickingArea;
                    OpenGLUtilities.PickPoint(mouseDownPosition.X, mouseDownPosition.Y, searchPatternNumber,
                                              ClientRectangle.Width, ClientRectangle.Height,
                                              out pickingInfo);
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (inhibitMouseEvents) return;

            // Releases are recorded even when InihibitMouseRotation is set, so the left flag is
            // always cleared.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                mouseDownLeft = false;
            }
            if (e.Button == System.Windows.Forms.MouseButtons.Middle)
            {
                mouseDownMiddle = false;
            }
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                mouseDownRight = false;
            }

            // The pick ends only when the last held button is released, so releasing one of two
            // buttons keeps the drag going with the remaining one.
            if (!mouseDownLeft && !mouseDownMiddle && !mouseDownRight)
            {
                EndPicking();
            }

            this.Invalidate(false);
        }

        private void EndPicking()
        {
            // PickMouseUpCustom is raised only when the custom picking loop ran for this press.
            // The cursor, mode, rotation center and both pick results are reset in every case.
            if (customPickingInfo != null && PickMouseUpCustom != null)
            {
                PickMouseUpCustom(this, new PickingMouseUpCustomHandlerEventArgs(customPickingInfo.StartX, customPickingInfo.StartY, 
                                                                                 this.lastMouseMovePosition.X, this.lastMouseMovePosition.Y, 
                                                                                 this.customPickingInfo.PickedObject));
            }
            this.Cursor = Cursors.Default;
            this.mouseMode = CurrentMouseMode.Standard;
            this.rotationCenter = null;
            this.pickingInfo = null;
            this.customPickingInfo = null;
        }

        private MouseMoveInteraction GetCurrentMouseInteraction()
        {
            // ModifierKeys is the keyboard state at the moment of the call, so modifiers pressed
            // or released mid-drag change the looked-up mode on the next move.
            return new MouseMoveInteraction()
                   {
                       LeftButtonPressed = mouseDownLeft,
                       MiddleButtonPressed = mouseDownMiddle,
                       RightButtonPressed = mouseDownRight,
                       Alt = ((ModifierKeys & Keys.Alt) == Keys.Alt),
                       Shift = ((ModifierKeys & Keys.Shift) == Keys.Shift),
                       Control = ((ModifierKeys & Keys.Control) == Keys.Control)
                   };
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Wheel messages can arrive while the cursor is outside the control, and those are
            // ignored.
            if (!ClientRectangle.Contains(e.Location))
                return;

            CurrentMouseWheelMode interactionMode;
            if (!this.InteractionsOnMouseWheel.TryGetValue(this.GetCurrentMouseInteraction(), out interactionMode))
            {
                return;
            }

            switch (interactionMode)
            {
                case CurrentMouseWheelMode.ZoomingToPosition:
                    // A positive Delta, the wheel turned away from the user, zooms with factor 0.8
                    // toward the cursor, and a negative Delta with 1.25. The inverted mode swaps
                    // the two factors.
                    float f2 = e.Delta > 0 ? defaultZoomFactor : 1.25f;
                    CameraView newView2 = CurrentView.ZoomToPosition(f2, new Vector2f(e.X, e.Y));
                    SetCameraView(newView2, false);
                    break;
                case CurrentMouseWheelMode.ZoomingToPositionInverted:
                    float f3 = e.Delta < 0 ? OpenGLViewer.defaultZoomFactor : 1.25f;
                    CameraView newView3 = CurrentView.ZoomToPosition(f3, new Vector2f(e.X, e.Y));
                    SetCameraView(newView3, false);
                    break;
            }
            this.Invalidate(false);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (inhibitMouseEvents) return;

            // Custom drag handling takes precedence over every built-in mode for the whole press,
            // as long as a move handler is attached.
            if (PickMouseMoveCustom != null && customPickingInfo != null && customPickingInfo.UseCustomDragHandling)
            {
                PickMouseMoveCustom(this, new PickingMouseMoveCustomHandlerEventArgs(customPickingInfo.StartX,
                                                                                     customPickingInfo.StartY, this.lastMouseMovePosition.X, this.lastMouseMovePosition.Y,
                                                                                     e.Location.X, e.Location.Y, this.customPickingInfo.PickedObject));
                this.Invalidate(false);
            }
            else
            {
                // The mode is looked up again on each move, so changing buttons or modifiers
                // mid-drag switches between rotating and panning.
                if (!InteractionsOnMouseMove.TryGetValue(GetCurrentMouseInteraction(), out this.mouseMode))
                {
                    mouseMode = CurrentMouseMode.Standard;
                }
                // Cleared on every move so the rotation-center dot is shown only by the rotation
                // cases below.
                this.rotationCenter = null;

                if (mouseMode != CurrentMouseMode.Standard)
                {
                    switch (mouseMode)
                    {
                        case CurrentMouseMode.RotatingPickedPointXY:
                            // With no picked point, this falls through to rotating about the
                            // camera center.
                            if (pickingInfo == null)
                            {
                                goto case CurrentMouseMode.RotatingCameraCenterXY;
                            }
                            this.Cursor = Cursors.SizeAll;
                            this.rotationCenter = pickingInfo.ScenePoint;
                            var z = 0f;
                            // Horizontal motion feeds the second rotation argument and vertical
                            // motion the first. For example, a move from (100, 100) to (110, 104)
                            // with scale 0.75 passes 3 and 7.5.
                            var first = (float)e.X - lastMouseMovePosition.X;
                            var second = ((float)e.Y - lastMouseMovePosition.Y);
                            var dx = second * MouseRotationScale;
                            var dy = first * MouseRotationScale;
                            var newView = CurrentView.Rotate(rotationCenter, dx, dy, z);
                            SetCameraView(newView, false);
                            break;
                        case CurrentMouseMode.RotatingPickedPointZ:
                            // With no picked point, this falls through to rotating about the
                            // camera center around the view axis.
                            if (pickingInfo == null)
                            {
                                goto case CurrentMouseMode.RotatingCameraCenterZ;
                            }
                            this.Cursor = Cursors.SizeAll;
                            this.rotationCenter = pickingInfo.ScenePoint;
                            // The angle is measured around the picked point projected to the
                            // screen. For example, with the point at (100, 100), a move from (200,
                            // 100), angle 0, to (100, 200), angle π/2, gives (0 - π/2) * MW_R2D =
                            // -90, passed as the third argument of Rotate.
                            Vector2f rotationPoint = OpenGLUtilities.Point3dToPoint2d(rotationCenter);
                            var a1 = Math.Atan2(lastMouseMovePosition.Y - rotationPoint.Y, lastMouseMovePosition.X - rotationPoint.X);
                            var a2 = Math.Atan2(e.Y - rotationPoint.Y, e.X - rotationPoint.X);
                            var zz = 0f;
                            var xx = 0f;
                            var yy = (float)((a1 - a2)*MW_R2D);
                            var newView2 = CurrentView.Rotate(rotationCenter, xx, zz, yy);
                            SetCameraView(newView2, false);
                            break;
                        case CurrentMouseMode.RotatingCameraCenterXY:
                            this.Cursor = Cursors.SizeAll;
                            // The camera center is used in place of a picked point, with the same
                            // mapping of horizontal and vertical deltas as the picked-point XY
                            // case.
                            this.rotationCenter = CurrentView.CameraCenter;
                            float fi = (float)((e.Y - lastMouseMovePosition.Y) * MouseRotationScale);
                            float fii = (float)((e.X - lastMouseMovePosition.X) * MouseRotationScale);
                            float x = fi;
                            float y = fii;
                            float z3 = 0.0f;
                            var newView3 = CurrentView.Rotate(rotationCenter, x, y, z3);
                            SetCameraView(newView3, false);
                            break;
                        case CurrentMouseMode.RotatingCameraCenterZ:
                            this.Cursor = Cursors.SizeAll;
                            // Same angle computation as the picked-point Z case, but around the
                            // camera center's projection.
                            this.rotationCenter = CurrentView.CameraCenter;
                            Vector2f rotationPoint2 = OpenGLUtilities.Point3dToPoint2d(rotationCenter);
                            var a3 = Math.Atan2(lastMouseMovePosition.Y - rotationPoint2.Y,
                                                             lastMouseMovePosition.X - rotationPoint2.X);
                            var a4 = Math.Atan2(e.Y - rotationPoint2.Y,
                                                               e.X - rotationPoint2.X);
                            var z5 = 0f;
                            var x5 = 0f;
                            var y5 = (float)((a3 - a4) * MW_R2D);
                            var newView4 = CurrentView.Rotate(rotationCenter, x5, z5, y5);
                            SetCameraView(newView4, false);
                            break;
                        case CurrentMouseMode.RotatingWorldCenterXY:
                            this.Cursor = Cursors.SizeAll;
                            // CameraView.WorldCenter is used here and for the keyboard rotation
                            // commands in SetCameraMode.
                            this.rotationCenter = CameraView.WorldCenter;
                            var fi2 = ((e.Y - lastMouseMovePosition.Y) * MouseRotationScale);
                            var fii2 = ((e.X - lastMouseMovePosition.X) * MouseRotationScale);
                            float x2 = fi2;
                            float y2 = fii2;
                            float z4 = 0.0f;
                            var newView5 = CurrentView.Rotate(rotationCenter, x2, y2, z4);
                            SetCameraView(newView5, false);
                            break;
                        case CurrentMouseMode.RotatingWorldCenterZ:
                            this.Cursor = Cursors.SizeAll;
                            this.rotationCenter = CameraView.WorldCenter;
                            Vector2f rotationPoint2b = OpenGLUtilities.Point3dToPoint2d(rotationCenter);
                            var a3b = Math.Atan2(lastMouseMovePosition.Y - rotationPoint2b.Y,
                                                             lastMouseMovePosition.X - rotationPoint2b.X);
                            var a4b = Math.Atan2(e.Y - rotationPoint2b.Y,
                                                               e.X - rotationPoint2b.X);
                            var z5b = 0f;
                            var x5b = 0f;
                            var y5b = (float)((a3b - a4b)*MW_R2D);
                            var newView6 = CurrentView.Rotate(rotationCenter, x5b, z5b, y5b);
                            SetCameraView(newView6, false);
                            break;
                        // Pans by the screen-space step between the previous and current mouse
                        // positions, so consecutive moves accumulate into the total drag.
                        case CurrentMouseMode.Panning:
                            this.Cursor = Cursors.SizeAll;
                            CameraView newView7 = CurrentView.PaneGlobal(new Vector2f(lastMouseMovePosition.X, lastMouseMovePosition.Y),
                                                                                 new Vector2f(e.X, e.Y));
                            SetCameraView(newView7, false);
                            break;
                        default:
                            // Reached only by a value outside the listed modes, for example an
                            // integer cast to CurrentMouseMode and stored in the dictionary.
                            throw new InvalidOperationException();
                    }
                    this.Invalidate(false);
                }
                else
                {
                    this.Cursor = Cursors.Default;
                    if (MouseOverCustom != null)
                    {
                        // A hover handler gets a fresh picking render under the cursor before it
                        // is called.
                        this.DoOpenGL(true);
                        MouseOverCustomEventArgs args = new MouseOverCustomEventArgs(e.X, e.Y, ClientRectangle.Width,
                                                                                     ClientRectangle.Height);
                        MouseOverCustom(this, args);
                        if (args.TriggerInvalidate)
                        {
                            this.Invalidate(false);
                        }
                    }
                }
            }
            // Updated on every move, including custom drags, so each delta above is measured from
            // the previous event and EndPicking reports the last position seen.
            lastMouseMovePosition = e.Location;
        }

        //Helper methods
        private void InitLight()
        {
            GL.Material(MaterialFace.Front, MaterialParameter.Ambient, front_mat_ambient);
            GL.Material(MaterialFace.Front, MaterialParameter.Shininess, front_mat_shininess);
            GL.Material(MaterialFace.Front, MaterialParameter.Specular, front_mat_specular);
            GL.Material(MaterialFace.Front, MaterialParameter.Diffuse, front_mat_diffuse);

            GL.Material(MaterialFace.Back, MaterialParameter.Ambient, front_mat_ambient_back);
            GL.Material(MaterialFace.Back, MaterialParameter.Shininess, front_mat_shininess_back);
            GL.Material(MaterialFace.Back, MaterialParameter.Specular, front_mat_specular_back);
            GL.Material(MaterialFace.Back, MaterialParameter.Diffuse, front_mat_diffuse_back);

            GL.LightModel(LightModelParameter.LightModelColorControl, (int)LightModelColorControl.SeparateSpecularColor);
            GL.Light(LightName.Light0, LightParameter.Diffuse, diffuse);
        }

        /// <summary>
        /// Display renders use pure red, green and blue for the labels. Picking renders colour
        /// every axis element with OpenGLUtilities.IdToColor(0).
        /// </summary>
        private Color XAxisColor(bool usePicking)
        {
            if (!usePicking)
            {
                return (Color.Red);
            }
            return OpenGLUtilities.IdToColor(0);
        }

        private Color YAxisColor(bool usePicking)
        {
            if (!usePicking)
            {
                return (Color.Green);
            }
            return OpenGLUtilities.IdToColor(0);
        }

        private Color ZAxisColor(bool usePicking)
        {
            if (!usePicking)
            {
                return (Color.Blue);
            }
            return OpenGLUtilities.IdToColor(0);
        }

        /// <summary>
        /// Slightly darker axis colours used for the tick marks and axis lines.
        /// </summary>
        private Color XAxisColor2(bool usePicking)
        {
            if (!usePicking)
            {
                return Color.FromArgb(204, 0, 0);
            }
            return OpenGLUtilities.IdToColor(0);
        }

        private Color YAxisColor2(bool usePicking)
        {
            if (!usePicking)
            {
                return Color.FromArgb(0, 204, 0);
            }
            return OpenGLUtilities.IdToColor(0);
        }

        private Color ZAxisColor2(bool usePicking)
        {
            if (!usePicking)
            {
                return Color.FromArgb(0, 0, 204);
            }
            return OpenGLUtilities.IdToColor(0);
        }

        private void DrawAxes(bool usePicking)
        {
            // Lighting and colour material are disabled so the lines and labels show their glColor
            // directly. PopAttrib at the end restores the state.
            GL.PushAttrib(AttribMask.AllAttribBits);
            GL.Disable(EnableCap.ColorMaterial);
            GL.Disable(EnableCap.Lighting);

            // --- Draw values ---

            float max_x = Math.Max(Math.Abs(CompleteSceneBoundingBox.LowerLeft.X), Math.Abs(CompleteSceneBoundingBox.UpperRight.X));
            float max_y = Math.Max(Math.Abs(CompleteSceneBoundingBox.LowerLeft.Y), Math.Abs(CompleteSceneBoundingBox.UpperRight.Y));
            float max_z = Math.Max(Math.Abs(CompleteSceneBoundingBox.LowerLeft.Z), Math.Abs(CompleteSceneBoundingBox.UpperRight.Z));

            // Each axis's extent is the larger absolute value of its two box bounds, so the axes
            // reach symmetrically past the farther side of the box.
            decimal deltaX, deltaY, deltaZ;

            // The tick spacing grows in ×5 steps until five times delta exceeds the extent. For
            // example, max_x = 100 tests delta = 0.2, 1, 5 and 25, stops at 25 because 100 < 125,
            // and gives deltaX = 5. An extent of 0 gives 0.04 and no ticks.
            for (decimal delta = 0.2m; ; delta *= 5.0m)
            {
                if ((decimal)max_x < delta * 5)
                {
                    deltaX = delta / 5.0m;
                    break;
                }
            }

            for (decimal delta = 0.2m; ; delta *= 5.0m)
            {
                if ((decimal)max_y < delta * 5)
                {
                    deltaY = delta / 5.0m;
                    break;
                }
            }

            for (decimal delta = 0.2m; ; delta *= 5.0m)
            {
                if ((decimal)max_z < delta * 5)
                {
                    deltaZ = delta / 5.0m;
                    break;
                }
            }

            if (ShowAxisValues)
            {
                GL.Color3(Color.Black);
                PrintAxisValue(new Vectorf(0, 0, 0), "0");
            }

            String axisLabel;
            // Ticks run from one spacing up to 1.5 × the extent on both signs. Stepping in decimal
            // keeps labels such as 0.6 exact instead of accumulating binary rounding.
            for (decimal i = deltaX; i < 1.5m * (decimal)max_x; i += deltaX)
            {
                double x = (double)i;
                if (ShowAxisValues)
                {
                    decimal i2 = (decimal)x;
                    axisLabel = i2.ToString();
                    GL.Color3(XAxisColor(usePicking));
                    PrintAxisValue(new Vectorf((float)x, 0, 0), axisLabel);
                    PrintAxisValue(new Vectorf((float)-x, 0, 0), "-" + axisLabel);
                }
                // Each X tick is a short line parallel to Z, ±2% of max_z long, at both +x and -x.
                GL.Begin(BeginMode.Lines);
                GL.Color3(XAxisColor2(usePicking));
                GL.Vertex3(x, 0, max_z*0.02f);
                GL.Vertex3(x, 0, -max_z*0.02f);

                GL.Vertex3(-x, 0, max_z*0.02f);
                GL.Vertex3(-x, 0, -max_z*0.02f);
                GL.End();
            }

            for (decimal i = deltaY; i < 1.5m * (decimal)max_y; i += deltaY)
            {
                double y = (double)i;
                if (ShowAxisValues)
                {
                    decimal i2 = (decimal)y;
                    axisLabel = i2.ToString();
                    GL.Color3(YAxisColor(usePicking));
                    PrintAxisValue(new Vectorf(0, (float)y, 0), axisLabel);
                    PrintAxisValue(new Vectorf(0, (float)-y, 0), "-" + axisLabel);
                }
                GL.Begin(BeginMode.Lines);
                GL.Color3(YAxisColor2(usePicking));
                // Y ticks are also parallel to Z, while the Z ticks below are drawn parallel to Y
                // with ±2% of max_y.
                GL.Vertex3(0d, y, max_z*0.02f);
                GL.Vertex3(0d, y, -max_z*0.02f);

                GL.Vertex3(0d, -y, max_z*0.02f);
                GL.Vertex3(0d, -y, -max_z*0.02f);
                GL.End();
            }

            for (decimal i = deltaZ; i < 1.5m * (decimal)max_z; i += deltaZ)
            {
                double z = (double)i;
                if (ShowAxisValues)
                {
                    decimal i2 = (decimal)z;
                    axisLabel = i2.ToString();
                    GL.Color3(ZAxisColor(usePicking));
                    PrintAxisValue(new Vectorf(0, 0, (float)z), axisLabel);
                    PrintAxisValue(new Vectorf(0, 0, (float)-z), "-" + axisLabel);
                }
                GL.Begin(BeginMode.Lines);
                GL.Color3(ZAxisColor2(usePicking));
                GL.Vertex3(0d, max_y*0.02f, z);
                GL.Vertex3(0d, -max_y*0.02f, z);
                GL.Vertex3(0d, max_y*0.02f, -z);
                GL.Vertex3(0d, -max_y*0.02f, -z);
                GL.End();
            }

            // End labels sit at 1.6 × the extent, just beyond the axis lines, which end at 1.5 ×.
            // They are drawn even when ShowAxisValues is false.
            GL.Color3(XAxisColor(usePicking));
            PrintAxisValue(new Vectorf(max_x*1.6f, 0, 0), "+X");
            PrintAxisValue(new Vectorf(-max_x*1.6f, 0, 0), "-X");

            GL.Color3(YAxisColor(usePicking));
            PrintAxisValue(new Vectorf(0, max_y*1.6f, 0), "+Y");
            PrintAxisValue(new Vectorf(0, -max_y*1.6f, 0), "-Y");

            GL.Color3(ZAxisColor(usePicking));
            PrintAxisValue(new Vectorf(0, 0, max_z*1.6f), "+Z");
            PrintAxisValue(new Vectorf(0, 0, -max_z*1.6f), "-Z");

            // --- Draw axes ---

            float c1 = 0f;
            // Origin offset of the axis lines, fixed at zero.
            float c2 = 0f;
            float c3 = 0f;

            GL.Begin(BeginMode.Lines);

            // x-axis is red
            float axisLength = max_x*1.5f;
            GL.Color3(XAxisColor2(usePicking));
            GL.Vertex3(axisLength + c1, c2, c3);
            GL.Vertex3(-axisLength + c1, c2, c3);

            // y-axis is green
            axisLength = max_y*1.5f;
            GL.Color3(YAxisColor2(usePicking));
            GL.Vertex3(c1, axisLength + c2, c3);
            GL.Vertex3(c1, -axisLength + c2, c3);

            // z-axis is blue
            axisLength = max_z*1.5f;
            GL.Color3(ZAxisColor2(usePicking));
            GL.Vertex3(c1, c2, axisLength + c3);
            GL.Vertex3(c1, c2, -axisLength + c3);
            GL.End();
            GL.PopAttrib();
        }

        /// <summary>
        /// One-shot timer: stopping it first means each restart in OnSizeChanged leads to exactly
        /// one repaint.
        /// </summary>
        private void invalidationTimer_Tick(object sender, EventArgs e)
        {
            invalidationTimer.Stop();
            this.Invalidate(false);
        }

        /// <summary>
        /// Draw the grid on the canvas. The grid is implemented by drawing a checkerboard pattern parallel to the XY-plane below the scene.
        /// </summary>
        private void DrawCheckerboard()
        {
            // Only called for display renders, after the focus and WCS matrices are applied.
            if ( !this.ShowCheckerboard )
            {
                return;
            }

            GL.PushAttrib(AttribMask.AllAttribBits);
            GL.Disable(EnableCap.Lighting);

            // Cells are blended at alpha 0.2 with depth writes off, so the board tints what lies
            // behind it without hiding geometry drawn later.
            GL.Enable(EnableCap.Blend);
            GL.DepthMask(false);
            GL.BlendFunc(OpenTK.Graphics.OpenGL.BlendingFactorSrc.SrcAlpha,
                         OpenTK.Graphics.OpenGL.BlendingFactorDest.OneMinusSrcAlpha);

            // The board spans ±1.5 × MaxExtent around the origin, in patternNum cells per side.
            // For example, MaxExtent 200 gives size 300 and cells 30 units wide from -300 to 300.
            float size = CompleteSceneBoundingBox.MaxExtent*1.5f;
            float res = 2*size/patternNum;
            // Min followed by Max against 0.1 leaves zOffset2 at 0.1 for any finite input, so the
            // board lies 0.1 below the box's lowest Z.
            float zOffset2 = Math.Min(0.1f, Math.Abs(this.CompleteSceneBoundingBox.LowerLeft.Z*1.1f));
            zOffset2 = Math.Max(0.1f, zOffset2);

            float zOffset = this.CompleteSceneBoundingBox.LowerLeft.Z - zOffset2;

            // This first pass draws the darker cells, where i + j is odd. The second pass fills
            // the cells where i + j is even.
            for (int i = 0; i < patternNum; i += 1)
            {
                int start = (i%2 == 0) ? 1 : 0;
                for (int j = start; j < patternNum; j += 2)
                {
                    float x = -size + j*res;
                    float y = -size + i*res;
                    float a = x + res;
                    float b = y;
                    float c = x + res;
                    float d = y + res;
                    float e = x;
                    float f = d;
                    GL.Begin(BeginMode.Quads);
                    GL.Color4(0.7f, 0.7f, 0.7f, 0.2f);
                    GL.Vertex3(x, y, zOffset);
                    GL.Vertex3(a, b, zOffset);
                    GL.Vertex3(c, d, zOffset);
                    GL.Vertex3(e, f, zOffset);
                    GL.End();
                }
            }

            for (int i = 0; i < patternNum; i += 1)
            {
                int start = (i%2 == 0) ? 0 : 1;
                for (int j = start; j < patternNum; j += 2)
                {
                    float x = -size + j*res;
                    float y = -size + i*res;
                    float a = x + res;
                    float b = y;
                    float c = x + res;
                    float d = y + res;
                    float e = x;
                    float f = d;
                    GL.Begin(BeginMode.Quads);
                    GL.Color4(0.95f, 0.95f, 0.95f, 0.2f);
                    GL.Vertex3(x, y, zOffset);
                    GL.Vertex3(a, b, zOffset);
                    GL.Vertex3(c, d, zOffset);
                    GL.Vertex3(e, f, zOffset);
                    GL.End();
                }
            }

            GL.PopAttrib();
        }

        /// <summary>
        /// Reads and discards the pending GL error flag, so a later GL.GetError sees only errors
        /// raised after this call.
        /// </summary>
        private void CheckForOpenGLError()
        {
            GL.GetError();
        }

        [Conditional("DEBUG")]
        private void DebgugWinOnOpenGLError(ErrorCode code)
        {
        }

        /// <summary>
        /// ConditionalAttribute removes calls to this method from builds without the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        private void ThrowExceptionOnOpenGLError(ErrorCode code)
        {
            if (code != ErrorCode.NoError)
            {
                throw new InvalidOperationException("OpenGL function call failed: " + Enum.GetName(typeof(ErrorCode), code));
            }
        }

        /// <summary>
        /// Must be called while the window and context still exist. It detaches the animator,
        /// disposes the lazily created GL objects with the context current, and raises
        /// CleanupCustom. Clearing isLoaded silences the finalizer, and a later paint would run
        /// InitGL again.
        /// </summary>
        public void Cleanup()
        {
            if (animator != null)
            {
                animator.Animate -= new CameraAnimator.AnimateEventHandler(animator_Animate);
                animator = null;
            }

            if (isLoaded)
            {
                MakeCurrent();

                if (axisValuePrinter != null)
                {
                    axisValuePrinter.Dispose();
                    axisValuePrinter = null;
                }
                if (fpsPrinter != null)
                {
                    fpsPrinter.Dispose();
                    fpsPrinter = null;
                }
                if (gnomon != null)
                {
                    gnomon.Dispose();
                    gnomon = null;
                }

                if (this.CleanupCustom != null)
                {
                    CleanupCustom(this, EventArgs.Empty);
                }

                isLoaded = false;
            }
        }

        /// <summary>
        /// Created lazily inside a render, when a context is current. The text is placed at a 3D
        /// position under the current matrices.
        /// </summary>
        private void PrintAxisValue(Vectorf pos, String text)
        {
            if (axisValuePrinter == null)
            {
                axisValuePrinter = new OpenGLText();
            }
            axisValuePrinter.Print(pos, text);
        }

        private void PrintFPS(int fps)
        {
            if (this.fpsPrinter == null)
            {
                fpsPrinter = new OpenGLText(new Font("Consolas", 20.0f, FontStyle.Bold));
            }
            // The format right-aligns the value in three characters, so 7 prints as "  7" and the
            // text width stays steady as the rate changes.
            var fpsStr = String.Format("{0,3:0}", fps);
            {
                // Draws in top-left-origin pixel space, like DrawBackground, with depth testing
                // off so the counter always lies on top.
                GL.PushAttrib(AttribMask.AllAttribBits);
                GL.DepthMask(false);
                GL.Disable(EnableCap.Lighting);
                GL.Disable(EnableCap.DepthTest);

                GL.MatrixMode(MatrixMode.Projection);
                GL.PushMatrix();
                GL.LoadIdentity();
                OpenTK.Graphics.Glu.Ortho2D(0, ClientRectangle.Width, 0, ClientRectangle.Height);
                GL.Scale(1, -1, 1);
                GL.Translate(0, -ClientRectangle.Height, 0);
                GL.MatrixMode(MatrixMode.Modelview);
                GL.PushMatrix();
                GL.LoadIdentity();
                GL.Color3(FPSTextColor);
                fpsPrinter.Print(new Vectorf(FPSLocation.X, FPSLocation.Y, 0), fpsStr);
                GL.PopMatrix();
                GL.MatrixMode(MatrixMode.Projection);
                GL.PopMatrix();
                GL.MatrixMode(MatrixMode.Modelview);
                GL.PopAttrib();
            }
        }

        /// <summary>
        /// Maps toolbar-style commands onto CameraView operations. The pan steps are ±2 in
        /// PaneLocal and the rotate steps ±2 about the world center; the zoom factors match the
        /// wheel.
        /// </summary>
        public void SetCameraMode(CameraModes command, bool animate)
        {
            switch (command)
            {
                case OpenGLViewer.CameraModes.ZoomIn:
                    {
                        var newView1Z = CurrentView.Zoom(defaultZoomFactor);
                        SetCameraView(newView1Z, animate);
                        this.Invalidate();
                        break;
                    }
                case OpenGLViewer.CameraModes.ZoomOut:
                    {
                        var newView2Z = CurrentView.Zoom(1.25f);
                        SetCameraView(newView2Z, animate);
                        this.Invalidate();
                        break;
                    }
                case OpenGLViewer.CameraModes.PaneUp:
                    {
                        var param1 = new Vector2f(0, 2);
                        var newView3 = CurrentView.PaneLocal(param1);
                        SetCameraView(newView3, animate);
                        this.Invalidate();
                        break;
                    }
                case OpenGLViewer.CameraModes.PaneDown:
                    {
                        var param2 = new Vector2f(0, -2);
                        var newView4 = CurrentView.PaneLocal(param2);
                        SetCameraView(newView4, animate);
                        this.Invalidate();
                        break;
                    }
                case OpenGLViewer.CameraModes.PaneLeft:
                    {
                        var param3 = new Vector2f(-2, 0);
                        var newView5 = CurrentView.PaneLocal(param3);
                        SetCameraView(newView5, animate);
                        this.Invalidate();
                        break;
                    }
                case OpenGLViewer.CameraModes.PaneRight:
                    {
                        var param4 = new Vector2f(2, 0);
                        var newView6 = CurrentView.PaneLocal(param4);
                        SetCameraView(newView6, animate);
                        this.Invalidate();
                        break;
                    }
                case OpenGLViewer.CameraModes.RotateCenterUp:
                    {
                        var newView = CurrentView.Rotate(CameraView.WorldCenter, -2, 0, 0);
                        SetCameraView(newView, animate);
                        this.Invalidate();
                        break;
                    }
                case OpenGLViewer.CameraModes.RotateCenterDown:
                    {
                        var newView = CurrentView.Rotate(CameraView.WorldCenter, 2, 0, 0);
                        SetCameraView(newView, animate);
                        this.Invalidate();
                        break;
                    }
                case OpenGLViewer.CameraModes.RotateCenterLeft:
                    {
                        var newView = CurrentView.Rotate(CameraView.WorldCenter, 0, -2, 0);
                        SetCameraView(newView, animate);
                        this.Invalidate();
                        break;
                    }
                case OpenGLViewer.CameraModes.RotateCenterRight:
                    {
                                            var newView = CurrentView.Rotate(CameraView.WorldCenter, 0, 2, 0);
                                            SetCameraView(newView, animate);
                                            this.Invalidate();
                        break;
                    }
                case OpenGLViewer.CameraModes.ViewFront:
                case OpenGLViewer.CameraModes.ViewFrontAndFit:
                    {
                        // Each view case gives a view direction and an up direction in world axes.
                        // ApplyNewView rotates both by the WCS matrix before use.
                        var viewDir = new Vectorf(0, -1, 0);
                        var upDir = new Vectorf(0, 0, 1);
                        ApplyNewView(viewDir, upDir, command == OpenGLViewer.CameraModes.ViewFrontAndFit, animate);
                        break;
                    }
                case OpenGLViewer.CameraModes.ViewBack:
                case OpenGLViewer.CameraModes.ViewBackAndFit:
                    {
                        var viewDir = new Vectorf(0, 1, 0);
                        var upDir = new Vectorf(0, 0, 1);
                        ApplyNewView(viewDir, upDir, command == OpenGLViewer.CameraModes.ViewBackAndFit, animate);
                        break;
                    }
                case OpenGLViewer.CameraModes.ViewTop:
                case OpenGLViewer.CameraModes.ViewTopAndFit:
                    {
                        var viewDir = new Vectorf(0, 0, 1);
                        var upDir = new Vectorf(0, 1, 0);
                        ApplyNewView(viewDir, upDir, command == OpenGLViewer.CameraModes.ViewTopAndFit, animate);
                        break;
                    }
                case OpenGLViewer.CameraModes.ViewBottom:
                case OpenGLViewer.CameraModes.ViewBottomAndFit:
                    {
                        var viewDir = new Vectorf(0, 0, -1);
                        var upDir = new Vectorf(0, -1, 0);
                        ApplyNewView(viewDir, upDir, command == OpenGLViewer.CameraModes.ViewBottomAndFit, animate);
                        break;
                    }
                case OpenGLViewer.CameraModes.ViewLeft:
                case OpenGLViewer.CameraModes.ViewLeftAndFit:
                    {
                        var viewDir = new Vectorf(-1, 0, 0);
                        var upDir = new Vectorf(0, 0, 1);
                        ApplyNewView(viewDir, upDir, command == OpenGLViewer.CameraModes.ViewLeftAndFit, animate);
                        break;
                    }
                case OpenGLViewer.CameraModes.ViewRight:
                case OpenGLViewer.CameraModes.ViewRightAndFit:
                    {
                        var viewDir = new Vectorf(1, 0, 0);
                        var upDir = new Vectorf(0, 0, 1);
                        ApplyNewView(viewDir, upDir, command == OpenGLViewer.CameraModes.ViewRightAndFit, animate);
                        break;
                    }
                case OpenGLViewer.CameraModes.ViewIso:
                case OpenGLViewer.CameraModes.ViewIsoAndFit:
                    {
                        // The iso up vector is perpendicular to the view direction: (1, -1, 1) ·
                        // (-1, 1, 2) = -1 - 1 + 2 = 0.
                        var viewDir = new Vectorf(1, -1, 1);
                        var upDir = new Vectorf(-1, 1, 2);
                        ApplyNewView(viewDir, upDir, command == OpenGLViewer.CameraModes.ViewIsoAndFit, animate);
                        break;
                    }
                case OpenGLViewer.CameraModes.ViewFit:
                    {
                        var newView = CurrentView.FitToScreen(GetBoundingBox());
                        SetCameraView(newView, animate);
                        this.Invalidate();
                        break;
                    }
                default:
                    {
                        // All defined CameraModes values are handled above, so this is reached
                        // only by values cast from outside the enum.
                        throw new NotImplementedException(Enum.GetName(typeof(CameraModes), command) + " is not yet implemented");
                    }
            }
        }

        /// <summary>
        /// With w = 0, the WCS transform rotates the directions but ignores the matrix's
        /// translation. Fitting uses GetBoundingBox, so it includes the focus transform when a
        /// custom box exists.
        /// </summary>
        private void ApplyNewView(Vectorf viewDirection, Vectorf upDir, bool fitToScreen, bool animate)
        {
            Matrix4 wcsMatrix = Matrix4.Identity;
            if (WcsCustom != null)
            {
                WcsCustom(this, ref wcsMatrix);
                Vector4 viewDir = new Vector4(viewDirection.X, viewDirection.Y, viewDirection.Z, 0);
                Vector4 up = new Vector4(upDir.X, upDir.Y, upDir.Z, 0);
                viewDir = Vector4.Transform(viewDir, wcsMatrix);
                up = Vector4.Transform(up, wcsMatrix);
                viewDirection = new Vectorf(viewDir.X, viewDir.Y, viewDir.Z);
                upDir = new Vectorf(up.X, up.Y, up.Z);
            }

            CameraView newView = CurrentView.SetViewDirUp(viewDirection, upDir);
            if (fitToScreen)
            {
                newView = newView.FitToScreen(GetBoundingBox());
            }
            SetCameraView(newView, animate);
            this.Invalidate();
        }

        /// <summary>
        /// The same Label instance is added only once. Showing it again just refreshes the panel.
        /// </summary>
        public void ShowMessage(Label label)
        {
            if (!messageLayoutPanel.Controls.Contains(label))
            {
                messageLayoutPanel.Controls.Add(label);
            }
            UpdateMessageLabel();
        }

        /// <summary>
        /// Returns the first label whose text matches exactly, or null when none does.
        /// </summary>
        private Label FindMessage(string message)
        {
            Label messageFound = null;
            foreach (Control control in messageLayoutPanel.Controls)
            {
                if (control is Label)
                {
                    Label label = (Label) control;
                    if (label.Text.Equals(message))
                    {
                        messageFound = label;
                        break;
                    }
                }
            }
            return messageFound;
        }

        public void HideMessage(Label label)
        {
            if (messageLayoutPanel.Controls.Contains(label))
            {
                messageLayoutPanel.Controls.Remove(label);
                UpdateMessageLabel();
            }
        }

        public void HideMessage(string message)
        {
            HideMessage(FindMessage(message));
        }

        public void HideAllMessages()
        {
            messageLayoutPanel.Controls.Clear();
            UpdateMessageLabel();
        }

        /// <summary>
        /// The panel is hidden whenever it holds no labels, so an empty white box never covers the
        /// view.
        /// </summary>
        private void UpdateMessageLabel()
        {
            messageLayoutPanel.Visible = (messageLayoutPanel.Controls.Count != 0);
            messageLayoutPanel.Refresh();
        }

        /// <summary>
        /// View captured at the start of a touch gesture. Zoom, rotate and two-finger updates are
        /// computed from it rather than compounded on every message; setting it to null starts a
        /// new baseline.
        /// </summary>
        private CameraView oldView = null;
        private System.Drawing.Point oldCenter = new System.Drawing.Point();
        /// <summary>
        /// Finger distance from the first zoom message of the legacy gesture.
        /// </summary>
        private double firstLength = 0;
        private double firstAngle = 0;
        private OpenGLUtilities.PickingInfo info = null;

        /// <summary>
        /// Set when a second touch pointer goes down and cleared only when every pointer is up, so
        /// lifting one finger keeps mouse messages suppressed.
        /// </summary>
        private bool isInZoomPanMode = false;

        /// <summary>
        /// Sum of the finger distances from their centroid at the start of a two-pointer gesture.
        /// </summary>
        private float oldLength = 0;


        /// <summary>
        /// True from version 6.2 on, 10.0 included; older versions take the legacy WM_GESTURE path.
        /// </summary>
        private static readonly bool SupportsNewGestureAPI = Environment.OSVersion.Version >= new Version(6, 2);
        /// <summary>
        /// Latest touch pointer info keyed by pointer id, filled from WM_POINTERDOWN and
        /// WM_POINTERUPDATE and removed on WM_POINTERUP.
        /// </summary>
        Dictionary<UInt32, GestureInterop.PointerInfo> pointerInfos = new Dictionary<uint, GestureInterop.PointerInfo>();
        /// <summary>
        /// Makes OnMouseDown, OnMouseUp and OnMouseMove return early while a zoom or pan gesture is
        /// active. The wheel handler does not check it.
        /// </summary>
        bool inhibitMouseEvents = false;

        /// <summary>
        /// DPI ratio computed in OpenGLViewer_Load; it stays 1.0 if that computation fails.
        /// </summary>
        float fontScaleFactor = 1.0f;

        /// <summary>
        /// The first call only records the baseline. Later calls zoom oldView by firstLength /
        /// length. For example, fingers going from 200 apart to 400 give 0.5 toward the gesture
        /// center. CurrentView is assigned directly, so CameraViewChanged is not raised.
        /// </summary>
        private void ZoomGesture(Point center, double length)
        {
            if (oldView == null)
            {
                oldView = CurrentView;
                firstLength = length;
            }
            else
            {
                var k = (float)(firstLength / length);
                CurrentView = oldView.ZoomToPosition(k, new Vector2f(center.X, center.Y));
            }
            this.Invalidate(false);
        }

        /// <summary>
        /// The first call records the baseline view and a pick under the gesture center. Later
        /// calls rotate oldView's up direction by the total angle reported for the gesture.
        /// </summary>
        private void RotateGesture(Point center, double angleRad)
        {
            if (oldView == null)
            {
                oldView = CurrentView;

                if (!OpenGLUtilities.PickPoint(center.X, center.Y, out info))
                {
                    info = null;
                }
            }
            else
            {
                CurrentView = oldView.RotateCameraUpDir((float) (angleRad));
            }
            this.Invalidate(false);
        }

        /// <summary>
        /// Returns false when GetGestureInfo fails, in which case WndProc passes the message on to
        /// the base class. Otherwise the gesture handle is closed after handling and true marks the
        /// message as handled.
        /// </summary>
        private bool DecodeGesture(ref System.Windows.Forms.Message m)
        {
            LegacyGestureData.GestureInfo gi = new LegacyGestureData.GestureInfo();

            gi.Size = LegacyGestureData.GestureInfoSize;

            if (LegacyGestureData.GetGestureInfo(m.LParam, ref gi) == false)
            {
                return false;
            }

            switch ((GestureInterop.Flag)gi.Id)
            {
                case GestureInterop.Flag.GID_END:
                    // GID_END clears the baseline so the next zoom or rotate gesture starts from
                    // the view at that moment.
                    oldView = null;
                    break;
                case GestureInterop.Flag.GID_ZOOM:
                    {
                        // The lower 32 bits of the arguments hold the zoom distance. The location
                        // arrives in screen coordinates and is converted to client coordinates.
                        double doubleArgs = gi.Arguments & 0xFFFFFFFF;
                        Point pt = new Point((int)gi.Location.X, (int)gi.Location.Y);
                        pt = this.PointToClient(pt);
                        ZoomGesture(pt, doubleArgs);
                        break;
                    }
                case GestureInterop.Flag.GID_PAN:
                    {
                        switch (gi.Flags)
                        {
                            // The first pan message only stores the anchor. Each later message
                            // pans from the anchor to the new point and moves the anchor along, so
                            // the steps add up to the total drag.
                            case (int)GestureInterop.Flag.GF_BEGIN:
                                _ptFirst.X = (int)gi.Location.X;
                                _ptFirst.Y = (int)gi.Location.Y;
                                _ptFirst = this.PointToClient(_ptFirst);
                                break;
                            default:
                                _ptSecond.X = (int)gi.Location.X;
                                _ptSecond.Y = (int)gi.Location.Y;
                                _ptSecond = this.PointToClient(_ptSecond);
                                var newView9 = CurrentView.PaneGlobal(new Vector2f(_ptFirst.X, _ptFirst.Y), new Vector2f(_ptSecond.X, _ptSecond.Y));
                                    SetCameraView(newView9, false);
                                    Invalidate();
                                    _ptFirst = _ptSecond;
                                break;
                        }
                        break;
                    }
                case GestureInterop.Flag.GID_ROTATE:
                    {
                        // The rotation center reuses _ptFirst, which overwrites any pan anchor.
                        _ptFirst.X = (int)gi.Location.X;
                        _ptFirst.Y = (int)gi.Location.Y;
                        _ptFirst = this.PointToClient(_ptFirst);
                        double angleRad = LegacyGestureData.ArgToRadians(gi.Arguments & 0xFFFFFFFF);
                        RotateGesture(_ptFirst, angleRad);
                        break;
                        
                    }
                default:
                    break;
            }

            LegacyGestureData.CloseGestureInfoHandle(m.LParam);

            return true;
        }

        /// <summary>
        /// Walks up the parent chain and returns null when the control is not hosted in a Form.
        /// </summary>
        private Form GetParentForm()
        {
            Control control = Parent;
            while (control != null && !(control is Form))
            {
                control = control.Parent;
            }
            return control as Form;
        }

        protected override void WndProc(ref Message m)
        {
            bool zoomPanGesture = false;
            try
            {
                // GesturesEnabled defaults to false, so until a host sets it every message goes
                // straight to base.WndProc.
                if (GesturesEnabled)
                {
                    if (SupportsNewGestureAPI)
                    {
                        switch (m.Msg)
                        {
                            case GestureInterop.WM_POINTERUPDATE:
                            case GestureInterop.WM_POINTERDOWN:
                            case GestureInterop.WM_POINTERUP:

                                UInt32 pointerId = GestureInterop.GetPointerIdFromWParam(m.WParam.ToInt32());

                                GestureInterop.PointerInfo pointerInfo = new GestureInterop.PointerInfo();
                                bool pointerInfoRetrieved = GestureInterop.GetPointerInfo(pointerId, ref pointerInfo);

                                // Only touch pointers are tracked. Any other pointer type leaves
                                // zoomPanGesture false, which also clears inhibitMouseEvents.
                                if (pointerInfo.PointerType == GestureInterop.PointerInputType.Touch)
                                {
                                    switch (m.Msg)
                                    {
                                        case GestureInterop.WM_POINTERDOWN:
                                            if (pointerInfoRetrieved)
                                            {
                                                pointerInfos.Add(pointerId, pointerInfo);
                                            }

                                            // The second finger switches into zoom/pan mode. Both
                                            // down and up reset oldView so the baseline is
                                            // captured again with the current set of fingers.
                                            if (pointerInfos.Count == 2)
                                            {
                                                isInZoomPanMode = true;
                                            }
                                            oldView = null;
                                            break;
                                        case GestureInterop.WM_POINTERUPDATE:
                                            if (pointerInfoRetrieved)
                                            {
                                                pointerInfos[pointerId] = pointerInfo;
                                            }
                                            break;
                                        case GestureInterop.WM_POINTERUP:
                                            pointerInfos.Remove(pointerId);
                                            if (pointerInfos.Count == 0)
                                            {
                                                isInZoomPanMode = false;
                                            }
                                            oldView = null;
                                            break;
                                    }

                                    // With exactly two tracked touches, each pointer message
                                    // updates pan and zoom. With three or more, no update happens.
                                    if (pointerInfos.Count == 2)
                                    {
                                        HandlePointerPanZoomUpdate();
                                    }

                                    zoomPanGesture = isInZoomPanMode;
                                }
                                inhibitMouseEvents = zoomPanGesture;
                                break;
                        }

                    }
                    else
                    {
                        switch (m.Msg)
                        {
                            case GestureInterop.WM_GESTURE:
                                zoomPanGesture = DecodeGesture(ref m);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            // A handled zoom/pan message is not passed to base.WndProc, and its result is set
            // instead: 0 on the pointer path and 1 on the WM_GESTURE path.
            if (!zoomPanGesture)
            {
                base.WndProc(ref m);
            }
            if (zoomPanGesture)
            {
                int result = SupportsNewGestureAPI ? 0 : 1;
                m.Result = new IntPtr(result);
            }
        }

        /// <summary>
        /// On the first update, the centroid of the two raw pixel locations and their summed
        /// distance from it become the baseline. Later updates pan oldView from the old centroid to
        /// the new one and then zoom by oldLength / accum. For example, fingers at client x = 100
        /// and 300 give a centroid of 200 and a spread of 200; moving them to 50 and 350 gives 200
        /// / 300 ≈ 0.67.
        /// </summary>
        private void HandlePointerPanZoomUpdate()
        {
            if (pointerInfos.Count == 2)
            {
                if (oldView == null)
                {
                    this.oldView = CurrentView;
                    Point p = new Point(0, 0);
                    foreach (var pi in pointerInfos)
                    {
                        p.X += pi.Value.PixelLocationRaw.X;
                        p.Y += pi.Value.PixelLocationRaw.Y;
                    }
                    // Integer division truncates the centroid to whole pixels before converting it
                    // from screen to client coordinates.
                    p.X = p.X / pointerInfos.Count;
                    p.Y = p.Y / pointerInfos.Count;
                    this.oldCenter = this.PointToClient(p);
                    double accum = 0;
                    foreach (var pi in pointerInfos)
                    {
                        var point = this.PointToClient(new Point(pi.Value.PixelLocationRaw.X, pi.Value.PixelLocationRaw.Y));
                        int deltaX = point.X - oldCenter.X;
                        int deltaY = point.Y - oldCenter.Y;
                        accum += Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
                    }
                    this.oldLength = (float)accum;
                }
                else
                {
                    Point p = new Point(0, 0);
                    foreach (var pi in pointerInfos)
                    {
                        p.X += pi.Value.PixelLocationRaw.X;
                        p.Y += pi.Value.PixelLocationRaw.Y;
                    }
                    p.X = p.X / pointerInfos.Count;
                    p.Y = p.Y / pointerInfos.Count;
                    var center = this.PointToClient(p);
                    double accum = 0;
                    foreach (var pi in pointerInfos)
                    {
                        var point = this.PointToClient(new Point(pi.Value.PixelLocationRaw.X, pi.Value.PixelLocationRaw.Y));
                        int deltaX = point.X - center.X;
                        int deltaY = point.Y - center.Y;
                        accum += Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
                    }

                    // compute pan
                    CameraView newView = this.oldView.PaneGlobal(new Vector2f(oldCenter.X, oldCenter.Y) / fontScaleFactor, new Vector2f(center.X, center.Y) / fontScaleFactor);
                    // Both the pan and the zoom work from oldView rather than CurrentView, so each
                    // update replaces the previous one instead of compounding it. Coordinates are
                    // divided by fontScaleFactor before use.
                    newView = newView.ZoomToPosition(((float)this.oldLength / (float)accum), new Vector2f(center.X, center.Y) / fontScaleFactor);
                    SetCameraView(newView, false);

                    this.Invalidate(false);
                }
            }
        }

        /// <summary>
        /// Anchor and current point of the legacy pan gesture, in client coordinates.
        /// </summary>
        private Point _ptFirst = new Point();
        private Point _ptSecond = new Point();

        public bool GesturesEnabled { get; set; }

        FlowLayoutPanel messageLayoutPanel = null;

        /// <summary>
        /// Created lazily by SetCameraView on the first animated change, with animator_Animate
        /// attached, and detached in Cleanup.
        /// </summary>
        private CameraAnimator animator = null;

        private GestureInteractionContext interactionContext;

        /// <summary>
        /// Created lazily in RenderScene when ShowGnomon is set and disposed in Cleanup.
        /// </summary>
        private Gnomon gnomon = null;
    }
}
