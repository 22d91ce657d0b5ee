// Layouts of the message store provider's native classes. Their code is the provider's native
// half, which is not in these sources; the managed half only holds pointers to them and reaches
// the MAPI object each implements through its first field.

/// <summary>
/// A folder of the store; its first field is the IMAPIFolder that it implements.
/// </summary>
public struct CQSMAPIFolder
{
    public IMAPIFolder Folder;
}

/// <summary>
/// The folder that a DumpRefresh fills; a CQSMAPIFolder first.
/// </summary>
public struct CQSMAPIDumpFolder
{
    public CQSMAPIFolder Folder;
}

/// <summary>
/// The message store; its first field is the IMsgStore that it implements.
/// </summary>
public struct CMsgStore
{
    public IMsgStore Store;
}
