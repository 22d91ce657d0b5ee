using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Threading;
using DALLEVIO;
using QuantumSystem.Insight.Core.DataSource;

namespace DallevioExample
{
    /// <summary>
    /// Does the store provider's native half: registers a collection naming the example's data
    /// source, reads, counts and inserts through the Adapter, then dumps the records into a folder
    /// of the MAPI stand-in's store and stops all tasks through Entry.
    /// </summary>
    static class Program
    {
        const uint PR_GIVEN_NAME = 0x3A06001F;
        const uint PR_SMTP_ADDRESS = 0x39FE001F;
        const uint TAG_DUMP_MESSAGE_ID = 0x80000003;

        static unsafe void Main()
        {
            Adapter adapter = Adapter.Instance;
            DataSourceCollection contacts = new DataSourceCollection();
            contacts[DataSourceEnum.DataSource] = new DataSourceItem(typeof(ContactsSource).AssemblyQualifiedName);
            Console.WriteLine("register Contacts: {0}", adapter.Register("Contacts", contacts, null, null, null));
            // Same name and same collection as the first call, so the output shows how a duplicate
            // registration is answered.
            Console.WriteLine("register Contacts again: {0}", adapter.Register("Contacts", contacts, null, null, null));

            PrintRows(adapter);
            Console.WriteLine("count: {0}", adapter.GetRowCount(DataSourceEnum.DataSource, "Contacts", null, null));

            DataTable newContact = new DataTable();
            newContact.Columns.Add("Name");
            newContact.Columns.Add("Email");
            newContact.Rows.Add("Carol", "carol@example.com");
            using (DataTableReader values = newContact.CreateDataReader())
            {
                // A DataTableReader starts before its first row; Read moves it onto Carol's row so
                // Insert sees her values.
                values.Read();
                PrimaryKey key = null;
                adapter.Insert("Contacts", DataSourceEnum.DataSource, null, values, ref key);
            }
            Console.WriteLine("inserted Carol, count: {0}", adapter.GetRowCount(DataSourceEnum.DataSource, "Contacts", null, null));
            PrintRows(adapter);
            Console.WriteLine("query on Nobody, never registered: {0}",
                adapter.QueryRows("Nobody", 0, 10, null, null, DataSourceEnum.DataSource) == null ? "nothing" : "rows");

            // The dump: one message per record in a folder of the stand-in's store.
            IMAPIFolder* folder = OMAPI.CreateFolder(OMAPI.GetRootFolder(OMAPI.OpenMsgStore()), "Contacts");
            FieldRuntimeMapping mapping = new FieldRuntimeMapping();
            mapping.Add("Name", PR_GIVEN_NAME);
            mapping.Add("Email", PR_SMTP_ADDRESS);
            // Twelve bytes: the 4-byte cValues plus 4 per tag for two tags; aulPropTag declares
            // one element, so index 1 lives in the extra bytes.
            _SPropTagArray* columns = (_SPropTagArray*)Marshal.AllocHGlobal(4 + 4 * 2);
            columns->cValues = 2;
            columns->aulPropTag[0] = PR_GIVEN_NAME;
            columns->aulPropTag[1] = PR_SMTP_ADDRESS;

            DumpRefresh dump = new DumpRefresh();
            dump._pMAPIFolder = folder;
            dump._mRuntimeMapping = mapping;
            dump._pColumns = columns;
            dump._mName = "Contacts";
            dump._lTagDumpMessageId = TAG_DUMP_MESSAGE_ID;
            // Start can return while the dump still runs; Main polls Running every 10 ms so the
            // folder is complete before it is read back.
            dump.Start();
            while (dump.Running)
                Thread.Sleep(10);

            // GetContents returns messages in the order they were made, so they print in the order
            // the dump created them.
            IMessage*[] messages = OMAPI.GetContents(folder);
            for (int i = 0; i < messages.Length; i++)
            {
                IMessage* message = messages[i];
                Console.WriteLine("dump message {0}: {1:X8} = {2}, {3:X8} = {4}",
                    OMAPI.GetProp((IUnknown*)message, TAG_DUMP_MESSAGE_ID),
                    PR_GIVEN_NAME, OMAPI.GetProp((IUnknown*)message, PR_GIVEN_NAME),
                    PR_SMTP_ADDRESS, OMAPI.GetProp((IUnknown*)message, PR_SMTP_ADDRESS));
            }
            // Freed only after the dump has stopped, since the dump holds this pointer in
            // _pColumns.
            Marshal.FreeHGlobal((IntPtr)columns);

            Entry entry = new Entry();
            entry.StopAllTasks();
            Console.WriteLine("pending tasks after StopAllTasks: {0}", entry.PendingTasks());
        }

        static void PrintRows(Adapter adapter)
        {
            using (IDataReader rows = adapter.QueryRows("Contacts", 0, 100, null, null, DataSourceEnum.DataSource))
            {
                while (rows.Read())
                    Console.WriteLine("  {0} <{1}>", rows["Name"], rows["Email"]);
            }
        }
    }
}
