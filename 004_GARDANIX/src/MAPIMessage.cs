using System;
using System.Runtime.InteropServices;

namespace GARDANIX
{
    public partial class MAPIMessage : IDisposable
    {
        public unsafe object this[Guid namedGuid, uint namedId, bool create]
        {
            // Reads the IMessage pointer stored at the start of _instance. An id of 0 means no
            // mapping, so get yields null and set stores nothing.
            get { uint refId = Interop.GetIDFromName( namedGuid, namedId, create, (IUnknown*)*(IMessage**)_instance ); return 0 == refId ? null : this[refId]; }
            set { uint refId = Interop.GetIDFromName( namedGuid, namedId, create, (IUnknown*)*(IMessage**)_instance ); if( 0 != refId ) this[refId] = value; }
        }
        public unsafe object this[Guid namedGuid, string namedName, bool create]
        {
            // A null or empty name throws before any lookup is attempted.
            get { if( string.IsNullOrEmpty( namedName ) ) throw new ArgumentException( "namedName" ); uint refId = Interop.GetIDFromName( namedGuid, namedName, create, (IUnknown*)*(IMessage**)_instance ); return 0 == refId ? null : this[refId]; }
            set { if( string.IsNullOrEmpty( namedName ) ) throw new ArgumentException( "namedName" ); uint refId = Interop.GetIDFromName( namedGuid, namedName, create, (IUnknown*)*(IMessage**)_instance ); if( 0 != refId ) this[refId] = value; }
        }


        private unsafe aggregated_C1MapiMessage* _instance;
        private unsafe IMessage* _mapiObject;
        private unsafe IStorage* _pStorage;
        private unsafe IStream* _pStream;
        private unsafe IMsgStore* _msgStore;
        int bNew;

        private void DisposeCore()
        {
            DisposeNoCore();
        }

        /// <summary>
        /// Gets the IMessage object for this instance.
        /// </summary>
        unsafe public IMessage* MAPIObject { get => _mapiObject; }

        /// <summary>
        /// Gets the IMsgStore object for this instance.
        /// </summary>
        unsafe public IMsgStore* MAPIStore { get => _msgStore; }

        /// <summary>
        /// Both branches run DisposeNoCore, so the result does not depend on disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeNoCore();
            }
            else
            {
                DisposeNoCore();
            }
        }

        /// <summary>
        /// Native state is released before finalization is suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
