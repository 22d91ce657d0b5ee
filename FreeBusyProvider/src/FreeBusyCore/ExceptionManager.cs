using System;
using System.Diagnostics;

namespace QuantumSystem.Insight.FreeBusyCore.Managers
{
    public static class ExceptionManager
    {
        /// <summary>
        /// Reports the exception through Trace. The flag is passed false everywhere.
        /// </summary>
        public static void HandleException(Exception exception, bool showMessage)
        {
            Trace.TraceError(exception.ToString());
        }
    }
}
