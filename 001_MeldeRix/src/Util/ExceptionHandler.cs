/*
 * Passes reported exceptions to the handlers subscribed to ExceptionCaught, and writes unhandled
 * ones to the debugger through DebugWin. ReportException needs at least one subscriber; with none,
 * it throws.
 */
using System;

namespace MeldeRix.Util
{
    public static class ExceptionHandler
    {
        public delegate void ExceptionCatchHandler(Object sender, Exception caughtException);

        static ExceptionCatchHandler ExceptionCaughtEvent;
        public static event ExceptionCatchHandler ExceptionCaught
        {
            add
            {
                ExceptionCaughtEvent += value;
            }
            remove
            {
                ExceptionCaughtEvent -= value;
            }
        }
        public static void ReportException(object sender, Exception exception)
        {
            if (ExceptionCaughtEvent != null)
            {
                ExceptionCaughtEvent.Invoke(sender, exception);
            }
            else
            {
                // With no subscriber, the report turns into a new exception that carries the
                // original one as its inner exception.
                throw new Exception("Exception was caught, but not handled", exception);
            }
        }

        public static string GetExtendedStackTrace(Exception exception)
        {
            // Recurses down the inner-exception chain, adding each level's text on a new line
            // after its outer exception's text.
            return exception.ToString() + (exception.InnerException == null ? "" : Environment.NewLine + GetExtendedStackTrace(exception.InnerException));
        }

        static public void UnhandledException(object sender, Exception exception)
        {
            DebugWin.Write("Unhandled exception occured: " + exception.ToString());
        }

        /// <summary>
        /// An object that is not an Exception is written through its ToString.
        /// </summary>
        static public void UnhandledException(object sender, object exceptionObj)
        {
            if (exceptionObj is Exception)
            {
                UnhandledException(sender, exceptionObj as Exception);
            }
            else
            {
                DebugWin.Write("Unhandled exception occured and exception object could not be resolved: " + exceptionObj.ToString());
            }
        }
    }
}
