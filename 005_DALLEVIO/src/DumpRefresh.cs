using System;

internal class DumpRefresh : DALLEVIO.Task, IDisposable
{
    public unsafe IMAPIFolder* _pMAPIFolder;

    public DALLEVIO.FieldRuntimeMapping _mRuntimeMapping;

    public unsafe _SPropTagArray* _pColumns;

    public string _mName;

    public uint _lTagDumpMessageId;

    public unsafe CQSMAPIDumpFolder* _DumpFolder;

    public DumpRefresh()
    {
    }

    private void bpt()
    {
    }

    protected virtual void Dispose(bool e)
    {
    }

    public void Dispose()
    {
        Dispose(true);
        // Cleanup has already run, so the runtime skips any finalizer this object or a subclass
        // defines.
        GC.SuppressFinalize(this);
    }
}
