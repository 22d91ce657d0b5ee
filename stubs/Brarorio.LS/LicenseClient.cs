// Stand-in for the licence server's client, which can't be had here. There is no licence server,
// so every query is refused and no heartbeat ever reports a licence.
using System;
using System.Diagnostics;
using Brarorio.LS.Messages;

namespace Brarorio.LS.Messages
{
    /// <summary>
    /// A licence's status as the server reports it; the default is a refusal.
    /// </summary>
    public enum LicenseStatus
    {
        License_Refused = 0,
        License_OK = 1
    }

    public class HeartBeatEventArgs : EventArgs
    {
        public HeartBeatEventArgs(LicenseStatus status)
        {
            Status = status;
        }

        public LicenseStatus Status { get; private set; }
    }
}

namespace Brarorio.LS.Client
{
    public class LicenseClient : IDisposable
    {
#pragma warning disable 67
        /// <summary>
        /// Raised by a licence server's heartbeat; with no server it is never raised.
        /// </summary>
        public event EventHandler<HeartBeatEventArgs> HeartBeat;
#pragma warning restore 67

        /// <summary>
        /// Asks the licence server for the licence's status: always refused.
        /// </summary>
        public LicenseStatus QueryStatus()
        {
            Trace.TraceWarning("Brarorio.LS stand-in: no licence server, the licence is refused.");
            return LicenseStatus.License_Refused;
        }

        public void Dispose()
        {
        }
    }
}
