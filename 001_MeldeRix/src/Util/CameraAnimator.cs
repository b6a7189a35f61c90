/*
 * Queues camera moves and plays them one after another on a background worker, raising Animate
 * with interpolated views. AddAnimation appends to a list shared under a lock, sets a flag that
 * cuts short the move in progress, and starts the worker if it is idle. The worker takes moves
 * from the front of the list and, for each, repeatedly raises Animate with From interpolated
 * toward To by elapsed time, then raises it once with To. Animate handlers therefore run on the
 * worker's thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using MeldeRix.Graphics.OpenGL;

namespace MeldeRix.Util
{
    public class CameraAnimator
    {
        #region Members
        #region Events
        public event AnimateEventHandler Animate;
        #endregion

        #region Private Variables
        private List<CameraAnimation> cameraAnimations = new List<CameraAnimation>();
        private BackgroundWorker bgwCameraAnimator = new BackgroundWorker();
        /// <summary>
        /// Set by AddAnimation and cleared when the worker takes the next move; while it is true,
        /// the current move's loop stops and jumps straight to its To view.
        /// </summary>
        private bool interruptAnimation = false;
        #endregion
        #endregion

        #region Constructor
        public CameraAnimator()
        {
            bgwCameraAnimator.WorkerSupportsCancellation = true;
            bgwCameraAnimator.DoWork += new DoWorkEventHandler(bgwCameraAnimator_DoWork);
            bgwCameraAnimator.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwCameraAnimator_RunWorkerCompleted);
        }
        #endregion

        #region Public Methods
        public void AddAnimation(CameraAnimation animation)
        {
            // Setting the flag makes a running move finish at its To view at once, so the newly
            // queued move starts without waiting out the full duration.
            interruptAnimation = true;
            lock (cameraAnimations)
            {
                cameraAnimations.Add(animation);
            }
            // If the worker is finishing its last pass, IsBusy can still be true; its completion
            // then starts it again for the new move.
            if (!bgwCameraAnimator.IsBusy)
                bgwCameraAnimator.RunWorkerAsync();
        }
        #endregion

        #region Private Methods
        private void bgwCameraAnimator_DoWork(object sender, DoWorkEventArgs e)
        {
            // An exception, including one thrown by an Animate handler, silently ends this pass;
            // the completion handler then restarts the worker if moves remain.
            try
            {
                while (true)
                {
                    CameraAnimation cameraAnimation;

                    lock (cameraAnimations)
                    {
                        if (cameraAnimations.Count == 0)
                            return;

                        cameraAnimation = cameraAnimations[0];
                        cameraAnimations.RemoveAt(0);
                    }
                    // Cleared after dequeuing so that the flag set when this very move was added
                    // does not stop it immediately.
                    interruptAnimation = false;

                    int animationLength = cameraAnimation.AnimationLength;

                    // Moves with a length of zero or less are skipped without any Animate call,
                    // not even for To.
                    if (animationLength > 0)
                    {
                        if (CanInterpolateEasily(cameraAnimation))
                        {
                            float time = 0;
                            Stopwatch stopwatch = Stopwatch.StartNew();

                            while (true)
                            {
                                if (interruptAnimation)
                                    break;

                                // Example: with a length of 500 ms and 125 ms elapsed, Interpolate
                                // receives 0.25.
                                time = stopwatch.ElapsedMilliseconds;
                                if (Animate != null)
                                {
                                    // Breaking before raising keeps the fraction below 1; the
                                    // exact To view is sent after the loop, for both timeouts and
                                    // interrupts.
                                    if (time >= animationLength)
                                        break;
                                    Animate(this, cameraAnimation.From.Interpolate(cameraAnimation.To,time / animationLength));
                                }
                            }
                            if (Animate != null)
                                Animate(this, cameraAnimation.To);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        private void bgwCameraAnimator_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lock (cameraAnimations)
            {
                // Picks up moves that AddAnimation queued while the worker still reported busy.
                if (cameraAnimations.Count > 0 && !bgwCameraAnimator.IsBusy)
                    bgwCameraAnimator.RunWorkerAsync();
            }
        }
        private bool CanInterpolateEasily(CameraAnimation animation)
        {
            return true;
        }
        #endregion

        #region Delegates
        public delegate void AnimateEventHandler(object sender, CameraView cameraView);
        #endregion

        #region Structs
        public struct CameraAnimation
        {
            public CameraView From { get; set; }
            public CameraView To { get; set; }
            /// <summary>
            /// Milliseconds, compared against the stopwatch's elapsed milliseconds.
            /// </summary>
            public int AnimationLength { get; set; }
        }
        #endregion
    }
}
