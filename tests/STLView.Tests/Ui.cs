using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace STLView.Tests
{
    /// <summary>
    /// Runs window tests one after another on one thread of their own, which lives as long as the
    /// test run: Mono's Windows Forms posts to the first thread that made a control. The tests pump
    /// that thread's messages while they wait.
    /// </summary>
    static class Ui
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        static Ui()
        {
            Thread thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception exc)
                    {
                        error = exc;
                    }
                    done.Set();
                });
                done.Wait();
            }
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
