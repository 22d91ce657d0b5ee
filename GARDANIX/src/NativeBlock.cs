using System;
using System.Runtime.InteropServices;

namespace GARDANIX
{
    /// <summary>
    /// The native block behind a MAPIMessage; its first field is the wrapped IMessage*.
    /// </summary>
    internal unsafe struct aggregated_C1MapiMessage
    {
        public IMessage* pMessage;
    }

    /// <summary>
    /// The native block behind a MAPIStore; its first field is the wrapped IMsgStore*.
    /// </summary>
    internal unsafe struct aggregated_C1MapiStore
    {
        public IMsgStore* pMsgStore;
    }

    /// <summary>
    /// The native block behind a MAPIFolder; its first field is the wrapped IMAPIFolder*.
    /// </summary>
    internal unsafe struct aggregated_C1MapiFolder
    {
        public IMAPIFolder* pFolder;
    }

    /// <summary>
    /// Makes, destroys and frees the native blocks of the wrappers.
    /// </summary>
    internal static unsafe class NativeBlock
    {
        /// <summary>
        /// Allocates a block whose first field is the wrapped object.
        /// </summary>
        public static void* Create(int size, void* wrapped)
        {
            void* block = (void*)Marshal.AllocHGlobal(size);
            *(void**)block = wrapped;
            return block;
        }

        /// <summary>
        /// Lets go of the wrapped object: the block's first field is cleared.
        /// </summary>
        public static void Destroy(void* block)
        {
            *(void**)block = null;
        }

        /// <summary>
        /// Frees a block that Create made.
        /// </summary>
        public static void Delete(void* block)
        {
            Marshal.FreeHGlobal((IntPtr)block);
        }
    }
}
