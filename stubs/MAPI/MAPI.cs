// Stand-in for MAPI, Outlook's messaging subsystem, which this machine lacks. Message stores,
// folders and messages live in this process's memory. Every object handed out is a native
// block whose first field is the object's handle, so the interface pointers can be cast into
// one another as MAPI's can, and a block that embeds one first (a provider's class) is one too.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public struct IUnknown { public int Handle; }
public struct IMessage { public int Handle; }
public struct IMsgStore { public int Handle; }
public struct IMAPIFolder { public int Handle; }
public struct IStorage { public int Handle; }
public struct IStream { public int Handle; }

/// <summary>
/// A count of property tags followed by the tags; allocate 4 + 4 * cValues bytes.
/// </summary>
public unsafe struct _SPropTagArray
{
    public uint cValues;
    public fixed uint aulPropTag[1];
}

/// <summary>
/// A named property: a property set GUID and either a numeric id (MNID_ID) or a name (MNID_STRING).
/// </summary>
public unsafe struct _MAPINAMEID
{
    public Guid* lpguid;
    public uint ulKind;
    public int lID;
    public char* lpwstrName;
}

/// <summary>
/// Property type codes: the low 16 bits of a property tag. A multi-valued type is the single-valued
/// one with MV_FLAG set.
/// </summary>
public static class MAPI
{
    public const uint PT_UNSPECIFIED = 0x0000;
    public const uint PT_NULL = 0x0001;
    public const uint PT_SHORT = 0x0002;
    public const uint PT_LONG = 0x0003;
    public const uint PT_R4 = 0x0004;
    public const uint PT_R8 = 0x0005;
    public const uint PT_CURRENCY = 0x0006;
    public const uint PT_ERROR = 0x000A;
    public const uint PT_BOOLEAN = 0x000B;
    public const uint PT_I8 = 0x0014;
    public const uint PT_UNICODE = 0x001F;
    public const uint PT_SYSTIME = 0x0040;
    public const uint PT_BINARY = 0x0102;
    public const uint MV_FLAG = 0x1000;
    public const uint PT_MV_SHORT = MV_FLAG | PT_SHORT;
    public const uint PT_MV_LONG = MV_FLAG | PT_LONG;
    public const uint PT_MV_R4 = MV_FLAG | PT_R4;
    public const uint PT_MV_R8 = MV_FLAG | PT_R8;
    public const uint PT_MV_CURRENCY = MV_FLAG | PT_CURRENCY;
    public const uint PT_MV_I8 = MV_FLAG | PT_I8;
    public const uint PT_MV_UNICODE = MV_FLAG | PT_UNICODE;
    public const uint PT_MV_SYSTIME = MV_FLAG | PT_SYSTIME;
    public const uint PT_MV_BINARY = MV_FLAG | PT_BINARY;

    public const uint MNID_ID = 0;
    public const uint MNID_STRING = 1;

    /// <summary>A folder's name.</summary>
    public const uint PR_DISPLAY_NAME = 0x3001001F;
}

/// <summary>
/// The calls of the messaging subsystem.
/// </summary>
public static unsafe class OMAPI
{
    public const int S_OK = 0;
    public const int E_OUTOFMEMORY = unchecked((int)0x8007000E);
    public const int E_INVALIDARG = unchecked((int)0x80070057);

    private class MapiObject
    {
        public int Handle;
        public MapiObject Store;
        public IntPtr Block;
        public Dictionary<uint, object> Props = new Dictionary<uint, object>();
        public List<MapiObject> Messages = new List<MapiObject>();
        public List<MapiObject> Folders = new List<MapiObject>();
        // A store's named properties, and the next id it gives one.
        public Dictionary<string, uint> Names = new Dictionary<string, uint>();
        public uint NextNamedId = 0x8000;
    }

    private static readonly List<MapiObject> _objects = new List<MapiObject>();
    // Each block that cassAllocMore gave, with the blocks linked to it.
    private static readonly Dictionary<IntPtr, List<IntPtr>> _blocks = new Dictionary<IntPtr, List<IntPtr>>();
    private static IntPtr _workingMemory;

    private static MapiObject NewObject(MapiObject store)
    {
        MapiObject o = new MapiObject { Handle = _objects.Count + 1 };
        o.Store = store ?? o;
        o.Block = Marshal.AllocHGlobal(sizeof(int));
        *(int*)o.Block = o.Handle;
        _objects.Add(o);
        return o;
    }

    private static MapiObject Find(void* p)
    {
        int handle = p == null ? 0 : *(int*)p;
        if (handle < 1 || handle > _objects.Count)
            throw new ArgumentException("not a MAPI object");
        return _objects[handle - 1];
    }

    /// <summary>Opens a new, empty message store with its root folder.</summary>
    public static IMsgStore* OpenMsgStore()
    {
        lock (_objects)
        {
            MapiObject store = NewObject(null);
            store.Folders.Add(NewObject(store));
            return (IMsgStore*)store.Block;
        }
    }

    public static IMAPIFolder* GetRootFolder(IMsgStore* store)
    {
        lock (_objects)
            return (IMAPIFolder*)Find(store).Folders[0].Block;
    }

    /// <summary>Makes a new, empty message in the folder.</summary>
    public static IMessage* CreateMessage(IMAPIFolder* folder)
    {
        lock (_objects)
        {
            MapiObject f = Find(folder);
            MapiObject message = NewObject(f.Store);
            f.Messages.Add(message);
            return (IMessage*)message.Block;
        }
    }

