/*
 * Tests the shared Adapter singleton from start to end. Each test registers a collection of
 * data-source type names under its own key, then drives reads, writes, searches and slot lookups
 * through the adapter and checks what reaches the test sources. Anything the adapter reports
 * through Trace goes to a ReportListener, which the constructor attaches and Dispose detaches.
 * With test parallelisation turned off for the assembly, each test sees only its own reports.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using DALLEVIO;
using GARDANIX;
using QuantumSystem.Insight.Core.DataSource;
using Xunit;

namespace Tests
{
    public class AdapterTests : IDisposable
    {
        /// <summary>
        /// The adapter is process-wide, but xUnit builds a new AdapterTests for every test, so _key
        /// is a fresh Guid each time and registrations from earlier tests never clash with it.
        /// </summary>
        private Adapter _adapter = Adapter.Instance;
        private object _key = Guid.NewGuid();
        private ReportListener _reports = new ReportListener();

        public AdapterTests()
        {
            // The listener is added per test instance and removed in Dispose, so _reports counts
            // only the reports raised during one test.
            Trace.Listeners.Add(_reports);
        }

        public void Dispose()
        {
            Trace.Listeners.Remove(_reports);
        }

        /// <summary>
        /// The collection names PeopleSource by assembly-qualified name, so the adapter builds the
        /// instance itself. The test reaches that instance through PeopleSource.Last, which each
        /// PeopleSource constructor sets. When given, the attachments type fills the
        /// AttachmentConnector slot.
        /// </summary>
        private PeopleSource RegisterPeople(Type attachments = null)
        {
            DataSourceCollection collection = new DataSourceCollection();
            collection[DataSourceEnum.DataSource] = new DataSourceItem(typeof(PeopleSource).AssemblyQualifiedName);
            if (attachments != null)
                collection[DataSourceEnum.AttachmentConnector] = new DataSourceItem(attachments.AssemblyQualifiedName);
            Assert.True(_adapter.Register(_key, collection, null, null, null));
            return PeopleSource.Last;
        }

        /// <summary>
        /// Unlike RegisterPeople this returns the result instead of asserting it, so tests can
        /// check refused registrations.
        /// </summary>
        private bool Register(Type main)
        {
            DataSourceCollection collection = new DataSourceCollection();
            collection[DataSourceEnum.DataSource] = new DataSourceItem(main.AssemblyQualifiedName);
            return _adapter.Register(_key, collection, null, null, null);
        }

        [Fact]
        public void RegistrationRefusesAKeyTwiceAndUnregisters()
        {
            RegisterPeople();
            // A second registration under a key already in use is refused, even with a valid
            // source type.
            Assert.False(Register(typeof(PeopleSource)));
            Assert.True(_adapter.IsRegistered(_key));

            Assert.True(_adapter.UnRegister(_key));
            // Unregistering an unknown key returns false, and querying it afterwards gives null
            // rather than throwing.
            Assert.False(_adapter.UnRegister(_key));
            Assert.Null(_adapter.QueryRows(_key, 0, 10, null, null, DataSourceEnum.DataSource));
        }

        [Fact]
        public void RegistrationMakesTheOfflineProviderAndNotifierOrIsRefusedAndReported()
        {
            // int is not a data source, so registration fails; this is the first of the two
            // reports counted below.
            Assert.False(Register(typeof(int)));
            DataSourceCollection collection = new DataSourceCollection();
            collection[DataSourceEnum.DataSource] = new DataSourceItem(typeof(PeopleSource).AssemblyQualifiedName);
            // The offline provider and notifier are built from their types during registration,
            // which the static Made flags record.
            Assert.True(_adapter.Register(_key, collection, null, new OfflineProvider("offline", typeof(OfflineProviderInstance)), new Notifier("notifier", typeof(NotifierInstance))));
            Assert.True(OfflineProviderInstance.Made && NotifierInstance.Made);

            object other = Guid.NewGuid();
            // string is not a notifier, so the whole registration fails despite a valid source and
            // leaves the key unregistered; this is the second report.
            Assert.False(_adapter.Register(other, collection, null, null, new Notifier("bad", typeof(string))));
            Assert.False(_adapter.IsRegistered(other));
            Assert.Equal(2, _reports.Reports.Count);
        }

        public class OfflineProviderInstance : QuantumSystem.Insight.Core.OfflineManager.IOfflineProvider
        {
            /// <summary>
            /// Made is set by the constructor and never reset, so it stays true for the rest of the
            /// run once any instance exists.
            /// </summary>
            public static bool Made;
            public OfflineProviderInstance() { Made = true; }
        }

        public class NotifierInstance : QuantumSystem.Insight.Core.Objects.INotifier
        {
            public static bool Made;
            public NotifierInstance() { Made = true; }
        }

        [Fact]
        public void ReadsGoToTheRegisteredDataSource()
        {
            PeopleSource people = RegisterPeople();

            // Rows from 1, count 5, over the two-row table: PeopleSource.QueryRows runs i = 1
            // while i < 2 and i < 6, so only the second row comes back.
            using (IDataReader rows = _adapter.QueryRows(_key, 1, 5, null, null, DataSourceEnum.DataSource))
            {
                Assert.True(rows.Read());
                Assert.Equal("Bob", rows["Name"]);
                Assert.False(rows.Read());
            }
            // A set LastView afterwards shows that the count reached PeopleSource.GetRowCount and
            // was handed a non-null view.
            Assert.Equal(2u, _adapter.GetRowCount(DataSourceEnum.DataSource, _key, null, null));
            Assert.NotNull(people.LastView);
            // The same key asked through the OpenConnector slot gives 0 here, not the source's 2.
            Assert.Equal(0u, _adapter.GetRowCount(DataSourceEnum.OpenConnector, _key, null, null));
            uint index = 0;
            // PeopleSource.Find always sets index to 1 and returns true; the adapter passes both
            // back unchanged.
            Assert.True(_adapter.Find(_key, null, null, null, null, ref index));
            Assert.Equal(1u, index);
            // An unregistered key gives a count of 0 rather than throwing.
            Assert.Equal(0u, _adapter.GetRowCount(DataSourceEnum.DataSource, Guid.NewGuid(), null, null));
        }

        [Fact]
        public void WritesReachTheDataSourceAsFarAsItSupportsThem()
        {
            PeopleSource people = RegisterPeople();
            DataTable carol = new DataTable();
            carol.Columns.Add("Name");
            carol.Rows.Add("Carol");
            PrimaryKey key = null;
            using (DataTableReader values = carol.CreateDataReader())
            {
                // The reader must sit on the row before Insert, which copies each field by name.
                // Two rows are already present, so the new key is RowKey with Row 2.
                values.Read();
                _adapter.Insert(_key, DataSourceEnum.DataSource, null, values, ref key);
                // PeopleSource.SupportsUpdate is false, so Update never reaches it; that is why
                // Calls below holds only the delete.
                _adapter.Update(_key, DataSourceEnum.DataSource, null, key, values);
            }
            _adapter.Delete(_key, DataSourceEnum.DataSource, null, new[] { key });

            Assert.Equal("Carol", people.Table.Rows[2]["Name"]);
            Assert.Equal(2, ((RowKey)key).Row);
            Assert.Equal(new[] { "Delete 1" }, people.Calls);
            Assert.NotNull(_adapter.Create(_key, DataSourceEnum.DataSource, null));
            Assert.Null(_adapter.GetUpdateableFields(_key, DataSourceEnum.DataSource));
        }

        [Fact]
        public void AnEmptyRecordIsReportedAndNotInserted()
        {
            // A DataTable with no columns gives a record with FieldCount 0. The adapter refuses
            // it, reports the message checked below, and leaves both the table and key untouched.
            PeopleSource people = RegisterPeople();
            DataTable empty = new DataTable();
            empty.Rows.Add();
            PrimaryKey key = null;
            using (DataTableReader values = empty.CreateDataReader())
            {
                values.Read();
                _adapter.Insert(_key, DataSourceEnum.DataSource, null, values, ref key);
            }

            Assert.Equal(2, people.Table.Rows.Count);
            Assert.Null(key);
            Assert.Contains(_reports.Reports, r => r.Contains("The record has no fields to write."));
        }

        [Fact]
        public void ADataSourceWhoseSupportsCreateThrowsDoesNotSupportIt()
        {
            // PlainSource.SupportsCreate throws, and the adapter treats that as not supported.
            Assert.True(Register(typeof(PlainSource)));
            PrimaryKey key = null;

            Assert.False(_adapter.SupportsCreate(_key, DataSourceEnum.DataSource, null));
            // PlainSource.Insert would throw, so passing without an exception shows the adapter
            // does not forward an insert the source cannot be asked to support.
            _adapter.Insert(_key, DataSourceEnum.DataSource, null, null, ref key);
            // The two-argument Create overload throws NotImplementedException.
            Assert.Throws<NotImplementedException>(() => _adapter.Create(_key, null));
        }

        [Fact]
        public void OpenGoesThroughTheOpenConnectorAndAttachmentsThroughTheirSlot()
        {
            RegisterPeople(typeof(AttachmentSource));

            // Only DataSource and AttachmentConnector are filled, yet Open and the OpenConnector
            // definition both answer from PeopleSource.
            IDataRecord bob = _adapter.Open(_key, new RowKey { Row = 1 });
            Assert.Equal("Bob", bob["Name"]);
            Assert.Same(PeopleSource.Definition, _adapter.GetDefinition(_key, DataSourceEnum.OpenConnector));
            // AttachmentSource writes the key's row number as its single byte, so Row 7 reads back
            // as 7.
            using (Stream attachment = _adapter.OpenStream(_key, new RowKey { Row = 7 }))
                Assert.Equal(7, attachment.ReadByte());
        }

        [Fact]
        public void AMissingSlotThrowsArgumentOutOfRange()
        {
            RegisterPeople();

            // A slot that was never filled throws from GetDefinition but gives null from
            // GetFindFields.
            Assert.Throws<ArgumentOutOfRangeException>(() => _adapter.GetDefinition(_key, DataSourceEnum.AttachmentConnector));
            Assert.Null(_adapter.GetFindFields(_key, DataSourceEnum.AttachmentConnector));
        }

        [Fact]
        public void SearchAndCategoriesReachTheSourcesThatHaveThem()
        {
            PeopleSource people = RegisterPeople();
            // The adapter passes the registration key to the source as its sourceKey, which
            // PeopleSource stores and StopSearch clears.
            _adapter.StartSearch(_key, new MAPIFolder[0], null, true);
            Assert.Same(_key, people.SearchKey);
            _adapter.StopSearch(_key);
            Assert.Null(people.SearchKey);
            Assert.True(_adapter.DataSourceSupportsIFindDefinition(_key));
            Assert.Single(_adapter.GetFindFields(_key, DataSourceEnum.DataSource));
            // PeopleSource is no AdvancedConnector, so there are no categories to validate and the
            // result is null.
            Assert.Null(_adapter.ValidateCategories(_key));

            object categorized = Guid.NewGuid();
            DataSourceCollection collection = new DataSourceCollection();
            collection[DataSourceEnum.DataSource] = new DataSourceItem(typeof(CategorizedSource).AssemblyQualifiedName);
            // CategorizedSource returns its static News object, and wraps a PlainSource with no
            // IFindDefinition, so the find-definition check is false.
            Assert.True(_adapter.Register(categorized, collection, null, null, null));
            Assert.Same(CategorizedSource.News, _adapter.ValidateCategories(categorized));
            Assert.False(_adapter.DataSourceSupportsIFindDefinition(categorized));
        }

        [Fact]
        public void FieldRuntimeMappingKeysFieldsByPropertyId()
        {
            FieldRuntimeMapping mapping = new FieldRuntimeMapping();
            // The assertions show lookups match tags that share the upper 16 bits as added,
            // whatever the lower 16 bits are. Names match case-insensitively, an unknown name
            // gives 0, an unknown tag throws, a second name on the same upper half is refused, and
            // Tags keeps the tag exactly as added.
            mapping.Add("Name", 0x3A06001F);

            Assert.True(mapping.Contains(0x3A060003));
            Assert.Equal("Name", mapping[0x3A060102]);
            Assert.Equal(0x3A06001Fu, mapping["NAME"]);
            Assert.Equal(0u, mapping["Email"]);
            Assert.Throws<KeyNotFoundException>(() => mapping[0x39FE001Fu]);
            Assert.Throws<ArgumentException>(() => mapping.Add("Other", 0x3A060003));
            Assert.Equal(new uint[] { 0x3A06001F }, mapping.Tags);
        }

        [Fact]
        public void ResourceManagerFallsBackToTheKey()
        {
            // A known resource name gives its text; an unknown one comes back as the name itself.
            Assert.Equal("The data source has no instance.", ResourceManager.Instance["Adapter.NullDataSource"]);
            Assert.Equal("Adapter.Unknown", ResourceManager.Instance["Adapter.Unknown"]);
        }
    }
}
