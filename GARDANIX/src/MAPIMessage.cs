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

        /// <summary>
        /// Wraps a message; the native block holds the IMessage* as its first field.
        /// </summary>
        public unsafe MAPIMessage(IMessage* message)
        {
            _instance = (aggregated_C1MapiMessage*)NativeBlock.Create(sizeof(aggregated_C1MapiMessage), message);
            _mapiObject = message;
        }

        /// <summary>
        /// The property of the given tag, null when the message has none. A tag of type
        /// PT_UNSPECIFIED, as GetIDFromName gives, reads the property of that id whatever its type;
        /// set gives the tag the type that Interop.GetMAPIType maps the value to.
        /// </summary>
        public unsafe object this[uint propTag]
        {
            get { return OMAPI.GetProp((IUnknown*)*(IMessage**)_instance, propTag); }
            set { OMAPI.SetProp((IUnknown*)*(IMessage**)_instance, (propTag & 0xFFFF0000) | Interop.GetMAPIType(value?.GetType()), value); }
        }

        /// <summary>
        /// Destroys and frees the native block; a repeated call is a no-op.
        /// </summary>
        private unsafe void DisposeNoCore()
        {
            if (null != _instance)
            {
                aggregated_C1MapiMessage* pThis = _instance;
                NativeBlock.Destroy(pThis);
                NativeBlock.Delete(pThis);
                _instance = null;
            }
        }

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