    /// <summary>Makes a sub folder of the folder, named by its PR_DISPLAY_NAME.</summary>
    public static IMAPIFolder* CreateFolder(IMAPIFolder* parent, string name)
    {
        lock (_objects)
        {
            MapiObject p = Find(parent);
            MapiObject folder = NewObject(p.Store);
            folder.Props[MAPI.PR_DISPLAY_NAME] = name;
            p.Folders.Add(folder);
            return (IMAPIFolder*)folder.Block;
        }
    }

    /// <summary>The folder's messages, in the order they were made.</summary>
    public static IMessage*[] GetContents(IMAPIFolder* folder)
    {
        lock (_objects)
        {
            List<MapiObject> messages = Find(folder).Messages;
            IMessage*[] result = new IMessage*[messages.Count];
            for (int i = 0; i < result.Length; i++)
                result[i] = (IMessage*)messages[i].Block;
            return result;
        }
    }

    /// <summary>The folder's sub folders, in the order they were made.</summary>
    public static IMAPIFolder*[] GetHierarchy(IMAPIFolder* folder)
    {
        lock (_objects)
        {
            List<MapiObject> folders = Find(folder).Folders;
            IMAPIFolder*[] result = new IMAPIFolder*[folders.Count];
            for (int i = 0; i < result.Length; i++)
                result[i] = (IMAPIFolder*)folders[i].Block;
            return result;
        }
    }

    /// <summary>
    /// The value of the object's property, null when it has none. A tag of type PT_UNSPECIFIED
    /// matches the property of that id whatever its type.
    /// </summary>
    public static object GetProp(IUnknown* obj, uint tag)
    {
        lock (_objects)
        {
            foreach (KeyValuePair<uint, object> prop in Find(obj).Props)
            {
                if (prop.Key == tag || ((tag & 0xFFFF) == MAPI.PT_UNSPECIFIED && prop.Key >> 16 == tag >> 16))
                    return prop.Value;
            }
            return null;
        }
    }

    /// <summary>Sets the object's property, replacing any of the same id.</summary>
    public static void SetProp(IUnknown* obj, uint tag, object value)
    {
        lock (_objects)
        {
            Dictionary<uint, object> props = Find(obj).Props;
            foreach (uint old in new List<uint>(props.Keys))
            {
                if (old >> 16 == tag >> 16)
                    props.Remove(old);
            }
            props[tag] = value;
        }
    }

    /// <summary>
    /// Maps a named property to a property tag (id in the high 16 bits, type PT_UNSPECIFIED) of the
    /// store that the object belongs to. A name the store lacks gets a new id when create is set;
    /// else the result is 0.
    /// </summary>
    public static uint CassGetIDFromName(_MAPINAMEID* name, int create, IUnknown* obj)
    {
        if (name == null || name->lpguid == null)
            return 0;
        string key = name->lpguid->ToString() + (name->ulKind == MAPI.MNID_STRING
            ? "/s/" + new string(name->lpwstrName)
            : "/i/" + name->lID);
        lock (_objects)
        {
            MapiObject store = Find(obj).Store;
            uint id;
            if (!store.Names.TryGetValue(key, out id))
            {
                if (create == 0 || store.NextNamedId > 0xFFFE)
                    return 0;
                id = store.NextNamedId++;
                store.Names.Add(key, id);
            }
            return id << 16 | MAPI.PT_UNSPECIFIED;
        }
    }

    /// <summary>The working memory that the allocation calls take.</summary>
    public static void* GetWorkingMemory()
    {
        lock (_blocks)
        {
            if (_workingMemory == IntPtr.Zero)
                _workingMemory = Marshal.AllocHGlobal(sizeof(int));
            return (void*)_workingMemory;
        }
    }

    /// <summary>
    /// Allocates cb zeroed bytes into *ppv. A block allocated with a parent is freed along with
    /// that parent.
    /// </summary>
    public static int cassAllocMore(void* workingMemory, uint cb, void** ppv, void* parent)
    {
        if (workingMemory == null || ppv == null)
            return E_INVALIDARG;
        IntPtr block;
        try
        {
            block = Marshal.AllocHGlobal((int)Math.Max(cb, 1));
        }
        catch (OutOfMemoryException)
        {
            return E_OUTOFMEMORY;
        }
        for (uint i = 0; i < cb; i++)
            ((byte*)block)[i] = 0;
        lock (_blocks)
        {
            _blocks[block] = new List<IntPtr>();
            List<IntPtr> siblings;
            if (parent != null && _blocks.TryGetValue((IntPtr)parent, out siblings))
                siblings.Add(block);
        }
        *ppv = (void*)block;
        return S_OK;
    }

    /// <summary>Frees a block from cassAllocMore and every block linked to it.</summary>
    public static int cassFreeBuffer(void* workingMemory, void* p)
    {
        List<IntPtr> linked;
        lock (_blocks)
        {
            if (!_blocks.TryGetValue((IntPtr)p, out linked))
                return E_INVALIDARG;
            _blocks.Remove((IntPtr)p);
        }
        foreach (IntPtr child in linked)
            cassFreeBuffer(workingMemory, (void*)child);
        Marshal.FreeHGlobal((IntPtr)p);
        return S_OK;
    }
}
