using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace STLView.Tests
{
    /// <summary>
    /// Runs window tests on a thread of their own and pumps its messages while they wait.
    /// </summary>
    static class Ui
    {
        public static void Run(Action action)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception exc)
                {
                    error = exc;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                throw new Exception(error.Message, error);
        }

        public static bool PumpUntil(Func<bool> condition, int timeoutMs = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < timeoutMs)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return condition();
        }

        public static void Pump(int milliseconds)
        {
            PumpUntil(() => false, milliseconds);
        }
    }
}
