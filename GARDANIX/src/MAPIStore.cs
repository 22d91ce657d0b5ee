using System;

namespace GARDANIX
{
    public class MAPIStore : IDisposable
    {
        private unsafe aggregated_C1MapiStore* _instance;
        private unsafe IMsgStore* _mapiObject;

        /// <summary>
        /// Wraps a message store; the native block holds the IMsgStore* as its first field.
        /// </summary>
        public unsafe MAPIStore(IMsgStore* msgStore)
        {
            _instance = (aggregated_C1MapiStore*)NativeBlock.Create(sizeof(aggregated_C1MapiStore), msgStore);
            _mapiObject = msgStore;
        }

        private unsafe void DisposeCore()
        {
            if (null != _instance)
            {
                // Destroy must run before Delete frees the block; nulling _instance makes a
                // repeated call a no-op.
                aggregated_C1MapiStore* pThis = _instance;
                NativeBlock.Destroy(pThis);
                NativeBlock.Delete(pThis);
                _instance = null;
            }
        }

        /// <summary>
        /// Same release as DisposeCore, reached when disposing is false.
        /// </summary>
        private unsafe void DisposeNoCore()
        {
            if (null != _instance)
            {
                aggregated_C1MapiStore* pThis = _instance;
                NativeBlock.Destroy(pThis);
                NativeBlock.Delete(pThis);
                _instance = null;
            }
        }

        /// <summary>
        /// Gets the IMsgStore object for this instance.
        /// </summary>
        unsafe public IMsgStore* MAPIObject { get => _mapiObject; }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeCore();
            }
            else
            {
                DisposeNoCore();
            }
        }

        /// <summary>
        /// The native block is freed before finalization is suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
