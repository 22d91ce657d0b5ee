using System;

namespace GARDANIX
{
    /// <summary>
    /// Wraps a MAPI folder, as MAPIStore wraps a message store.
    /// </summary>
    public class MAPIFolder : IDisposable
    {
        private unsafe aggregated_C1MapiFolder* _instance;
        private unsafe IMAPIFolder* _mapiObject;

        /// <summary>
        /// Wraps a folder; the native block holds the IMAPIFolder* as its first field.
        /// </summary>
        public unsafe MAPIFolder(IMAPIFolder* folder)
        {
            _instance = (aggregated_C1MapiFolder*)NativeBlock.Create(sizeof(aggregated_C1MapiFolder), folder);
            _mapiObject = folder;
        }

        /// <summary>
        /// Gets the IMAPIFolder object for this instance.
        /// </summary>
        unsafe public IMAPIFolder* MAPIObject { get => _mapiObject; }

        /// <summary>
        /// Destroys and frees the native block; a repeated call is a no-op.
        /// </summary>
        private unsafe void DisposeNoCore()
        {
            if (null != _instance)
            {
                aggregated_C1MapiFolder* pThis = _instance;
                NativeBlock.Destroy(pThis);
                NativeBlock.Delete(pThis);
                _instance = null;
            }
        }

        public void Dispose()
        {
            DisposeNoCore();
            GC.SuppressFinalize(this);
        }
    }
}
