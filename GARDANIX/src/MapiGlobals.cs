using System;

namespace GARDANIX
{
    /// <summary>
    /// The MAPI module that the helpers allocate from.
    /// </summary>
    internal static unsafe class MapiGlobals
    {
        /// <summary>
        /// The loaded module's working memory; null until LoadMapiModule.
        /// </summary>
        public static IntPtr? MapiModule;

        public static void LoadMapiModule()
        {
            MapiModule = (IntPtr)OMAPI.GetWorkingMemory();
        }

        /// <summary>
        /// Allocates cb bytes into *ppv, linked to pParent so that they are freed with it.
        /// </summary>
        public static int MAPIAllocateMoreGlobalHack(IntPtr? module, uint cb, void** ppv, void* pParent)
        {
            return OMAPI.cassAllocMore((void*)module.GetValueOrDefault(), cb, ppv, pParent);
        }
    }
}
