/*
 * Sends text to an attached Windows debugger through kernel32's OutputDebugString, appending a
 * newline to each message; WriteIf writes only when its condition is true.
 */
using System;
using System.Runtime.InteropServices;

namespace MeldeRix.Util
{
    public static class DebugWin
    {
        [DllImport("kernel32.dll", EntryPoint = "OutputDebugString", CharSet = CharSet.Auto)]
        static extern void OutputDebugString(string message);

        private static readonly object syncObject = new object();

        /// <summary>
        /// writes message to win debugger.
        /// </summary>
        public static void Write(string message)
        {
            string tmpMessage = message + Environment.NewLine;
            // The shared lock keeps threads from running the native call at the same time.
            lock (syncObject)
            {
                OutputDebugString(tmpMessage);
            }
        }

        public static void WriteIf(bool condition, string message)
        {
            if (condition)
            {
                Write(message);
            }
        }
    }
}
