using System;
using Brarorio.LS.Client;
using Brarorio.LS.Messages;

namespace FreeBusyProvider
{
    partial class LicenseValidator : IDisposable
    {
        /// <summary>
        /// Singleton implementation for the class
        /// </summary>
        private static LicenseValidator _instance = null;

        private LicenseClient _client;
        private LicenseStatus _status;
        private DateTime _nextQuery;

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static LicenseValidator Instance
        {
            get
            {
                lock (typeof(LicenseValidator))
                {
                    if (_instance == null) _instance = new LicenseValidator();
                    return _instance;
                }
            }
        }

        /// <summary>
        /// The licence status. The licence client is made on the first call; it is asked again
        /// when refresh is set or the next query time has passed, else the last status is given.
        /// </summary>
        public LicenseStatus GetStatus(bool refresh)
        {
            lock (this)
            {
                if (_client == null)
                {
                    _client = new LicenseClient();
                    _client.HeartBeat += OnHeartBeat;
                }
                if (refresh || DateTime.Now >= _nextQuery)
                {
                    _status = _client.QueryStatus();
                    _nextQuery = DateTime.Now.AddMinutes(5);
                }
                return _status;
            }
        }

        private void OnHeartBeat(object sender, HeartBeatEventArgs e)
        {
            _status = e.Status;
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_client != null)
                {
                    _client.Dispose();
                    _client = null;
                }
                _instance = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
