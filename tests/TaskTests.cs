/*
 * Runs DALLEVIO background tasks against the OMAPI in-memory store. These are DumpRefresh, which
 * writes a registered source's records as messages, and CSubFolderRefresh, which makes configured
 * subfolders. A custom task checks that Entry.StopAllTasks waits for running tasks. Tasks run on
 * their own thread, so RunToEnd polls Running before any result is checked.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using DALLEVIO;
using QuantumSystem.Insight.Core.DataSource;
using QuantumSystem.Insight.Core.DataSource.Config;
using Xunit;

namespace Tests
{
    public class TaskTests
    {
        private const uint PR_GIVEN_NAME = 0x3A06001F;
        private const uint PR_SMTP_ADDRESS = 0x39FE001F;

        /// <summary>
        /// Polls for at most 500 × 10 ms, about five seconds, then fails if the task is still
        /// running.
        /// </summary>
        private static void RunToEnd(DALLEVIO.Task task)
        {
            task.Start();
            for (int i = 0; task.Running && i < 500; i++)
                Thread.Sleep(10);
            Assert.False(task.Running);
        }

        [Fact]
        public unsafe void DumpRefreshFillsItsFolderWithOneMessagePerRecord()
        {
            string name = Guid.NewGuid().ToString();
            DataSourceCollection collection = new DataSourceCollection();
            collection[DataSourceEnum.DataSource] = new DataSourceItem(typeof(PeopleSource).AssemblyQualifiedName);
            // DumpRefresh finds the source by this name through the shared adapter, so the
            // registration must come first.
            Assert.True(Adapter.Instance.Register(name, collection, null, null, null));
            IMAPIFolder* folder = OMAPI.GetRootFolder(OMAPI.OpenMsgStore());
            FieldRuntimeMapping mapping = new FieldRuntimeMapping();
            mapping.Add("Name", PR_GIVEN_NAME);
            mapping.Add("Email", PR_SMTP_ADDRESS);
            // Eight bytes hold the 4-byte count plus one 4-byte tag. Only the name column is
            // requested, which is why the message checked below has no email although the first
            // row has one.
            _SPropTagArray* columns = (_SPropTagArray*)Marshal.AllocHGlobal(8);
            columns->cValues = 1;
            columns->aulPropTag[0] = PR_GIVEN_NAME;

            DumpRefresh dump = new DumpRefresh();
            dump._pMAPIFolder = folder;
            dump._mRuntimeMapping = mapping;
            dump._pColumns = columns;
            dump._mName = name;
            // DumpRefresh stamps each message with its record number under this tag; the second
            // message gets 1.
            dump._lTagDumpMessageId = 0x80000003;
            RunToEnd(dump);
            // Freed only after the task has finished, because the task reads the columns while it
            // runs.
            Marshal.FreeHGlobal((IntPtr)columns);

            IMessage*[] messages = OMAPI.GetContents(folder);
            Assert.Equal(2, messages.Length);
            Assert.Equal("Bob", OMAPI.GetProp((IUnknown*)messages[1], PR_GIVEN_NAME));
            Assert.Equal(1, OMAPI.GetProp((IUnknown*)messages[1], 0x80000003));
            Assert.Null(OMAPI.GetProp((IUnknown*)messages[0], PR_SMTP_ADDRESS));
        }

        [Fact]
        public unsafe void CSubFolderRefreshMakesOnlyTheMissingSubFolders()
        {
            IMsgStore* store = OMAPI.OpenMsgStore();
            IMAPIFolder* root = OMAPI.GetRootFolder(store);
            // Inbox exists beforehand, so of the two configured names the refresh should create
            // only Sent, leaving two subfolders in all.
            OMAPI.CreateFolder(root, "Inbox");
            // The wrappers hold copies of the root folder and store structs, on the stack for the
            // length of the test.
            CQSMAPIFolder* folder = stackalloc CQSMAPIFolder[1];
            folder->Folder = *root;
            CMsgStore* msgStore = stackalloc CMsgStore[1];
            msgStore->Store = *store;
            FolderConfig config = new FolderConfig();
            config.SubFolders.AddRange(new[] { "Inbox", "Sent" });

            CSubFolderRefresh refresh = new CSubFolderRefresh();
            refresh.AddArguments(folder, config, msgStore);
            RunToEnd(refresh);

            IMAPIFolder*[] subFolders = OMAPI.GetHierarchy(root);
            Assert.Equal(2, subFolders.Length);
            Assert.Equal("Sent", OMAPI.GetProp((IUnknown*)subFolders[1], MAPI.PR_DISPLAY_NAME));
        }

        private class WaitingTask : DALLEVIO.Task
        {
            /// <summary>
            /// Loops until Stop is set, then keeps running another 200 ms, so the assertions after
            /// StopAllTasks pass only if it waits for the thread to end.
            /// </summary>
            public override void ThreadStartProcedure()
            {
                while (!Stop)
                    Thread.Sleep(50);
                Thread.Sleep(200);
            }
        }

        [Fact]
        public void EntryStopsARunningTaskAndThenReportsNoPendingTask()
        {
            Entry entry = new Entry();
            WaitingTask task = new WaitingTask();
            task.Start();
            // Polls until Entry sees the started task, since the thread may not be running right
            // away.
            for (int i = 0; !entry.PendingTasks() && i < 500; i++)
                Thread.Sleep(10);
            Assert.True(entry.PendingTasks());

            entry.StopAllTasks();

            Assert.False(task.Running);
            Assert.False(entry.PendingTasks());
        }
    }
}
