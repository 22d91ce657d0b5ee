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

    /// <summary>
    /// Refreshes the dump folder: for each record that the data source registered under _mName
    /// dumps, until Stop is set, a message whose properties are the record's fields under the tags
    /// that _mRuntimeMapping gives them, for the tags in _pColumns, and whose _lTagDumpMessageId
    /// property is the record's position.
    /// </summary>
    public override unsafe void ThreadStartProcedure()
    {
        System.Data.IDataReader reader = DALLEVIO.Adapter.Instance.Dump(_mName);
        if (reader == null)
        {
            return;
        }

        using (reader)
        {
            for (int position = 0; !Stop && reader.Read(); position++)
            {
                IMessage* message = OMAPI.CreateMessage(_pMAPIFolder);
                for (uint i = 0; i < _pColumns->cValues; i++)
                {
                    uint tag = _pColumns->aulPropTag[i];
                    if (_mRuntimeMapping.Contains(tag))
                    {
                        string field = _mRuntimeMapping[tag];
                        object value = reader[field];
                        if (!(value is DBNull))
                        {
                            OMAPI.SetProp((IUnknown*)message, _mRuntimeMapping[field], value);
                        }
                    }
                }
                OMAPI.SetProp((IUnknown*)message, _lTagDumpMessageId, position);
            }
        }
    }

    private void bpt()
    {
    }

    protected virtual void Dispose(bool disposing)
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
