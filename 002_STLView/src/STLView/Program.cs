/*
 * Shows a loader window on a background thread while the main form is created and run on the UI
 * thread. Once the main form is first shown, the loader is closed on its own thread and the main
 * form is pulled to the foreground.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;

namespace STLView
{
    static class Program
    {
        static FormLoader loaderForm;
        static FormMain mainForm;

        static string[] _startupParameters;
        public static string[] StartupParameters { get { return _startupParameters; } private set { _startupParameters = value; } }

        /// <summary>
        /// Die Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main(string[] parameters)
        {
            StartupParameters = parameters;

            // my init code
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            //prepare loader
            loaderForm = new FormLoader();
            BackgroundWorker loaderWorker = new BackgroundWorker();
            loaderWorker.DoWork += bgw_DoWork;
            // The loader runs modally on the worker's thread, so it has its own message loop,
            // separate from the main form's.
            loaderWorker.RunWorkerAsync();

            // show main form
            mainForm = new FormMain();
            mainForm.Shown += new EventHandler(form_Shown);
            Application.Run(mainForm);
        }

        private static void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            loaderForm.ShowDialog();
        }

        private static void form_Shown(object sender, EventArgs e)
        {
            // close loader, once the worker has made its window: Invoke needs the handle
            SpinWait.SpinUntil(() => loaderForm.IsHandleCreated);
            // Close has to run on the loader's own thread, so it goes through Invoke, which waits
            // until it has finished.
            loaderForm.Invoke(new Action(() => { loaderForm.Close(); }));

            // un-minimize the form and become the focus
            mainForm.Focus();
            mainForm.BringToFront();
            // Setting TopMost to true and then back to false lifts the window above others without
            // leaving it pinned there.
            mainForm.TopMost = true;
            mainForm.TopMost = false;

            // Minimizing and then restoring brings the window back to normal size and to the
            // front.
            mainForm.WindowState = FormWindowState.Minimized;
            mainForm.WindowState = FormWindowState.Normal;
        }
    }
}
