using System;

namespace QuantumSystem.Insight.Core
{
    /// <summary>
    /// An error of the product's core.
    /// </summary>
    [Serializable]
    public class QuantumException : Exception
    {
        public QuantumException(string message)
            : base(message)
        {
        }

        public QuantumException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

namespace QuantumSystem.Insight.Core.Managers
{
    public static class ExceptionManager
    {
        /// <summary>
        /// Reports the exception through Trace. The flag is passed false everywhere.
        /// </summary>
        public static void HandleException(Exception exception, bool showMessage)
        {
            System.Diagnostics.Trace.TraceError(exception.ToString());
        }
    }
}
